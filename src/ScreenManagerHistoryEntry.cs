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
    /// A null Parameters array, as the single-argument constructor leaves it, is treated as empty.
    /// </summary>
    public static bool ObjectComparer(ScreenManagerHistoryEntry a, ScreenManagerHistoryEntry b)
    {
        bool result = true;
        if (a.ScreenType == b.ScreenType)
        {
            object[] aParams = a.Parameters ?? new object[0];
            object[] bParams = b.Parameters ?? new object[0];
            if (aParams.Length == bParams.Length)
            {
                for (int i = 0; i < aParams.Length; i++)
                {
                    // Compares with object.Equals, so boxed values such as two equal ints count as
                    // the same even when they are different references.
                    if (!object.Equals(aParams[i], bParams[i]))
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
