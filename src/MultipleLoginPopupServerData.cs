/// <summary>
/// An account as the multiple-logins popup shows it: the one found on the server for this login,
/// or the one on this device. Left at its default when the server finds no account.
/// </summary>
public struct MultipleLoginPopupServerData
{
    public string Id;
    public string Name;
    public string Fbid;
    public int Cash;
    public int AverageGameScore;
    public Game.ProfilePicType profilePicType;
    public string profilePicName;
}
