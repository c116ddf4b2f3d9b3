/*
 * Popup of chat options for a multiplayer opponent, which toggles whether that opponent's chat is
 * muted, opens a report popup, or closes. A tracking counter is logged for the view and for each
 * action. Initialize takes the game as its single parameter and records which action to offer, and
 * PostShow builds the labels and icon from that choice. Each button handler closes the popup
 * through the back-button path once its work is done.
 */
using System;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;

public class ChatBlockOrReportPopup : PopupScreen
{
	[SerializeField]
	private WELRERENText _blockUnblockText;

	[SerializeField]
	private WELRERENText _reportText;

	[SerializeField]
	private WELRERENImage _chatImage;

	/// <summary>
	/// Holds Mute when the opponent is not in the local muted list, so Block is offered, and Unmute
	/// when they are, so Unblock is offered. It is fixed at Initialize, so the labels and the
	/// tracking label reflect the state when the popup opened.
	/// </summary>
	private ChatManager.MuteType _muteType;

	private MultiPlayerGame _mpgame = null;

	/// <summary>
	/// Template filled in PostShow, where {BLOCK_TYPE} becomes Block or Unblock and {OPP_NAME}
	/// becomes the opponent's first name, giving for example "Unblock &lt;first name&gt;'s chat".
	/// </summary>
	private const string BLOCK_UNBLOCK_STRING = "{BLOCK_TYPE} {OPP_NAME}'s chat";

	private const string BLOCK_TEXT = "Block";

	private const string UNBLOCK_TEXT = "Unblock";

	private const string BLOCK_TYPE_STRING = "{BLOCK_TYPE}";

	private const string OPP_NAME_STRING = "{OPP_NAME}";

	private const string REPORT_TEXT = "Report {OPP_NAME}";

	private const string BLOCK_SPRITE_NAME = "Chat_Block";

	private const string UNBLOCK_SPRITE_NAME = "Chat";

	public override BaseScreen Initialize(params object[] parameters)
	{
		if (parameters.Length == 1)
		{
			this._mpgame = (parameters[0] as MultiPlayerGame);
		}
		this._muteType = ((!ChatManager.instance.ChatManagerLocalData.MutedPlayersList.Contains(this._mpgame.OpponentPlayer.PlayerId)) ? ChatManager.MuteType.Mute : ChatManager.MuteType.Unmute);
		return base.Initialize(parameters);
	}

	public override void PostShow()
	{
		base.PostShow();
		string text = (this._muteType != ChatManager.MuteType.Unmute) ? "Block" : "Unblock";
		string spritename = (this._muteType != ChatManager.MuteType.Unmute) ? "Chat_Block" : "Chat";
		this._blockUnblockText.text = "{BLOCK_TYPE} {OPP_NAME}'s chat".Replace("{BLOCK_TYPE}", text).Replace("{OPP_NAME}", Util.GetFirstName(this._mpgame.OpponentPlayer.PlayerName));
		this._reportText.text = "Report {OPP_NAME}".Replace("{OPP_NAME}", Util.GetFirstName(this._mpgame.OpponentPlayer.PlayerName));
		this._chatImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromUIRevampAtlas(spritename, true);
		Track.TrackCounter("dialog", this._mpgame.GetGameIdForTracking(), "chat", "chat_options", "view", "", this._mpgame.GetOpponentRefIdForTracking(), "", "");
	}

	public void BlockButtonClicked()
	{
		// When offline, the toggle is skipped and a notification is raised, and the popup stays
		// open.
		if (!UIController.instance.CheckForInternet(false))
		{
			GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null, false);
		}
		else
		{
			// The live mute type from ChatManager chooses the action here rather than the cached
			// _muteType; the cached value only picks the tracking label.
			if (ChatManager.instance.GetMuteTypeForOpponent(this._mpgame.OpponentPlayer.PlayerId) == ChatManager.MuteType.Mute)
			{
				ChatManager.instance.UnmuteOpponent(this._mpgame.OpponentPlayer.PlayerId);
			}
			else
			{
				ChatManager.instance.MuteOpponent(this._mpgame.OpponentPlayer.PlayerId);
			}
			string text = (this._muteType != ChatManager.MuteType.Unmute) ? "block" : "unblock";
			Track.TrackCounter("dialog", this._mpgame.GetGameIdForTracking(), "chat", "chat_options", text, "", this._mpgame.GetOpponentRefIdForTracking(), "", "");
			this.HardwareBackButtonPressed();
		}
	}

	public void ReportButtonClicked()
	{
		Track.TrackCounter("dialog", this._mpgame.GetGameIdForTracking(), "chat", "chat_options", "report", "", this._mpgame.GetOpponentRefIdForTracking(), "", "");
		// The report popup receives the same game object, and this popup then closes.
		PSScreenManager.ShowPopup<ChatReportPopup>(new object[]
		{
			this._mpgame
		});
		this.HardwareBackButtonPressed();
	}

	public void ClosePopup()
	{
		Track.TrackCounter("dialog", this._mpgame.GetGameIdForTracking(), "chat", "chat_options", "close", "", this._mpgame.GetOpponentRefIdForTracking(), "", "");
		this.HardwareBackButtonPressed();
	}
}
