using System;

/// <summary>
/// A screen the manager moved to and the parameters it was shown with. Any screen history entry
/// converts to it.
/// </summary>
public struct ScreenTransitionStruct
{
    public Type ScreenType;
    public object[] Parameters;

    public ScreenTransitionStruct(Type screenType, object[] parameters)
    {
        ScreenType = screenType;
        Parameters = parameters;
    }

    public static implicit operator ScreenTransitionStruct(ScreenManagerHistoryEntry entry)
    {
        return new ScreenTransitionStruct(entry.ScreenType, entry.Parameters);
    }
}
