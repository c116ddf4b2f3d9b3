/*
 * Shows a word-of-the-day card built from WotdDataManager's current word. Letter tiles and the
 * meaning are rebuilt only when the uppercase word differs from the one cached in _wotd. A click
 * plays a tap sound, logs the panel index and opens WOTDPopup.
 */
using WELREREN;
using TMPro;
using UnityEngine;

public class WOTDCarouselCard : CarouselCard
{
    //File reference
    [SerializeField] LetterTileLayout _letterTileLayout;
    [SerializeField] WELRERENText _meaningText;
	private string _wotd = "";

    //================================================================================================================
    // Variables

    // Getter setter
    public override CarouselCardDataModel CarouselCardDataModel { get; set; }

    //================================================================================================================
    // Public methods

    public void Init(CarouselCardDataModel carouselCardDataModel, int panelIndex)
    {
        CarouselCardDataModel = carouselCardDataModel;
        _panelIndex = panelIndex;

        // If there is no manager, no word or an empty word, the card keeps its current tiles and
        // only the pattern is set up.
        if (WotdDataManager.instance != null && WotdDataManager.instance.WOTD != null && !string.IsNullOrEmpty(WotdDataManager.instance.WOTD.Word) && HasWotdChanged())
        {
            DictionaryWord tempWotd = WotdDataManager.instance.WOTD;
            _letterTileLayout.Init(tempWotd.Word.ToUpper(), "");

            if (tempWotd.Examples != null && tempWotd.Examples.Length > 0)
            {
                // The meaning is the first example's definition, or an empty text when there are
                // no examples.
                _meaningText.text = tempWotd.Examples[0].Defintion;
            }
            else
            {
                _meaningText.text = string.Empty;
            }

            _wotd = tempWotd.Word.ToUpper();
        }
        SetupPatternSprite();
    }

	public void CardClicked()
	{
		SoundController.instance.PlayTapSound();

		Track.TrackCounter("main", "footer", "game", "wotd", _panelIndex.ToString());

		PSScreenManager.ShowPopup<WOTDPopup>();
	}

	bool HasWotdChanged()
	{
		// The comparison uses uppercase, so "Apple" and "APPLE" count as unchanged.
		return _wotd.Equals(WotdDataManager.instance.WOTD.Word.ToUpper()) ? false : true;
	}
}
