/*
 * Shows the currently active leaderboard booster, using the one-gem icon for a PLUS_1_GEM booster
 * and the two-gem icon for any other type, plus its boosted-games count; when no booster is set,
 * Init leaves both unchanged.
 */
using WELREREN;
using StateMachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardBoosterActivatedButton : MonoBehaviour
{
    [SerializeField] WELRERENImage boosterIcon;
    [SerializeField] WELRERENText boosterCount;

    public void Init()
    {
        Booster currentBooster = LeaderBoardDataManager.Instance.BoosterInfo;

        if(currentBooster != null)
        {
            if(currentBooster.LeaderBoosterType == Booster.BoosterType.PLUS_1_GEM)
            {
                boosterIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("Booster1Gem");
            }
            else
            {
                boosterIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("Booster2Gem");
            }

            boosterCount.text = currentBooster.BoostedGames.ToString();
        }
    }
}
