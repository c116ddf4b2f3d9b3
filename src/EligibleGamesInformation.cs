/*
 * Turns four bracketed, comma-separated number strings into int arrays, one array per game
 * category. The constructor runs the same parser on each string property of
 * EligibleGamesInformationStrings, so the two classes must keep matching property names.
 */
using System;

public class EligibleGamesInformation
{
    public EligibleGamesInformation(EligibleGamesInformationStrings eligibleGamesInformationStrings)
    {
        eligibleGames          = convertStringToIntArray(eligibleGamesInformationStrings.eligibleGames);
        completedGames         = convertStringToIntArray(eligibleGamesInformationStrings.completedGames);
        claimedGames           = convertStringToIntArray(eligibleGamesInformationStrings.claimedGames);
        completeBeforeStartGames = convertStringToIntArray(eligibleGamesInformationStrings.completeBeforeStartGames);
    }

    public int[] eligibleGames { get; set; }
    public int[] completedGames { get; set; }
    public int[] claimedGames { get; set; }
    public int[] completeBeforeStartGames { get; set; }

    private int[] convertStringToIntArray(string eligibleGames)
    {
        // Drops the first and last characters on the assumption that they are brackets, so "[3,7]"
        // becomes "3,7"; a null string, or one shorter than two characters, throws here.
        string trimmedString = eligibleGames.Substring(1, eligibleGames.Length - 2);
        // The length check is needed because splitting an empty string would give one empty item
        // and so return {0} instead of an empty array.
        if (trimmedString.Length > 0)
        {
            string[] eligibleGamesStringArray = trimmedString.Split(',');
            int[] eligibleGamesIntArray = new int[eligibleGamesStringArray.Length];
            for (int i = 0; i < eligibleGamesStringArray.Length; i++)
            {
                try
                {
                    // An item that cannot be parsed, such as the empty one in "[3,,7]", becomes 0
                    // and the rest still convert, giving {3,0,7}.
                    eligibleGamesIntArray[i] = Convert.ToInt32(eligibleGamesStringArray[i]);
                }
                catch (Exception)
                {
                    eligibleGamesIntArray[i] = 0;
                }
            }
            return eligibleGamesIntArray;
        }
        return new int[0];
    }
}

public class EligibleGamesInformationStrings
{
    public string eligibleGames { get; set; }
    public string completedGames { get; set; }
    public string claimedGames { get; set; }
    public string completeBeforeStartGames { get; set; }
}
