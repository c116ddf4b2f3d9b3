/*
 * Shows a transient message panel with an icon chosen by type, fades it in, and after a delay
 * fades it out and destroys it. The statics instance and panel point at the most recently shown
 * toaster.
 */
using DG.Tweening;
using PS;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Toaster : MonoBehaviour
{
    public enum Type
    {
        SUCCESS,
        ERROR,
        WARNING,
        INFO,
        REPORT,
        EXCLAIM,
        ADDFRIEND,
        NONE
    };

    public const float DEFAULT_HIDE_TIME = 2.0f;

    public static Toaster instance;
    public static GameObject panel;

    public TMP_Text toasterText;

    public GameObject success;
    public GameObject error;
    public GameObject warning;
    public GameObject info;
    public GameObject report;
    public GameObject exclaim;

    Toaster.Type currentType;

    /// <summary>
    /// The latest caller becomes the shared instance and panel; HideToaster fades and destroys
    /// its own panel.
    /// </summary>
    public void ShowToaster(string message, Type type = Type.SUCCESS, float hideTime = DEFAULT_HIDE_TIME)
    {
        currentType = type;
        instance = this;
        panel = gameObject;

        toasterText.text = message;
        // Each type activates only its own icon. ADDFRIEND and NONE have no icon, so the text is
        // centered and moved to the local origin instead.
        if (type == Type.WARNING)
        {
            warning.SetActive(true);
        }
        else if (type == Type.ERROR)
        {
            error.SetActive(true);
        }
        else if (type == Type.INFO)
        {
            info.SetActive(true);
        }
        else if (type == Type.SUCCESS)
        {
            success.SetActive(true);
        }
        else if (type == Type.REPORT)
        {
            report.SetActive(true);
        }
        else if (type == Type.EXCLAIM)
        {
            exclaim.SetActive(true);
        }
        else
        {
            toasterText.horizontalAlignment = HorizontalAlignmentOptions.Center;
            toasterText.transform.localPosition = Constants.VECTOR3_ZERO;
        }
        // Alpha starts at 0 so the half-second fade runs from fully transparent; HideToaster is
        // scheduled hideTime seconds later, 2 by default.
        panel.GetComponent<CanvasGroup>().alpha = 0;
        panel.GetComponent<CanvasGroup>().DOFade(1f, .5f);
        Invoke(nameof(HideToaster), hideTime);
    }

    void HideToaster()
    {
        GameObject own = gameObject;
        // Clears the shared panel only if it still points here, so a newer toaster's reference
        // survives.
        own.GetComponent<CanvasGroup>().DOFade(0f, .5f).OnComplete(() => { own.SetActive(false); Destroy(own); if (panel == own) panel = null; });
    }

    public void DestroyPanel()
    {
        // Destroys whichever toaster showed last, not necessarily this one.
        Destroy(panel);
        panel = null;
    }
}
