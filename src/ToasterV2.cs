/*
 * Shows a short message panel with an icon picked by type, fades it in over 0.5 s, and after a
 * delay fades it out and destroys it. ShowToaster must run first: it stores this component and its
 * GameObject in the statics. HideToaster, scheduled by name through Invoke, checks the static
 * panel to decide whether to clear that reference as it destroys the object.
 */
using UnityEngine;
using DG.Tweening;
using WELREREN;
using UnityEngine.UI;
using TMPro;

public class ToasterV2 : MonoBehaviour
{
    /// <summary>
    /// Seconds the toast stays up before the fade-out starts, counted from when ShowToaster
    /// schedules HideToaster.
    /// </summary>
    public const float DEFAULT_HIDE_TIME = 2f;

    public static ToasterV2 instance;

    public static GameObject panel;

    public TMP_Text toasterText;

    public GameObject success;
    public GameObject error;
    public GameObject warning;
    public GameObject info;
    public GameObject report;
    public GameObject addFriend;

    private Toaster.Type currentType;

    public void ShowToaster(string message, Toaster.Type type = Toaster.Type.SUCCESS, float hideTime = DEFAULT_HIDE_TIME)
    {
        currentType = type;
        // Each call overwrites both statics, so they point at the most recently shown toast.
        instance = this;
        panel = this.gameObject;

        toasterText.text = message;

        if(type == Toaster.Type.WARNING)
        {
            warning.SetActive(true);
        }        
        else if(type == Toaster.Type.ERROR)
        {
            error.SetActive(true);
        }        
        else if (type == Toaster.Type.INFO)
        {
            info.SetActive(true);
        }
        else if (type == Toaster.Type.SUCCESS)
        {
            success.SetActive(true);
        }
        else if (type == Toaster.Type.REPORT)
        {
            report.SetActive(true);
        }
        else if (type == Toaster.Type.ADDFRIEND)
        {
            addFriend.SetActive(true);
        }
        else
        {
            // Types with no icon branch get centred text at the local origin instead.
            toasterText.horizontalAlignment = HorizontalAlignmentOptions.Center;
            toasterText.transform.localPosition = Constants.VECTOR3_ZERO;
        }

        panel.GetComponent<CanvasGroup>().alpha = 0f;
        panel.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);

        Invoke("HideToaster", hideTime);
    }

    void HideToaster()
    {
        GameObject self = gameObject;
        self.GetComponent<CanvasGroup>().DOFade(0f, 0.5f).OnComplete(delegate
        {
            self.SetActive(false);
            if (panel == self)
            {
                DestroyPanel();
            }
            else
            {
                Destroy(self);
            }
        });
    }

    public void DestroyPanel()
    {
        Destroy(panel);
        panel = null;
    }
}
