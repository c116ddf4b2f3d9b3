/*
 * Drives one card in the friend search results, shown in one of three modes recorded in
 * _searchFriendCardType: a non-friend with an add-friend section, an existing friend, or a
 * recommended player. The two Init overloads choose the mode. The add-friend handlers send a
 * friend request, then cross-fade the card into the friend layout once the button animation ends.
 * Button handlers log a tracking counter, play a tap sound, check connectivity, and may start a
 * game against the shown player through StartNewGame, which reads _friendDataModel.
 */
using System.Text;
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SearchFriendPanel : MonoBehaviour
{
	private const string AVG_SCORE = "Avg Score";

	[Space]
	[Header("GAMEOBJECT REFERENCES")]
	[SerializeField]
	private ProfileImage _profileImage;
	[SerializeField]
	private FriendPanelVersusStatsSection _versusStatsSection;
	[SerializeField]
	private GameObject _friendSection;
	[SerializeField]
	private GameObject _addFriendSection;
	[SerializeField]
	private GameObject _recommendedSection;
	[SerializeField]
	private GameObject _commonSection;
	[SerializeField]
	private WELRERENText _averageWordScoreText;
	[SerializeField]
	private AddFriendButton _addFriendButton;
	[SerializeField]
	private AddFriendButton _recommendedAddFriendButton;
	[SerializeField]
	private CanvasGroup _friendPanelCanvasGroup;
	[SerializeField]
	private CanvasGroup _addFriendPanelCanvasGroup;
	[SerializeField]
	private CanvasGroup _recommendedSectionCanvasGroup;
	[SerializeField]
	private RecommendedFriendCard _recommendedFriendCard;
	[SerializeField]
	private PSTrueShadow _searchPanelTrueShadow;
	[SerializeField]
	private Button _searchPanelButton;
	[SerializeField]
	private WELRERENImage _searchFriendPanelImage;
	[SerializeField]
	private Button _profileImageButton;
	
	private FriendDataModel _friendDataModel;
	private RecommendedFriendDataModel _recommendedFriendDataModel;
	
	/// <summary>
	/// Chooses the tracking labels in ChallengeButtonClicked and ProfileButtonClicked; it is not
	/// changed when a friend is added, so a recommended card keeps its recommended labels.
	/// </summary>
	private SearchFriendCardType _searchFriendCardType;

	public void Init(FriendDataModel friendDataModel)
	{
		_friendDataModel = friendDataModel;
		_commonSection.SetActive(true);
		// FriendType None means the player is not yet a friend, so the add-friend layout is shown
		// and the card button is disabled; any other type shows the friend layout.
		if (_friendDataModel.FriendType == FriendType.None)
		{
			_addFriendSection.SetActive(true);
			_friendSection.SetActive(false);
			_friendPanelCanvasGroup.alpha = 0f;
			_addFriendPanelCanvasGroup.alpha = 1f;
			_searchPanelButton.interactable = false;
			// With no target graphic, the profile button has nothing to tint when pressed.
			_profileImageButton.targetGraphic = null;
			_searchFriendCardType = SearchFriendCardType.AddFriendSection;
			_addFriendButton.Setup(false);
		}
		else
		{
			_addFriendSection.SetActive(false);
			_friendSection.SetActive(true);
			_friendPanelCanvasGroup.alpha = 1f;
			_addFriendPanelCanvasGroup.alpha = 0f;
			_searchPanelButton.interactable = true;
			_profileImageButton.targetGraphic = _searchFriendPanelImage;
			_searchFriendCardType = SearchFriendCardType.FriendSection;
			_addFriendButton.Setup(true);
		}

		_profileImage.Setup(_friendDataModel.ProfileData, false, false);
		
		// Produces text such as "Avg Score 42" from the profile's average word score.
		StringBuilder sb = new StringBuilder();
		sb.Append(AVG_SCORE);
		sb.Append(" ");
		sb.Append(_friendDataModel.ProfileData.AvgWordScore);
		_averageWordScoreText.text = sb.ToString();

		// Head-to-head stats are looked up by the player's SyncId.
		_versusStatsSection.Setup(VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(_friendDataModel.SyncId));
		
		_recommendedSection.SetActive(false);
		_recommendedSectionCanvasGroup.alpha = 0f;
		_searchPanelTrueShadow.enabled = true;
	}

	/// <summary>
	/// Rebuilds the shared profile and versus-stats parts from _friendDataModel, so that field must
	/// be set first; PlayRecommendedPanelAnimation calls this after
	/// RecommendedAddFriendButtonClicked has built the model.
	/// </summary>
	public void InitFriendsSection()
	{
		_commonSection.SetActive(true);

		_profileImage.Setup(_friendDataModel.ProfileData, false, false);
		_versusStatsSection.Setup(VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(_friendDataModel.SyncId));
		_searchPanelTrueShadow.enabled = true;

		_profileImageButton.targetGraphic = _searchFriendPanelImage;
	}

	public void Init(RecommendedFriendDataModel recommendedFriendDataModel)
	{
		_recommendedFriendDataModel = recommendedFriendDataModel;
		// The recommended layout replaces all three other sections; RecommendedFriendCard renders
		// the player, and the card shadow is turned off.
		_commonSection.SetActive(false);
		_addFriendSection.SetActive(false);
		_friendSection.SetActive(false);
		_addFriendPanelCanvasGroup.alpha = 0f;
		_friendPanelCanvasGroup.alpha = 0f;
		_recommendedSectionCanvasGroup.alpha = 1f;
		_recommendedSection.SetActive(true);
		_recommendedFriendCard.Init(recommendedFriendDataModel, 0);
		_searchPanelTrueShadow.enabled = false;
		_searchFriendCardType = SearchFriendCardType.RecommendedSection;
	}
	
	public void AddFriendButtonClicked()
	{
		// The counter is logged even when offline; without a connection nothing else happens.
		Track.TrackCounter("dialog", "", Util.SanitizeBotRefIdForTracking(_friendDataModel.SyncId), "friends_search", "results_sec",
			"results", "add_friend", "", "");
		
		SoundController.instance.PlayTapSound();
		if (!UIController.instance.CheckForInternet(false))
		{
			GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null, false);
			return;
		}

		Sequence addFriendButtonAnimationSequence = _addFriendButton.PlayAddFriendButtonAnimation();
		// The model is marked a friend at once, before the animation or the add request finishes,
		// so from now on FriendCardClicked and ProfileButtonClicked start games.
		_friendDataModel.FriendType = FriendType.InGameFriend;
		addFriendButtonAnimationSequence.OnComplete(() =>
		{
			PlayPanelAnimation();
		});
		FriendsDataManager.FriendsDataManagerInstance.AddFriend(_friendDataModel.SyncId, AddedFriendSource.None);
	}

	public void RecommendedAddFriendButtonClicked()
	{
		Track.TrackCounter("dialog", "", Util.SanitizeBotRefIdForTracking(_recommendedFriendDataModel.SyncId), "friends_search", "recommended_sec",
			"recommended", "add_friend", "", "");

		SoundController.instance.PlayTapSound();
		if (!UIController.instance.CheckForInternet(false))
		{
			GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null, false);
			return;
		}

		FriendsDataManager.FriendsDataManagerInstance.AddFriend(_recommendedFriendDataModel.SyncId, AddedFriendSource.None);
		// A friend model is built from the recommended data so that the friend layout, game start
		// and tracking, which all read _friendDataModel, work for this player.
		_friendDataModel = new FriendDataModel()
		{
			FriendType = FriendType.InGameFriend,
			ProfileData = _recommendedFriendDataModel.ProfileData,
			SyncId = _recommendedFriendDataModel.SyncId
		};
		Sequence addFriendButtonAnimationSequence = _recommendedAddFriendButton.PlayAddFriendButtonAnimation();
		addFriendButtonAnimationSequence.OnComplete(() =>
		{
			PlayRecommendedPanelAnimation();
		});
	}

	/// <summary>
	/// Cross-fade timeline: at 0.1 s the add-friend group fades out over 0.1 s, while the friend
	/// section is enabled and its group fades in over 0.2 s, ending at 0.3 s. At 0.2 s, once the
	/// add-friend fade has ended, that section is deactivated.
	/// </summary>
	private void PlayPanelAnimation()
	{
		Sequence panelAnimationSequence = DOTween.Sequence();
		panelAnimationSequence.Insert(0.1f, _addFriendPanelCanvasGroup.DOFade(0f, 0.1f));
		panelAnimationSequence.InsertCallback(0.1f, () =>
		{
			_searchPanelButton.interactable = true;
			_profileImageButton.targetGraphic = _searchFriendPanelImage;
			_friendSection.SetActive(true);
		});
		panelAnimationSequence.Insert(0.1f,  _friendPanelCanvasGroup.DOFade(1f, 0.2f));
		panelAnimationSequence.InsertCallback(0.2f, () =>
		{
			_addFriendSection.SetActive(false);
		});
	}

	/// <summary>
	/// Same timeline as PlayPanelAnimation, except the recommended group fades out and
	/// InitFriendsSection fills the friend layout at 0.1 s before it fades in.
	/// </summary>
	private void PlayRecommendedPanelAnimation()
	{
		Sequence panelAnimationSequence = DOTween.Sequence();
		panelAnimationSequence.Insert(0.1f, _recommendedSectionCanvasGroup.DOFade(0f, 0.1f));
		panelAnimationSequence.InsertCallback(0.1f, () =>
		{
			InitFriendsSection();
			_searchPanelButton.interactable = true;
			_friendSection.SetActive(true);
		});
		panelAnimationSequence.Insert(0.1f,  _friendPanelCanvasGroup.DOFade(1f, 0.2f));
		panelAnimationSequence.InsertCallback(0.2f, () =>
		{
			_recommendedSection.SetActive(false);
		});
	}

	public void ChallengeButtonClicked()
	{
		string scID = "friends";
		string category = "results_sec";
		// Labels by mode: a friend card gives results_sec/friends, an add-friend card
		// results_sec/results, and a recommended card recommended_sec/recommended.
		if (_searchFriendCardType == SearchFriendCardType.RecommendedSection)
		{
			category = "recommended_sec";
			scID = "recommended";
		} else if (_searchFriendCardType == SearchFriendCardType.AddFriendSection)
		{
			scID = "results";
		}
		
		Track.TrackCounter("dialog", "", Util.SanitizeBotRefIdForTracking(_friendDataModel.SyncId), "friends_search", category,
			scID, "challenge", "", "");
		
		SoundController.instance.PlayTapSound();
		if (!UIController.instance.CheckForInternet(false))
		{
			GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null, false);
			return;
		}
		
		StartNewGame();
	}

	private void StartNewGame()
	{
		MultiPlayerGame.GameType gameType = MultiPlayerGame.GameType.REAL;
		// A bot profile gets a bot game; any other profile gets a real-player game.
		if (_friendDataModel.ProfileData.IsBot)
		{
			gameType = MultiPlayerGame.GameType.BOT;
		}
		
		// Unlike the click tracking, these labels are fixed and do not depend on the card mode.
		string category = "results_sec";
		string csc = "friends_search";
		string scID = "";
		MultiPlayerGame.CreateNewGame(_friendDataModel.ProfileData, gameType,
			MultiPlayerGame.BotGameType.NONE, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false,
			MultiPlayerGame.GameboardGridType.GbDefault, false, false, category, csc, scID);
	}

	public void ProfileButtonClicked()
	{
		string scID = "friends";
		string category = "results_sec";
		if (_searchFriendCardType == SearchFriendCardType.RecommendedSection)
		{
			category = "recommended_sec";
			scID = "recommended";
		} else if (_searchFriendCardType == SearchFriendCardType.AddFriendSection)
		{
			scID = "results";
		}
		
		Track.TrackCounter("dialog", "", Util.SanitizeBotRefIdForTracking(_friendDataModel.SyncId), "friends_search", category,
			scID, "tap_profile", "", "");
		
		// For a non-friend the tap is only tracked; for a friend, the profile tap starts a game
		// like the challenge button does.
		if (_friendDataModel.FriendType != FriendType.None)
		{
			SoundController.instance.PlayTapSound();
			if (!UIController.instance.CheckForInternet(false))
			{
				GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null, false);
				return;
			}
		
			StartNewGame();
		}
	}

	/// <summary>
	/// Recommended profile and banner taps are only tracked; they start nothing.
	/// </summary>
	public void RecommendedProfileButtonClicked()
	{
		Track.TrackCounter("dialog", "", Util.SanitizeBotRefIdForTracking(_recommendedFriendDataModel.SyncId), "friends_search", "recommended_sec",
			"recommended", "tap_profile", "", "");
	}
	
	public void RecommendedBannerClicked()
	{
		Track.TrackCounter("dialog", "", Util.SanitizeBotRefIdForTracking(_recommendedFriendDataModel.SyncId), "friends_search", "recommended_sec",
			"recommended", "tap_banner", "", "");
	}

	public void FriendCardClicked()
	{
		// Same friend check and connectivity gate as ProfileButtonClicked, but without a tracking
		// counter.
		if (_friendDataModel.FriendType != FriendType.None)
		{
			SoundController.instance.PlayTapSound();
			if (!UIController.instance.CheckForInternet(false))
			{
				GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null, false);
				return;
			}
		
			StartNewGame();
		}
	}
}
