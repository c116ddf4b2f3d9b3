/*
 * Packs one game's tracking record (ids, version, timestamps, moves, advertiser id, wallet and
 * flags) into a colon-separated string, and fills the fields back in from an array of parts.
 * Serialize and Deserialize share one fixed field order, so a change to either must be mirrored in
 * the other.
 */
using System.Text;
using Newtonsoft.Json;

public class AllGamesDataModel
{
    public int gameId;
    public string refId;
    public int versionCode;
    public long userCreated;
    public long lastGameOpenTime;
    public int movesPlayed;
    public string advertiserId;
    public int coinWallet;
    public int payerflag;
    public int fbFlag;

    public AllGamesDataModel()
    {
    }

    public AllGamesDataModel(bool getValues)
    {
    }

    public string Serialize()
    {
        // Ten fields are joined by nine colons; a null string appends nothing, so refId or
        // advertiserId read back as empty strings.
        var builder = new StringBuilder();
        builder.Append(gameId);
        builder.Append(":");
        builder.Append(refId);
        builder.Append(":");
        builder.Append(versionCode);
        builder.Append(":");
        builder.Append(userCreated);
        builder.Append(":");
        builder.Append(lastGameOpenTime);
        builder.Append(":");
        builder.Append(movesPlayed);
        // An empty advertiserId leaves its field empty, e.g. "3:r1:12:1700:1710:40::500:1:0".
        builder.Append(":");
        builder.Append(advertiserId);
        builder.Append(":");
        builder.Append(coinWallet);
        builder.Append(":");
        builder.Append(payerflag);
        builder.Append(":");
        builder.Append(fbFlag);

        return builder.ToString();
    }

    /// <summary>
    /// Reads parts by position, with index 0 being gameId, and reads each index only if the array
    /// is long enough. A short array, e.g. length 6, fills gameId through movesPlayed and leaves
    /// the last four fields as they were. Returns this so the call can follow construction.
    /// </summary>
    public AllGamesDataModel Deserialize(string[] data)
    {
        if (data.Length > 0)
        {
            // TryParse writes 0 to the field when the text is not a valid number, overwriting any
            // earlier value.
            int.TryParse(data[0], out gameId);
        }

        if (data.Length > 1)
        {
            refId = data[1];
        }

        if (data.Length > 2)
        {
            int.TryParse(data[2],out versionCode);
        }

        if (data.Length > 3)
        {
            long.TryParse(data[3],out userCreated);
        }

        if (data.Length > 4)
        {
            long.TryParse(data[4], out lastGameOpenTime);
        }

        if (data.Length > 5)
        {
            int.TryParse(data[5], out movesPlayed);
        }

        if (data.Length > 6)
        {
            advertiserId = data[6];
        }

        if (data.Length > 7)
        {
            int.TryParse(data[7] , out coinWallet);
        }

        if (data.Length > 8)
        {
            int.TryParse(data[8], out payerflag);
        }

        if (data.Length > 9)
        {
            int.TryParse(data[9], out fbFlag);
        }

        return this;
    }
}
