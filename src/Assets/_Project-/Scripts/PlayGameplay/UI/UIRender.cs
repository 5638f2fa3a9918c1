/*
 * Shows the two online scores as whole numbers, overwriting both texts on each UpdateScore call.
 */
using TMPro;
using UnityEngine;

public class UIRender : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI txtYourScore;
    [SerializeField] TextMeshProUGUI txtEnemyScore;

    public void UpdateScore(int yourScore, int enemyScore)
    {
        txtYourScore.text = yourScore.ToString();
        txtEnemyScore.text = enemyScore.ToString();
    }
}
