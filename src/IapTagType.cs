/// <summary>
/// Tag on a coin pack panel; IAPPackage derives it from its StoreIapPanel.TagType.
/// </summary>
public enum IapTagType
{
    NONE,
    POPULAR,
    BESTVALUE
}
