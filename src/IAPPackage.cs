using System;

/// <summary>
/// A purchasable coin pack. Prices are display strings with a leading currency sign
/// (e.g. "$0.99"); freeGrantValue is the bonus part of totalGrantValue.
/// </summary>
[Serializable]
public class IAPPackage
{
    public string productId;
    public string price;
    public string dollarPrice;
    public int totalGrantValue;
    public int freeGrantValue;
    public StoreIapPanel.TagType tagType;

    public IapTagType iapTagType
    {
        get
        {
            switch (tagType)
            {
                case StoreIapPanel.TagType.POPULAR:
                case StoreIapPanel.TagType.POPULAREXP:
                    return IapTagType.POPULAR;
                case StoreIapPanel.TagType.BESTVALUE:
                case StoreIapPanel.TagType.BESTVALUEEXP:
                    return IapTagType.BESTVALUE;
                default:
                    return IapTagType.NONE;
            }
        }
    }

    /// <summary>
    /// e.g. "1,200 Coins".
    /// </summary>
    public string GetFormattedTotalString()
    {
        return totalGrantValue.ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + " Coins";
    }
}
