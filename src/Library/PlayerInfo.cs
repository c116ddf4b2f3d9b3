/*
 * Holds a player's name, fbId and refId, and converts a dictionary of players to and from one flat
 * string. Each player becomes "name;fbId;refId" followed by "[*]", so two players give
 * "a;1;r1[*]b;2;r2[*]". Parsing splits on "[*]" and then on ";", and keys the result by refId.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


namespace Library
{
    public class PlayerInfo
    {
        public string name;
        public string fbId;
        public string refId;

        public string RefId => refId;
        public string FbId => fbId;
        public string Name => name;

        public PlayerInfo(string name, string fbId, string refId)
        {
            this.name = name;
            this.fbId = fbId;
            this.refId = refId;
        }

        /// <summary>
        /// Dictionary keys are not written out; DeserializePlayerInfoString rebuilds keys from each
        /// value's refId, and a null dictionary yields "".
        /// </summary>
        public static string SerializePlayerInfoList(Dictionary<string, PlayerInfo> pInfoList)
        {
            StringBuilder sb = new StringBuilder();
            if (pInfoList != null)
            {
                foreach(KeyValuePair<string, PlayerInfo> pInfoEntry in pInfoList)
                {
                    PlayerInfo pInfo = pInfoEntry.Value;
                    sb.Append(pInfo.Name);
                    sb.Append(";");
                    sb.Append(pInfo.FbId);
                    sb.Append(";");
                    sb.Append(pInfo.RefId);
                    sb.Append("[*]");
                }
            }
            return sb.ToString();
        }

        public static Dictionary<string, PlayerInfo> DeserializePlayerInfoString(string pInfoString)
        {
            Dictionary<string, PlayerInfo> pInfoList = new Dictionary<string, PlayerInfo>();
            // RemoveEmptyEntries drops the empty piece after the trailing "[*]"; a null
            // pInfoString throws here, outside the try.
            string[] pInfoSegments = pInfoString.Split(new string[] {"[*]"}, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                for(int i = 0; i < pInfoSegments.Length; i++)
                {
                    // Empty fields are kept, so a player with an empty value still yields
                    // three parts.
                    string[] data = pInfoSegments[i].Split(new string[] { ";" }, StringSplitOptions.None);
                    // Segments that split into other than three parts are skipped.
                    if(data.Length == 3)
                    {
                        PlayerInfo pInfo = new PlayerInfo(data[0], data[1], data[2]);
                        // For a duplicate refId the first entry is kept.
                        if (!pInfoList.ContainsKey(pInfo.RefId))
                        {
                            pInfoList.Add(pInfo.RefId, pInfo);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // Players parsed before the exception are still returned.
                Debug.LogError("Exception while parsing the data :" + e.Message);
            }
            return pInfoList;
        }
    }
}
