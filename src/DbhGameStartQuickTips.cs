/*
 * Picks a random game-start tip and shows its text with a matching picture. The constructor builds
 * the list in order tip 1 to tip 4, so list index i goes with tipsArt(i+1) in LoadTipsImage.
 * SetupTipsSection uses one random index for both the text and the image, which keeps them paired.
 */
using System.Collections.Generic;
using ZallaVan;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class DBHGameStartQuickTips : MonoBehaviour
{
    [SerializeField]
    private WELRERENText tipsText;

    [SerializeField]
    private SpriteBundleReference tipsArt1;

    [SerializeField]
    private SpriteBundleReference tipsArt2;

    [SerializeField]
    private SpriteBundleReference tipsArt3;

    [SerializeField]
    private SpriteBundleReference tipsArt4;

    [SerializeField]
    private WELRERENImage tipsImage;

    private const string TIP_3_TEXT = "Play daily to earn frames faster!";
    private const string TIP_1_TEXT = "Collect a Bingo by filling all squares";
    private const string TIP_2_TEXT = "Use Hint to reveal a letter";
    private const string TIP_4_TEXT = "Fill all squares to make a valid word";

    private List<string> TIPS_TEXT;

    public void SetupTipsSection()
    {
        // The same index picks the text here and the picture in LoadTipsImage.
        int tipsTextToShow = PSUtil.GetRandomIntInRange(0, TIPS_TEXT.Count);
        tipsText.text = TIPS_TEXT[tipsTextToShow];

        LoadTipsImage(tipsTextToShow);
    }

    private void LoadTipsImage(int index)
    {
        switch (index)
        {
            case 0:
                tipsImage.sprite = tipsArt1.GetAsset();
                break;
            case 1:
                tipsImage.sprite = tipsArt2.GetAsset();
                break;
            case 2:
                tipsImage.sprite = tipsArt3.GetAsset();
                break;
            case 3:
                tipsImage.sprite = tipsArt4.GetAsset();
                break;
            // Any index outside 0 to 3 falls back to the first picture.
            default:
                tipsImage.sprite = tipsArt1.GetAsset();
                break;
        }
    }

    /// <summary>
    /// Runs when Unity creates the component, so the list is filled before SetupTipsSection. The
    /// add order, not the order the constants are declared in, is what pairs each text with its
    /// picture.
    /// </summary>
    public DBHGameStartQuickTips()
    {
        List<string> tipStrings = new List<string>();
        tipStrings.Add(TIP_1_TEXT);
        tipStrings.Add(TIP_2_TEXT);
        tipStrings.Add(TIP_3_TEXT);
        tipStrings.Add(TIP_4_TEXT);
        TIPS_TEXT = tipStrings;
    }
}
