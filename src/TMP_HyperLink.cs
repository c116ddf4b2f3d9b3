/*
 * Opens a stored link in the system handler when the attached text is clicked; nothing happens
 * until Setup supplies a non-empty link.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TMP_HyperLink : MonoBehaviour, IPointerClickHandler
{
    string linkToOpen;
    public void Setup(string link)
    {
        linkToOpen = link;
    }
    
    public void OnPointerClick(PointerEventData pointerEventData)
    {
        if (!string.IsNullOrEmpty(linkToOpen)) Application.OpenURL(linkToOpen);
    }
}
