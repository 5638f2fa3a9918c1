/*
 * Shows a pooled label such as +10 at a given scale, and deactivates it one second later for
 * reuse.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TxtBonusExp : MonoBehaviour
{
    [SerializeField] TextMeshPro txtExp;

    public void Spawn(int exp, float scale)
    {
        txtExp.text = "+" + exp;
        transform.localScale = Vector3.one * scale;
        DOVirtual.DelayedCall(1f, () => gameObject.SetActive(false));
    }
}
