using System;

public class ScreenManagerHistoryEntry
{
    public Type ScreenType;
    public object[] Parameters;

    public ScreenManagerHistoryEntry(Type sType, object[] parameters)
    {
        ScreenType = sType;
        Parameters = parameters;
    }

    public ScreenManagerHistoryEntry(Type sType)
    {
        ScreenType = sType;
    }

    /// <summary>
    /// Throws if either Parameters array is null, as the single-argument constructor leaves it.
    /// </summary>
    public static bool ObjectComparer(ScreenManagerHistoryEntry a, ScreenManagerHistoryEntry b)
    {
        bool result = true;
        if (a.ScreenType == b.ScreenType)
        {
            if (a.Parameters.Length == b.Parameters.Length)
            {
                for (int i = 0; i < a.Parameters.Length; i++)
                {
                    // Compares with != on object, so boxed values such as two equal ints count as
                    // different unless they are the same reference.
                    if (a.Parameters[i] != b.Parameters[i])
                    {
                        result = false;
                        break;
                    }
                }
            }
            else
            {
                result =  false;
            }
        }
        else
        {
            result = false;
        }

        return result;
    }
}
