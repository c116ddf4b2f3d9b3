/// <summary>
/// An immutable value type carrying one special purchase package tier's settings: the purchase
/// window, offer active hours, cooldown days, maximum package count and popup close button
/// duration. Values are set only through the constructor and exposed as read-only properties. The
/// default struct value has every number zero.
/// </summary>
public struct SpecialIAPPackageDetails{
    SpecialIAPPackageTiers tier;
    int iapWindow;
    int offerActiveHours;
    int cooldownDays;
    int maxPackageCount;
    int popupCloseButtonDuration;

    public SpecialIAPPackageTiers Tier=>tier;
    public int IAPWindow=>iapWindow;
    public int OfferActiveHours=>offerActiveHours;
    public int CooldownDays=>cooldownDays;
    public int MaxPackageCount=>maxPackageCount;
    public int PopupCloseButtonDuration=>popupCloseButtonDuration;

    public SpecialIAPPackageDetails(SpecialIAPPackageTiers tier, int iapWindow, int offerActiveHours, int cooldownDays, int maxPackageCount,
        int popupCloseButtonDuration){
        this.tier = tier;
        this.iapWindow = iapWindow;
        this.offerActiveHours = offerActiveHours;
        this.cooldownDays = cooldownDays;
        this.maxPackageCount = maxPackageCount;
        this.popupCloseButtonDuration = popupCloseButtonDuration;
    }
}
