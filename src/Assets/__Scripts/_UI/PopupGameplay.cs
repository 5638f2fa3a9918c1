/*
 * Holds the gameplay popup's booster bars, ice and indicator images and claimed coin and event
 * counters. UpdateSlider shows a booster's bar and sets it to the time left in seconds, so 4.5 s
 * shows 4.5; the counters reach the screen only when UpdateClaimEvent copies them into the texts.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupGameplay : MonoBehaviour
{
    public List<Slider> ListProgressBooster = new List<Slider>(); // up-size, indicator, magnet, freeze
    public List<Image> listImgIce = new List<Image>();
    [SerializeField] Image imgIndicator;
    [SerializeField] TextMeshProUGUI txtEventClaim;
    [SerializeField] TextMeshProUGUI txtCoinClaim;
    public int m_EventClaim;
    public int m_CoinClaim;

    public void UpdateSlider(int index, TimeSpan timeLeft)
    {
        ListProgressBooster[index].gameObject.SetActive(true);
        ListProgressBooster[index].value = (float)timeLeft.TotalSeconds;
    }

    public void OffInidicator()
    {
        imgIndicator.gameObject.SetActive(false);
    }

    public void UpdateClaimEvent()
    {
        txtEventClaim.text = m_EventClaim.ToString();
        txtCoinClaim.text = m_CoinClaim.ToString();
    }
}
