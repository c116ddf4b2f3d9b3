using TMPro;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Shows jewel notification on the panel button it is attached to
/// </summary>
public class JewelNotif : MonoBehaviour
{
    private const int TEXT_PADDING_OFFSET = 30;
    private const int NORMAL_PADDING_OFFSET = 0;

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENText _jewelNotifText;
    [SerializeField] private HorizontalLayoutGroup _horizontalLayoutGroup;

    private JewelNotifType _jewelNotifType;

    /// <summary>
    /// Shows the jewel notification in about popup
    /// </summary>
    /// <param name="jewelNotifType">The type of notification to show</param>
    /// <param name="jewelNotifText">The text to show on top of the notif, only for type JewelNotifType.Text</param>
    public void Show(JewelNotifType jewelNotifType, string jewelNotifText = "")
    {
        gameObject.SetActive(true);

        _jewelNotifType = jewelNotifType;
        
        CheckAndSetJewelNotifPadding();

        if (string.IsNullOrEmpty(jewelNotifText))
        {
            _jewelNotifText.gameObject.SetActive(false);
        }
        else
        {
            _jewelNotifText.gameObject.SetActive(true);
            _jewelNotifText.text = jewelNotifText;
        }
    }

    /// <summary>
    /// Set jewel notif padding based on notif type, If type is dot or number there needs to
    /// be no padding. If type is 'new' there needs to be padding on both side for text.
    /// </summary>
    private void CheckAndSetJewelNotifPadding()
    {
        if (_jewelNotifType == JewelNotifType.Dot || _jewelNotifType == JewelNotifType.Number)
        {
            _horizontalLayoutGroup.padding.left = NORMAL_PADDING_OFFSET;
            _horizontalLayoutGroup.padding.right = NORMAL_PADDING_OFFSET;
        }
        else
        {
            _horizontalLayoutGroup.padding.left = TEXT_PADDING_OFFSET;
            _horizontalLayoutGroup.padding.right = TEXT_PADDING_OFFSET;
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
