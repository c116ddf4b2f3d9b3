/// <summary>
/// Which account the multiple-logins popup kept: the one on this device or the one on the server.
/// </summary>
public enum ServerLoginType
{
    LOCAL,
    SERVER
}
