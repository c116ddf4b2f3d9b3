/*
 * Parses colon-separated callback strings into records that add themselves to a shared static
 * list. Later, all pending identifiers are sent to a native Java class in one call and the list is
 * cleared.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using UnityEngine.UI;

public class WriteableCallBackInfo {

    /// <summary>
    /// Created lazily by the constructor; InitialiseListOfCallBacks replaces it and drops any
    /// pending entries.
    /// </summary>
    public static List<WriteableCallBackInfo> listOfCallBacks;
    public string methodName;
    public string arguments;
    public string identifier;
    /// <summary>
    /// Expects method:arguments:id. An empty string leaves all fields null and registers nothing.
    /// Extra parts are ignored, so "a:b:c:d" gives identifier c, and fewer than three parts throws
    /// before registration.
    /// </summary>
    public WriteableCallBackInfo(string callBackInfoString) {
        if(callBackInfoString.Equals("")) {
            return;
        } else {
            string[] data = callBackInfoString.Split(':');
            methodName = data[0];
            arguments = data[1];
            identifier = data[2];
            if (listOfCallBacks == null)
            {
                listOfCallBacks = new List<WriteableCallBackInfo>();
            }
            listOfCallBacks.Add(this);
        }
    }
    
    public static void InitialiseListOfCallBacks() {
        listOfCallBacks = new List<WriteableCallBackInfo>();
    }

    public static List<WriteableCallBackInfo> getListOfCallbacks()
    {
        return listOfCallBacks;
    }

    public string getId() {
        return identifier;
    }

    public string printData() {
        return identifier + "_" + methodName;
    }

    public static void removeGivenCallBackIdsFromQueue() {
        try
        {
            if (listOfCallBacks != null && listOfCallBacks.Count > 0)
            {
                String idString = "";
                // Ids are joined with underscores and the trailing one trimmed, so ids 7 and 9
                // give "7_9".
                for (int i = 0; i < listOfCallBacks.Count; i++)
                {
                    idString += listOfCallBacks[i].getId() + "_";
                }
                // The list is cleared before the native call, so the ids are dropped even if that
                // call throws; the exception is logged and not rethrown.
                listOfCallBacks.Clear();
                using (AndroidJavaClass ajc = new AndroidJavaClass("in.obsario.GameSpecific"))
                {
                    ajc.CallStatic("removeFunctionCallFromQueue", idString.Substring(0, idString.Length - 1));
                }
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("WriteableCallBackInfo", "removeGivenCallBackIdsFromQueue", "Native Exception ", e);
        }
    }
}
