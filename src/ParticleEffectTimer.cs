/*
 * Restarts the attached particle system each time the object is enabled. When the system stops, it
 * logs how many seconds the run took at error level.
 */
using UnityEngine;

public class ParticleEffectTimer : MonoBehaviour
{
    private ParticleSystem particleSystem;
    private float startTime;

    void Start()
    {
        particleSystem = GetComponent<ParticleSystem>();
        particleSystem.playOnAwake = false;
    }

    void OnEnable()
    {
        // OnEnable runs before Start on the first enable, so the component is fetched here if
        // Start has not cached it yet.
        if (particleSystem == null)
            particleSystem = GetComponent<ParticleSystem>();
        particleSystem.Play();
        startTime = Time.time;
    }

    /// <summary>
    /// Unity calls this only when the particle system's stop action is set to Callback.
    /// </summary>
    void OnParticleSystemStopped()
    {
        float playbackDuration = Time.time - startTime;
        Debug.LogError($"Particle effect took {playbackDuration.ToString("F2")} seconds to run.");
    }
}
