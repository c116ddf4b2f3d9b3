/*
 * Builds the home carousel's card list in a fixed order, stores it in CarouselSectionScroll's
 * static list, and then asks the scroll to show the cards. The word of the day card comes first,
 * and only when its experiment value is 1 and the feature is unlocked. Next come the match of the
 * day if one exists and one card for each local best match. An invite card is always added last,
 * so the list is never empty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Home screen carousel. Init lists the cards to show (word of the day, match of the day, best
/// matches, invite) and hands them to the carousel scroll.
/// </summary>
public class CarouselSection : MonoBehaviour
{
    [SerializeField] private CarouselSectionScroll _carouselSectionScroll;

    public void Init()
    {
        List<CarouselCardDataModel> cards = new List<CarouselCardDataModel>();

        // A missing WotdDataManager counts as locked, so the card is left out rather than
        // throwing.
        if (Experiments.Wotd == 1 && WotdDataManager.instance != null && WotdDataManager.instance.IsWotdFeatureUnlocked(false))
        {
            cards.Add(new CarouselCardDataModel() { CarouselCardType = CarouselCardType.Wotd });
        }

        Motd motd = MotdDataManager.instance != null ? MotdDataManager.instance.GetMotd() : null;
        if (motd != null)
        {
            cards.Add(new CarouselCardDataModel() { CarouselCardType = CarouselCardType.Motd, CarouselData = motd });
        }

        if (RandomPlayersDataManager.instance != null)
        {
            List<ProfileData> bestMatchList = RandomPlayersDataManager.instance.GetLocalBestMatchList();
            if (bestMatchList != null)
            {
                foreach (ProfileData profileData in bestMatchList)
                {
                    cards.Add(new CarouselCardDataModel() { CarouselCardType = CarouselCardType.BestMatch, CarouselData = profileData });
                }
            }
        }

        cards.Add(new CarouselCardDataModel() { CarouselCardType = CarouselCardType.Invite });

        // The static list is set even when the scroll reference is missing; only the show call is
        // skipped.
        CarouselSectionScroll.CarouselCardModelsList = cards;
        if (_carouselSectionScroll != null)
        {
            _carouselSectionScroll.ShowCarouselCards();
        }
    }
}
