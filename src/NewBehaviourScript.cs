using UnityEngine;

/// <summary>
/// Holds only empty Unity callbacks and does nothing when attached.
/// </summary>
public class NewBehaviourScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
