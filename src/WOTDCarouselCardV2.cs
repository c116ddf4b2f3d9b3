/*
 * Carousel card that shows today's word as letter tiles and opens WOTDPopupV2 on tap. Init
 * rebuilds the tiles only when the upper-cased word differs from the cached _wotd, so repeated
 * Init calls with the same word keep the existing tiles.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class WOTDCarouselCardV2 : CarouselCard
{
    [SerializeField]
    private WOTDLetterTileLayout _letterTileLayout;
    
    private string _wotd = "";
    public override CarouselCardDataModel CarouselCardDataModel { get; set; }

    public void Init(CarouselCardDataModel carouselCardDataModel, int panelIndex)
    {
        CarouselCardDataModel = carouselCardDataModel;
        _panelIndex = panelIndex;

        // If the manager, the word or its text is missing, the card keeps whatever tiles it
        // already had.
        if (WotdDataManager.instance != null && WotdDataManager.instance.WotdData.Wotd != null && !string.IsNullOrEmpty(WotdDataManager.instance.WotdData.Wotd.Word))
        {
            if (HasWotdChanged())
            {
                var dictionaryWord = WotdDataManager.instance.WotdData.Wotd;
                _letterTileLayout.Init(dictionaryWord.Word.ToUpper());
                _wotd = dictionaryWord.Word.ToUpper();
            }
        }
    }

    private bool HasWotdChanged()
    {
        // _wotd starts empty, so the first Init with a non-empty word builds tiles. An identical
        // later word, such as "apple" after "APPLE", is skipped.
        if (_wotd.Equals(WotdDataManager.instance.WotdData.Wotd.Word.ToUpper()))
        {
            return false;
        }

        return true;
    }
    public void CardClicked()
    {
        SoundController.instance.PlayTapSound();
        // The panel index is sent as the tracked value.
        Track.TrackCounter("main", "footer", "game", "wotd", _panelIndex.ToString(), "", "", "", "");
        PSScreenManager.ShowPopup<WOTDPopupV2>();
    }
}
