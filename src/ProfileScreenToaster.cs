/*
 * Shows a short info prompt about one profile statistic and then destroys its own GameObject.
 * ShowPrompt looks up the text, pointer offset and tracking label for the given type in a static
 * map. It then waits 1.5 s, fades out over 1.5 s and destroys itself. A static event lets other
 * code close every live instance at once: each instance subscribes in Awake and unsubscribes in
 * OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using WELREREN;
using UnityEngine;

public class ProfileScreenToaster : MonoBehaviour
{

    [SerializeField] private WELRERENText _promptText;
    [SerializeField] private RectTransform _pointerPos;
    [SerializeField] private CanvasGroup _promptCanvasGroup;
 
    private Coroutine _hideCoroutine;

    //Prompt Texts
    private const string AVG_GAME_SCORE_PROMPT_TEXT = "Includes average of all games where you have at least played a word";
    private const string AVG_WORD_SCORE_PROMPT_TEXT = "Shows the average score of all the words played";
    private const string BINGOS_ACHIEVED_PROMPT_TEXT = "Also includes Bingos achieved by completing Daily Bingo Hunt";
    private const string TOTAL_GAMES_PROMPT_TEXT = "Includes games where you have at least played a word";
    private const string HIGHEST_SCORING_WORD_PROMPT_TEXT = "Shows the best word you made in the game";
    
    /// <summary>
    /// Shared by all instances and holds one entry for each of the five enum values. pos is the
    /// pointer's anchored position and trackG is the label sent with the tracking call.
    /// </summary>
    private static readonly Dictionary<ProfileScreenToasterType, ProfileScreenToasterInfo> _profileScreenToasterInfoMap
        = new Dictionary<ProfileScreenToasterType, ProfileScreenToasterInfo>()
        {
            {
                ProfileScreenToasterType.BingosAchieved, new ProfileScreenToasterInfo(BINGOS_ACHIEVED_PROMPT_TEXT,
                    new Vector2(106f, 0f), "bingo")
            },
            {
                ProfileScreenToasterType.TotalGames,
                new ProfileScreenToasterInfo(TOTAL_GAMES_PROMPT_TEXT, new Vector2(0f, 0f), "tg")
            },
            {
                ProfileScreenToasterType.AvgGameScore,
                new ProfileScreenToasterInfo(AVG_GAME_SCORE_PROMPT_TEXT, new Vector2(-133f, 0f), "ags")
            },
            {
                ProfileScreenToasterType.AvgWordScore,
                new ProfileScreenToasterInfo(AVG_WORD_SCORE_PROMPT_TEXT, new Vector2(0f, 0f), "aws")
            },
            {
                ProfileScreenToasterType.HighestScoringWord,
                new ProfileScreenToasterInfo(HIGHEST_SCORING_WORD_PROMPT_TEXT, new Vector2(0f, 0f), "hsw")
            }
        };

    public enum ProfileScreenToasterType
    {
        AvgGameScore,
        AvgWordScore,
        BingosAchieved,
        HighestScoringWord,
        TotalGames,
    }

    public struct ProfileScreenToasterInfo
    {
        public string text;
        public Vector2 pos;
        public string trackG;

        public ProfileScreenToasterInfo(string text, Vector2 pos, string trackG)
        {
            this.text = text;
            this.pos = pos;
            this.trackG = trackG;
        }
    }

    /// <summary>
    /// Static, so one invocation reaches every instance subscribed at that moment.
    /// </summary>
    private static Action OnHidePrompt;

    public static void RaiseOnHideProfileToasterPrompt()
    {
        OnHidePrompt?.Invoke();
    }

    private void Awake()
    {
        OnHidePrompt += HideToasterImmediate;
    }

    private void OnDestroy()
    {
        OnHidePrompt -= HideToasterImmediate;
    }

    public void ShowPrompt(ProfileScreenToasterType profileScreenToasterType)
    {
        // The indexer throws KeyNotFoundException for any type missing from the map.
        _promptText.text =  _profileScreenToasterInfoMap[profileScreenToasterType].text;
        _pointerPos.anchoredPosition = _profileScreenToasterInfoMap[profileScreenToasterType].pos;
        
        Track.TrackCounter("dialog", "", "", "profile", "info_toaster", 
            _profileScreenToasterInfoMap[profileScreenToasterType].trackG);
        
        // From ShowPrompt to destruction takes about 3 s in total: 1.5 s of waiting, then the 1.5
        // s fade.
        HidePrompt(1.5f);
    }

    private void HidePrompt(float delay, bool hideImmediate = false)
    {
        if (hideImmediate)
        {
            // Stops the pending delayed hide before destroying, so that coroutine does not go on
            // to fade this object.
            if (_hideCoroutine != null)
            {
                StopCoroutine(_hideCoroutine);
            }
            Destroy(gameObject);
        }
        else
        {
            // Only the most recent coroutine handle is kept, so that is the only one the immediate
            // path can stop.
            _hideCoroutine = StartCoroutine(HideAfterDelay(delay));
        }
    }

    private IEnumerator HideAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The fade is not awaited itself. The following 1.5 s wait matches its length, so
        // destruction comes as it ends.
        _promptCanvasGroup.DOFade(0f, 1.5f);
        yield return new WaitForSeconds(1.5f);
        Destroy(gameObject);
    }

    public void HideToasterImmediate()
    {
        HidePrompt(0f, true);
    }
}
