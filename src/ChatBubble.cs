/*
 * Renders one chat message as a bubble. Init aligns the bubble left for other players, or mirrors
 * it to the right with themed colors and shadow for the local user. It then filters explicit
 * words, formats a relative or clock timestamp, and enlarges a lone emoji. A single static
 * StringBuilder is shared by the time and filter helpers; each clears it before use and returns
 * its string before the other runs.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class ChatBubble : MonoBehaviour
{
	private const int FONT_SIZE_SINGLE_EMOJI = 80;

	private const int FONT_SIZE_NORMAL = 45;

	private const int HOUR_VALUE_PM = 12;

	private static readonly Color32 SELF_CHAT_PSUIGRADIENT_COLOR_1 = new Color32(byte.MaxValue, 252, 233, byte.MaxValue);

	private static readonly Color32 SELF_CHAT_PSUIGRADIENT_COLOR_2 = new Color32(219, 209, 168, byte.MaxValue);

	[Space]
	[Header("PUBLIC GAMEOBJECT REFERENCES")]
	public WELRERENText chatText;

	public WELRERENText timeText;

	public WELRERENImage chatBubbleImage;

	public RectTransform chatBubbleRectTransform;

	public VerticalLayoutGroup verticalLayoutGroup;

	public WELRERENGradient _welrerenGradient;

	private readonly Color32 USER_CHAT_BUBBLE_COLOR = new Color32(229, 254, 255, byte.MaxValue);

	private PSTrueShadow _psTrueShadowDepth;

	private static StringBuilder stringBuilder = new StringBuilder();

	private void Awake()
	{
		this.verticalLayoutGroup.enabled = false;
		// Keeps the first Depth-type shadow found. If none matches, the last component examined
		// stays in the field, and if there are no components the field stays null.
		PSTrueShadow[] components = this.chatBubbleImage.GetComponents<PSTrueShadow>();
		for (int i = 0; i < components.Length; i++)
		{
			this._psTrueShadowDepth = components[i];
			if (this._psTrueShadowDepth.ShadowType == WELRERENTheme.WELRERENShadowType.Depth)
			{
				break;
			}
		}
	}

	public void Init(Message msg)
	{
		this.verticalLayoutGroup.enabled = true;
		if (!msg.SenderSyncId.Equals(UserWrapper.Instance.SyncId))
		{
			this.chatBubbleRectTransform.SetAnchorPreset(RectTransformTool.AnchorPreset.MiddleLeft);
			this.chatBubbleRectTransform.SetPivotPreset(RectTransformTool.PivotPreset.MiddleLeft);
			this.verticalLayoutGroup.childAlignment = TextAnchor.MiddleLeft;
			this._welrerenGradient.OnThemedSetup();
		}
		else
		{
			this.chatBubbleRectTransform.SetAnchorPreset(RectTransformTool.AnchorPreset.MiddleRight);
			this.chatBubbleRectTransform.SetPivotPreset(RectTransformTool.PivotPreset.MiddleRight);
			this.verticalLayoutGroup.childAlignment = TextAnchor.MiddleRight;
			// The image, text and time are each rotated 180° about Y to mirror the bubble to the
			// right side.
			this.chatBubbleImage.GetComponent<RectTransform>().Rotate(0f, 180f, 0f);
			this.chatText.GetComponent<RectTransform>().Rotate(0f, 180f, 0f);
			this.timeText.GetComponent<RectTransform>().Rotate(0f, 180f, 0f);
			// Moving the time to first sibling puts it before the message in the layout order.
			this.timeText.transform.SetAsFirstSibling();
			this._welrerenGradient.useTheme = true;
			this._welrerenGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._5);
			this._welrerenGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._24);
			this._welrerenGradient.OnThemedSetup();
			this._psTrueShadowDepth.ThemedColor = new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._6);
			this._psTrueShadowDepth.OnThemedSetup();
		}
		this.chatText.text = this.RunExplicitWordsFilter(msg.Msg);
		this.timeText.text = this.GetTime(msg.Ts);
		if (this.CheckIfSingleEmojiIsPresent(msg.Msg))
		{
			this.chatText.fontSize = FONT_SIZE_SINGLE_EMOJI;
		}
		else
		{
			this.chatText.fontSize = FONT_SIZE_NORMAL;
		}
	}

	private bool CheckIfSingleEmojiIsPresent(string msg)
	{
		// Counts text elements, so a surrogate-pair emoji counts as one. Combined with the check
		// for a char above U+00FF, a single emoji gets size 80, while "a" (one element but
		// Latin-1) stays at 45.
		int lengthInTextElements = new StringInfo(msg).LengthInTextElements;
		return lengthInTextElements == 1 && this.ContainsUnicodeCharacter(msg);
	}

	public bool ContainsUnicodeCharacter(string input)
	{
		return input.Any((char c) => c > 'ÿ');
	}

	private string GetTime(long msgTs)
	{
		ChatBubble.stringBuilder.Length = 0;
		long currentLocalTimestampInMs = PSUtil.GetCurrentLocalTimestampInMs();
		long elapsedMs = currentLocalTimestampInMs - msgTs;
		TimeSpan timeSpan = TimeSpan.FromMilliseconds((double)elapsedMs);
		int days = timeSpan.Days;
		// Messages a full day old or more show "Nd ago", so 50 hours elapsed gives "2d ago";
		// younger messages show the local send time.
		if (days > 0)
		{
			ChatBubble.stringBuilder.Append(days);
			ChatBubble.stringBuilder.Append("d");
			ChatBubble.stringBuilder.Append(" ");
			ChatBubble.stringBuilder.Append("ago");
		}
		else
		{
			// msgTs is read as milliseconds since the Unix epoch. This DateTime has unspecified
			// kind, which ToLocalTime treats as UTC.
			DateTime sentTime = new DateTime(1970, 1, 1).AddMilliseconds((double)msgTs);
			sentTime = sentTime.ToLocalTime();
			string amPm = "AM";
			int hour = sentTime.Hour;
			// Converts to 12-hour form: hour 13 becomes 01 PM, 12 stays 12 PM, and hours below 12
			// keep their value with AM.
			if (hour >= HOUR_VALUE_PM)
			{
				amPm = "PM";
				hour -= 12;
				if (hour == 0)
				{
					hour = 12;
				}
			}
			ChatBubble.stringBuilder.Append(hour.ToString("d2"));
			ChatBubble.stringBuilder.Append(":");
			ChatBubble.stringBuilder.Append(sentTime.Minute.ToString("d2"));
			ChatBubble.stringBuilder.Append(" ");
			ChatBubble.stringBuilder.Append(amPm);
		}
		return ChatBubble.stringBuilder.ToString();
	}

	public string RunExplicitWordsFilter(string chatMessage)
	{
		if (!ChatUIController.instance.IsProfanityFilterOn())
		{
			return chatMessage;
		}
		// Splits on single spaces only, so each word is lowercased and checked on its own. A
		// matched word becomes five asterisks, and the words are rejoined with a space after each
		// one, including the last.
		string[] words = chatMessage.Split(new char[]
		{
			' '
		});
		for (int i = 0; i < words.Length; i++)
		{
			string letters = words[i].ToLower();
			bool isExplicit = WordListManager.CheckIfExplicitWordForChat(letters);
			if (isExplicit)
			{
				words[i] = "*****";
			}
		}
		ChatBubble.stringBuilder.Length = 0;
		for (int j = 0; j < words.Length; j++)
		{
			ChatBubble.stringBuilder.Append(words[j]);
			ChatBubble.stringBuilder.Append(" ");
		}
		return ChatBubble.stringBuilder.ToString();
	}
}
