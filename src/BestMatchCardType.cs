/// <summary>
/// Who a best match card offers a game against.
/// </summary>
public enum BestMatchCardType
{
    RealPlayer,
    MpBot
}
