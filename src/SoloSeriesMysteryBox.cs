/*
 * Shows the solo-series mystery box reward. The coin counter opens at the balance without the
 * reward, so the later coin burst appears to add it. The burst is triggered by a static
 * MysteryBoxEvent that is subscribed in Awake and removed in OnDestroy. The continue button
 * becomes active only when the burst finishes, and both continue and back lead to the home screen.
 */
using System;
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;


public class SoloSeriesMysteryBox : PopupScreen
{
  private const string COIN_REWARD_STR = "+%COINS%";

  [SerializeField] private CoinsCounter _coinsCounter;
  [SerializeField] private WELRERENText _coinRewardText;
  [SerializeField] private Transform _coinInstantiateTransform;

  [SerializeField] private GameObject _continueButton;


  private void Awake()
  {
    MysteryBoxEvent.OnCoinRewardAnimationEventTriggered += ShowCoinGrantAnimation;
  }

  public override void PostShow()
  {
    // Takes the reward out of the shown total: with 500 coins and a 50 reward, the counter starts
    // at 450.
    var totalCoins = Economy.instance.TotalCoins - SoloSeriesManager.instance.GetRewardValue();
    _coinsCounter.Init(totalCoins, false);

    base.PostShow();

    this.SendTracking("view");

    SoundController.instance.PlayMysteryBoxSound();
  }

  public void ContinueButtonClicked()
  {
    this.SendTracking("continue");
    UIController.instance.ShowHomeScreen();
  }

  private void SendTracking(string track_f = "")
  {
    Track.TrackCounter("dialog", "", "", "mystery_box", track_f, "solo_level_screen");
  }

  private void ShowCoinGrantAnimation()
  {
    int coinAmount = SoloSeriesManager.instance.GetRewardValue();
    // A reward of 50 turns "+%COINS%" into "+50".
    _coinRewardText.text = COIN_REWARD_STR.Replace("%COINS%", coinAmount.ToString());

    _coinsCounter.gameObject.SetActive(true);
           
    CoinsCounter.RaiseCoinBurstAnimation(coinAmount, _coinInstantiateTransform.position, _coinsCounter, () =>
                                                                                                         {
                                                                                                           _continueButton.gameObject.SetActive(true);
                                                                                                         });
  }
  
  
  /// <summary>
  /// Back goes straight home and, unlike continue, logs no tracking counter.
  /// </summary>
  public override void HardwareBackButtonPressed()
  {
    UIController.instance.ShowHomeScreen();
  }
  
  private void OnDestroy()
  {
    MysteryBoxEvent.OnCoinRewardAnimationEventTriggered -= ShowCoinGrantAnimation;
  }
}
