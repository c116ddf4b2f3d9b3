/// <summary>
/// Badge on a button: none, a dot, a number or a short text.
/// </summary>
public enum JewelNotifType
{
    None,
    Dot,
    Number,
    Text,
}
