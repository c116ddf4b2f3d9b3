/*
 * Starts the Embrace SDK on Awake and ends its app-startup phase once the engine reports all
 * entities read.
 */
using EmbraceSDK;
using UnityEngine;


public class EmbraceSdkManager : MonoBehaviour
{
    void Awake()
    {
        Embrace.Instance.StartSDK();
        PSEngineEvents.onAllEntititesRead += OnAllEntitiesRead;
        
    }
    
    void OnAllEntitiesRead(object[] args)
    {
        Embrace.Instance.EndAppStartup();
    }
}
