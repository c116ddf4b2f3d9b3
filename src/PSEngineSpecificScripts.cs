/*
 * Component with an empty Awake, added by PSGameManager at startup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PSEngineSpecificScripts : MonoBehaviour
{
    private void Awake()
    {
    }
}
