/*
 * Holds one entry from the Graph API permissions list. RestoreContent reads the permission name
 * and status from JSON and derives isPermissionGranted; SaveContent writes the two strings back.
 */
using UnityEngine;

public class FbPermission
{
    private const string GRANTED = "granted";
    private const string DECLINED = "declined";
    private const string PERMISSION = "permission";
    private const string STATUS = "status";

    public string status;
    public string permission;
    public bool isPermissionGranted;

    public void CheckAndSetPermissionGranted()
    {
        // Only the exact string "granted" counts. "declined" or any other status gives false, and
        // a null status throws.
        isPermissionGranted = status.Equals(GRANTED) ? true : false;
    }

    public bool GetPermissionStatus()
    {
        return isPermissionGranted;
    }

    public void Print()
    {
        Debug.Log("Permission Data :   Permission Name : " + permission + "Permission Status : " + status);
    }

    public void RestoreContent(JSONObject jObj)
    {
        permission = jObj.GetField(PERMISSION).str;
        status = jObj.GetField(STATUS).str;
        CheckAndSetPermissionGranted();
    }

    public JSONObject SaveContent()
    {
        JSONObject jsonObj = new JSONObject();
        jsonObj.SetField(PERMISSION, permission);
        jsonObj.SetField(STATUS, status);
        return jsonObj;
    }
}
