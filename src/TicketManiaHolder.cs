/*
 * Loads the ticket holder sprite from its asset bundle reference and assigns it to the image in
 * Awake.
 */
using ZallaVan;
using WELREREN;
using UnityEngine;

public class TicketManiaHolder : MonoBehaviour
{ 
    [SerializeField] private AssetBundleReference<Sprite> _ticketHolderSprite;
    [SerializeField] private WELRERENImage _ticketHolderImage;
 
    private void Awake()
    {
        _ticketHolderImage.sprite = _ticketHolderSprite.GetAsset();
    }
}
