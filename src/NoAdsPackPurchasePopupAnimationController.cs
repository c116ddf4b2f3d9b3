/*
 * Plays the purchase celebration of the gratification popup by setting an Animator trigger chosen
 * from the package type. OnAnimationComplete fades the popup out and then closes it.
 */
using DG.Tweening;
using UnityEngine;

public class NoAdsPackPurchasePopupAnimationController : MonoBehaviour
{
   [SerializeField]
   private CanvasGroup popupCanvasGroup;
   [SerializeField]
   private NoAdsPackPurchaseGratificationPopup popup;
   [SerializeField]
   private Animator animator;

   private const string NO_ADS_PURCHASE_ANIMATION = "NoAdsPurchaseAnimation";
   private const string NO_ADS_PLUS_COINS_PURCHASE_ANIMATION = "NoAdsPlusCoinsPurchaseAnimation";
    
    private void OnAnimationComplete()
    {
        popupCanvasGroup.DOFade(0.0f, 0.3f).OnComplete(() => popup.HardwareBackButtonPressed());
    }

    public void TriggerPopupAnimation(NoAdsPackageType noAdsPackageType)
    {
        // Basic and Discounted get the plain no-ads animation; every other value, including both
        // coin variants and None, gets the coins animation.
        if (noAdsPackageType == NoAdsPackageType.Basic || noAdsPackageType == NoAdsPackageType.Discounted)
        {
            animator.SetTrigger(NO_ADS_PURCHASE_ANIMATION);
            return;
        }
        
        animator.SetTrigger(NO_ADS_PLUS_COINS_PURCHASE_ANIMATION);
    }
}
