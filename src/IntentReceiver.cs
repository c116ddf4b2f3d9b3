/*
 * On Start, sets the shared internalPath from the saved INTERNAL_PATH preference, or else from
 * Unity's persistent data path.
 */
using UnityEngine;

public class IntentReceiver : MonoBehaviour
{
	public static string internalPath=string.Empty;

	// Use this for initialization
	void Start () {
		if(PlayerPrefs.HasKey("INTERNAL_PATH"))
		{
			internalPath = PlayerPrefs.GetString("INTERNAL_PATH");
		}
		else
		{
			internalPath = Application.persistentDataPath;
		}
	}
}
