/*
 * Registers string and int dictionaries and lists with AotHelper so JSON deserialization of these
 * types works under AOT compilation.
 */
using Newtonsoft.Json.Utilities;

public class NewtonsoftHelper
{
    public static void EnsureDataStructures()
    {
        AotHelper.EnsureDictionary<string, string>();
        AotHelper.EnsureList<string>();
        AotHelper.EnsureList<int>();
        AotHelper.EnsureDictionary<string, int>();
    }
}
