/*
 * Shows one recommended friend and handles its taps. Init fills the avatar, the tag label, the
 * gradient, the pattern sprites and the add button state from the model. An add-friend tap checks
 * connectivity, sends the request, plays the button animation and then the card outro, and records
 * analytics counters. Card, banner and profile taps report the 1-based card index, a source
 * category and a picture/online string. The outro scales the card up and then down while fading
 * it, then destroys it and asks the friend section to refresh. Whether that refresh happens at the
 * start of the button animation or after the outro depends on _playFriendCardAnimation.
 */
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using ZallaVan;
using WELREREN;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class RecommendedFriendCard : MonoBehaviour
{
    [SerializeField] private ProfileImage _profileImage;
    [SerializeField] private WELREREN.WELRERENText _recommendedTagText;
    [SerializeField] private Gradient2 _cardGradient;
    [SerializeField] private WELREREN.WELRERENImage[] _patternImages;
    [SerializeField] private CanvasGroup _cardCanvasGroup;
    [SerializeField] private AddFriendButton _addFriendButton;

    [Header("GRADIENT_COLOR")]
     [Space]
    [SerializeField] private Gradient _gradientColorAddedFriend;
    [SerializeField] private Gradient _gradientColorRecommended;

    /// <summary>
    /// Set when this add is the user's first in-game friend. It makes the section refresh with true
    /// at the start of the button animation instead of with false after the outro.
    /// </summary>
    private bool _playFriendCardAnimation = false;
    private RecommendedFriendDataModel _recommendedFriendDataModel;
    private int _cardIndex = 0;

    /// <summary>
    /// A tag missing from this map makes the lookup in Init throw KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<RecommendedFriendTag, string> RECOMMENDED_TAG_MAPPING = new Dictionary<RecommendedFriendTag, string>
    {
        {RecommendedFriendTag.RecentlyAddedFriend, "Added you as Friend" },
        {RecommendedFriendTag.PlayedRecently, "Played recently" },
        {RecommendedFriendTag.PlayedFewDaysAgo, "Played few days ago" },
        {RecommendedFriendTag.PlayedFewWeeksAgo, "Played few weeks ago" },
        {RecommendedFriendTag.SimilarAverageScore, "Similar Average Score" },
        {RecommendedFriendTag.SimilarBestWordScore, "Similar Best Word Score" },
        {RecommendedFriendTag.SimilarWordScore, "Similar Word Score" },
    };

    private const float FINAL_CARD_SCALE_FACTOR = 0.5f;
    private const float INTERMEDIATE_CARD_SCALE_FACTOR = 1.1f;
    private const float TIME_9_FRAMES = 0.15f;
    private const float TIME_18_FRAMES = 0.30f;
    [SerializeField] private AssetBundleReference<Sprite> _starPatternSprite;

    public void Init(RecommendedFriendDataModel recommendedFriendDataModel, int cardIndex)
    {
        _recommendedFriendDataModel = recommendedFriendDataModel;
        _cardIndex = cardIndex;
        _profileImage.Setup(_recommendedFriendDataModel.ProfileData);
        _recommendedTagText.text = RECOMMENDED_TAG_MAPPING[_recommendedFriendDataModel.RecommendedFriendTag];
        // A RecentlyAddedFriend card gets the added-friend gradient, and every other tag gets the
        // recommended gradient.
        if(recommendedFriendDataModel.RecommendedFriendTag == RecommendedFriendTag.RecentlyAddedFriend)
        {
            _cardGradient.EffectGradient = _gradientColorAddedFriend;
        }else
        {
            _cardGradient.EffectGradient = _gradientColorRecommended;
        }

        // The same star sprite is applied to every pattern image.
        foreach (var image in _patternImages)
        {
            image.sprite = _starPatternSprite.GetAsset();
        }

        // The button state reflects whether the player is already a friend at Init time.
        _addFriendButton.Setup(FriendsDataManager.FriendsDataManagerInstance.CheckIfPlayerIsFriend(recommendedFriendDataModel.SyncId));
    }

    public void AddFriendButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // When offline, a notification is shown and the method returns before any friend request
        // or tracking.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null);
            return;
        }
        // Checked before AddFriend, so an empty list here means this add is the first friend.
        if(FriendsDataManager.FriendsDataManagerInstance.InGameFriendsList == null 
            || FriendsDataManager.FriendsDataManagerInstance.InGameFriendsList.Count == 0)
        {
            _playFriendCardAnimation = true;
        }
        FriendsDataManager.FriendsDataManagerInstance.AddFriend(_recommendedFriendDataModel.SyncId, AddedFriendSource.None);
        // The card outro is appended after the button animation, so the card shrinks only once the
        // button animation has played.
        var cardOutroSequence = _addFriendButton.PlayAddFriendButtonAnimation();
        cardOutroSequence.OnStart(() =>
        {
            if (_playFriendCardAnimation)
            {
                FriendsSection.RaiseOnRefreshFriendSection(true);
            }
        });
        cardOutroSequence.AppendCallback(PlayCardOutro);
        // The extra footer counter is sent only when the V2 friends screen is on top.
        if(PSScreenManager.IsTopTweenedScreenOfType(typeof(FriendsScreenV2)))
        {
            Track.TrackCounter("main", "footer", "friends", "recommended", "", "", "", "", "");
        }
        // The card index is reported 1-based, so the first card sends "1".
        Track.TrackCounter("friends", "recommended", "add_friend", (_cardIndex + 1).ToString(), GetTrackF(), GetTrackG(), _recommendedFriendDataModel.SyncId, "", "");
    }

    public void BannerClicked()
    {
        Track.TrackCounter("friends", "recommended", "tap_banner", (_cardIndex + 1).ToString(), GetTrackF(), GetTrackG(), _recommendedFriendDataModel.SyncId, "", "");
    }

    public void ProfileClicked()
    {
        Track.TrackCounter("friends", "recommended", "tap_profile", (_cardIndex + 1).ToString(), GetTrackF(), GetTrackG(), _recommendedFriendDataModel.SyncId, "", "");
    }

    /// <summary>
    /// Builds a value such as "fb_pic_online". A picture type not listed keeps the "anonymous"
    /// prefix, for example "anonymous_offline".
    /// </summary>
    private string GetTrackG()
    {
        var trackGStringBuilder = new StringBuilder("anonymous");
        if (_recommendedFriendDataModel.ProfileData.ProfilePicTypeSet == Game.ProfilePicType.APP)
        {
            trackGStringBuilder.Clear();
            trackGStringBuilder.Append("avatar");
        }
        else if (_recommendedFriendDataModel.ProfileData.ProfilePicTypeSet == Game.ProfilePicType.CUSTOM)
        {
            trackGStringBuilder.Clear();
            trackGStringBuilder.Append("gallery_pic");
        }
        else if (_recommendedFriendDataModel.ProfileData.ProfilePicTypeSet == Game.ProfilePicType.FACEBOOK)
        {
            trackGStringBuilder.Clear();
            trackGStringBuilder.Append("fb_pic");
        }

        trackGStringBuilder.Append("_");
        if (_recommendedFriendDataModel.ProfileData.IsOnline())
        {
            trackGStringBuilder.Append("online");
        }
        else
        {
            trackGStringBuilder.Append("offline");
        }
        return trackGStringBuilder.ToString();
    }

    /// <summary>
    /// RecentlyAddedFriend maps to "friends", the three played tags map to "recently_played", and
    /// the similarity tags fall through to "best_match".
    /// </summary>
    private string GetTrackF()
    {
        var trackF = "best_match";
        if (_recommendedFriendDataModel.RecommendedFriendTag == RecommendedFriendTag.RecentlyAddedFriend)
        {
            trackF = "friends";
        }else if(_recommendedFriendDataModel.RecommendedFriendTag == RecommendedFriendTag.PlayedRecently ||
            _recommendedFriendDataModel.RecommendedFriendTag == RecommendedFriendTag.PlayedFewDaysAgo ||
            _recommendedFriendDataModel.RecommendedFriendTag == RecommendedFriendTag.PlayedFewWeeksAgo)
        {
            trackF = "recently_played";
        }

        return trackF;
    }

    private void PlayCardOutro()
    {
        // When the V2 screen is not on top, nothing plays. The card is then neither destroyed nor
        // refreshed from here.
        if (!PSScreenManager.IsTopTweenedScreenOfType(typeof(FriendsScreenV2)))
        {
            return;
        }
        // Example: at a local scale of 1.2, the card grows to 1.32 over 0.15 s, then shrinks to
        // 0.6 while fading out over the next 0.30 s.
        var originalScale = new Vector3(transform.localScale.x, transform.localScale.y, 1);
        var finalCardScale = originalScale * FINAL_CARD_SCALE_FACTOR;
        var intermediateCardScale = originalScale * INTERMEDIATE_CARD_SCALE_FACTOR;
        var screenPlayCardOutroSequence = DOTween.Sequence();
        screenPlayCardOutroSequence.Insert(0f, transform.DOScale(intermediateCardScale, TIME_9_FRAMES));
        screenPlayCardOutroSequence.Insert(TIME_9_FRAMES, transform.DOScale(finalCardScale, TIME_18_FRAMES));
        screenPlayCardOutroSequence.Insert(TIME_9_FRAMES, _cardCanvasGroup.DOFade(0f, TIME_18_FRAMES));
        // OnKill runs when the sequence completes or is killed. The refresh with false is skipped
        // if the refresh with true already ran at the start.
        screenPlayCardOutroSequence.OnKill(() =>
        {
            if (!_playFriendCardAnimation)
            {
                FriendsSection.RaiseOnRefreshFriendSection(false);
            }
            Destroy(gameObject);
        });
    }
}
