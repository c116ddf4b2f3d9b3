/*
 * Sets up an invite card: Init stores its model and panel index and sets the pattern. A click
 * plays a tap sound, logs the panel index, and opens sharing with the stored "home_screen"
 * preference and an invite message.
 */
using WELREREN;
using UnityEngine;

public class InviteCarouselCard : CarouselCard
{
	public override CarouselCardDataModel CarouselCardDataModel { get; set; }

	//_______________________________________________________________________________________________________________________________

	public void Init(CarouselCardDataModel carouselCardDataModel, int panelIndex)
	{
		CarouselCardDataModel = carouselCardDataModel;
		_panelIndex = panelIndex;
		SetupPatternSprite();
	}

	public void CardClicked()
	{
		SoundController.instance.PlayTapSound();

		Track.TrackCounter("main", "footer", "game", "invite", _panelIndex.ToString());

		Util.ShareTo(PlayerPrefs.GetString("home_screen"), "Can you beat me in a game of Word Bingo?\nDownload now for free! ", "", "", "home");
	}
}
