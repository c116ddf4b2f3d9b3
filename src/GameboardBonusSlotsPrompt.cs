/*
 * Shows a short-lived label that names a board bonus square and places its pointer on the left or
 * right depending on whose board it is. It then logs a tracking counter and destroys its own
 * GameObject after two seconds. A static hide action and several gameboard events (scroll, tile
 * placement, shuffle, chat) all lead to an immediate destroy, so any of them dismisses the prompt
 * early. Awake adds the subscriptions and OnDestroy removes them, so destroyed instances stop
 * receiving events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using StateMachineManager = StateMachine.StateMachineManager;

public class GameboardBonusSlotsPrompt : MonoBehaviour
{
    [SerializeField] private WELRERENText prompt;
    [SerializeField] private RectTransform pointer;
    
    private Coroutine _hideCoroutine;
    /// <summary>
    /// Static, so one call to RaiseOnHideGameboardBonusSlotsPrompt dismisses every live instance at
    /// once.
    /// </summary>
    private static Action OnHideGameboardBonusSlotsPrompt;
    public static void RaiseOnHideGameboardBonusSlotsPrompt()
    {
        OnHideGameboardBonusSlotsPrompt?.Invoke();
    }
    
    /// <summary>
    /// Only these four multipliers have text, and any other value makes the lookup in ShowPrompt
    /// throw KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<ScoreMultiplier, string> bonusPrompts = new()
    {
        { ScoreMultiplier.DL, "Double Letter Score" },
        { ScoreMultiplier.DW, "Double Word Score" },
        { ScoreMultiplier.TL, "Triple Letter Score" },
        { ScoreMultiplier.TW, "Triple Word Score" },
    };
    
    private readonly Vector2 pointerLeftPosition = new Vector2(-230, -34);
    private readonly Vector2 pointerRightPosition = new Vector2(230, -34);

    private void Awake()
    {
        OnHideGameboardBonusSlotsPrompt += HideBonusSlotPromptImmediate;
        BaseGameboardScreen.onGameboardScrolled += HideBonusSlotPromptImmediate;
        BaseGameboardScreen.onSuccessfullTilePlacement += HideBonusSlotPromptImmediate;
        BaseGameboardScreen.OnShuffleClicked += HideBonusSlotPromptImmediate;
        BaseGameboardScreen.OnChatButtonClicked += HideBonusSlotPromptImmediate;
    }

    private void OnDestroy()
    {
        OnHideGameboardBonusSlotsPrompt -= HideBonusSlotPromptImmediate;
        BaseGameboardScreen.onGameboardScrolled -= HideBonusSlotPromptImmediate;
        BaseGameboardScreen.onSuccessfullTilePlacement -= HideBonusSlotPromptImmediate;
        BaseGameboardScreen.OnShuffleClicked -= HideBonusSlotPromptImmediate;
        BaseGameboardScreen.OnChatButtonClicked -= HideBonusSlotPromptImmediate;
    }

    public void ShowPrompt(ScoreMultiplier multiplier, bool isOpponentBoard)
    {
        // The text and pointer are set before the hide timer starts, so the prompt shows the right
        // content for its whole two seconds.
        prompt.text = bonusPrompts[multiplier];
        if (isOpponentBoard)
        {
            pointer.anchoredPosition = pointerRightPosition;
        }
        else
        {
            pointer.anchoredPosition = pointerLeftPosition;
        }
        
        HidePrompt(2);
        
        Track.TrackCounter("game", 
            StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking(), 
            multiplier.ToString(), 
            StateMachineManager.Instance.CurrentlyPlayedGame.RoundNo.ToString(), 
            "", "", "", "", "");
    }

    public void HidePrompt(float delay, bool hideImmediate = false)
    {
        // The delay is ignored here: any pending delayed destroy is stopped before the object is
        // destroyed at once.
        if (hideImmediate)
        {
            if (_hideCoroutine != null)
                StopCoroutine(_hideCoroutine);
            
            Destroy(gameObject);
            return;
        }
        
        _hideCoroutine = StartCoroutine(HideAfterDelay(delay));
    }
    
    IEnumerator HideAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy(gameObject);
    }
    
    /// <summary>
    /// Matches the handler signature of events that carry an object[] payload; the arguments are
    /// ignored.
    /// </summary>
    private void HideBonusSlotPromptImmediate(object[] args) => HideBonusSlotPromptImmediate();
    private void HideBonusSlotPromptImmediate() => HidePrompt(0,true);
}
