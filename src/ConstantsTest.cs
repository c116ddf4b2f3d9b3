/*
 * Asset-menu ScriptableObject holding a game id and server endpoint strings for staging and
 * production.
 */
using UnityEngine;

//created for Test purpose
[CreateAssetMenu(fileName = "ConstantsObject", menuName = "ScriptableObjects/Constants", order = 1)]
public class ConstantsTest : ScriptableObject {

    /// <summary>
    /// GAME_ID is a compile-time const while GAME_ID_INT is a serialized field, so editing the
    /// asset can make them disagree.
    /// </summary>
    public const string GAME_ID = "10";
	public int GAME_ID_INT = 10;
	public string STAGING = "staging";
	public string PROD = "production";
	
    public string LOGIN_SERVER_LOGIN_STAGING =  "https://gameserver.example:9007/login";
    public string LOGIN_SERVER_LOGIN_PROD =  "https://gameserver.example:9005/login";
    public string LOGIN_SERVER_REST =  "https://gameserver.example:9001/rest";
    public string TRACKING_SERVER =  "https://gameserver.example:11000/rest";
    public string PIPELINE_SERVER =  "https://gameserver.example:11000/pipeline";
}
