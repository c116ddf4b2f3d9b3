/*
 * Shows a card for a match-of-the-day opponent. Init looks up the opponent's profile by sync id,
 * or builds one from the Motd fields if none is found, then fills the reward, name and pattern. A
 * click reopens an open match-of-the-day game with that opponent if there is one. Otherwise it
 * creates a bot or normal game, marks the Motd as started and requests a save of the Motd data.
 */
using System.Collections.Generic;
using System.Text;
using WELREREN;
using TMPro;
using UnityEngine;

public class MotdCard : CarouselCard
{
	/// <summary>
	/// The placeholder is replaced in SetupRewardText, so an economy value of 50 gives "Earn 50"
	/// followed by the sprite tag.
	/// </summary>
	private const string REWARD_TEXT = "Earn %COINS% <size=35><sprite=2></size>";
	private const string PLAY_TEXT = "Play %NAME%";

	[Space, Header("GAMEOBJECT REFERENCES")]
	[SerializeField] WELRERENText _motdRewardText;
	[SerializeField] ProfileImage _profileImage;
	[SerializeField] WELRERENText _playText;
	protected Motd _motd;
	protected ProfileData _oppProfileData;

	//_______________________________________________________________________________________________________________________________

	public override CarouselCardDataModel CarouselCardDataModel { get; set; }

	public void Init(CarouselCardDataModel carouselCardDataModel, int panelIndex)
	{
		CarouselCardDataModel = carouselCardDataModel;
		_panelIndex = panelIndex;
		// The model's CarouselData must be a Motd, because a null result makes the SyncId read
		// below throw.
		_motd = CarouselCardDataModel.CarouselData as Motd;
		_oppProfileData = ProfileManager.profileManager.GetProfile(_motd.SyncId, false);

		// When there is no stored profile, a fallback is built from the Motd's own sync id, FbId
		// and name.
		if (_oppProfileData == null)
			_oppProfileData = new ProfileData(_motd.SyncId, _motd.FbId, _motd.Name, 3);

		_profileImage.Setup(_oppProfileData, false);

		SetupRewardText();
		SetupNameText();
		SetupPatternSprite();
	}

	private void SetupRewardText()
	{
		StringBuilder motdRewardStringBuilder = new StringBuilder();
		motdRewardStringBuilder.Append(REWARD_TEXT);
		motdRewardStringBuilder.Replace("%COINS%", Economy.Instance.GetValueForNewEconomy(RuntimeWrapper.MotdRewardValue).ToString());
		_motdRewardText.text = motdRewardStringBuilder.ToString();
	}

	private void SetupNameText()
	{
		StringBuilder playNameStringBuilder = new StringBuilder();
		playNameStringBuilder.Append(PLAY_TEXT);
		playNameStringBuilder.Replace("%NAME%", Util.GetFirstName(_oppProfileData.Name));
		_playText.text = playNameStringBuilder.ToString();
	}

	public virtual void MotdCardClicked()
	{
		Track.TrackCounter("main", "footer", "game", "motd", _panelIndex.ToString());

		MultiPlayerGame existMotdGame = CheckAndGetAlreadyPresentMotdGame();
		// Only one at a time
		if (CheckAndGetAlreadyPresentMotdGame() != null)
		{
			GameEvents.RaiseOnMultiplayerGameClicked(existMotdGame);
		}
		else
		{
			string source = "motd";
			string screen = "main";
			string friendType = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(_oppProfileData.RefId);

			// The game type follows the opponent's IsBot flag.
			MultiPlayerGame.GameType gameType = _oppProfileData.IsBot
				? MultiPlayerGame.GameType.BOT_MATCH_OF_THE_DAY
				: MultiPlayerGame.GameType.MATCH_OF_THE_DAY;

			MultiPlayerGame.CreateNewGame(_oppProfileData
				, gameType
				, MultiPlayerGame.BotGameType.NONE, true
				, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false
				, source, screen, friendType);

			// Raised before the Motd is marked as started and saved, so listeners see the panel
			// removal first.
			GameEvents.RaiseOnGamePanelDestroyed(_motd.SyncId);
			_motd.MarkGameAsStarted();

			PSGameUtil.RequestSaveContent(MotdDataManager.instance, false);
		}
	}

	// CHECK IF ALREADY PRESENT MOTD GAME FOR THE OPP
	private MultiPlayerGame CheckAndGetAlreadyPresentMotdGame()
	{
		// Returns the first open game with this opponent of either match-of-the-day type, or null
		// if there is none.
		MultiPlayerGame existMotdGame = null;
		List<MultiPlayerGame> uniqueOpenGamesListFromObjectSyncIdsList = MultiplayerGameDataManager.instance.GetMpGamesListFromOpenGamesListFromOppSyncId(_motd.SyncId);
		for (int i = 0, uniqueMpGamesCount = uniqueOpenGamesListFromObjectSyncIdsList.Count; i < uniqueMpGamesCount; i++)
		{
			MultiPlayerGame openGame = uniqueOpenGamesListFromObjectSyncIdsList[i];
			if (openGame.GetGameType == MultiPlayerGame.GameType.MATCH_OF_THE_DAY ||
				openGame.GetGameType == MultiPlayerGame.GameType.BOT_MATCH_OF_THE_DAY)
			{
				existMotdGame = openGame;
				break;
			}
		}
		return existMotdGame;
	}
}
