/*
 * Each time the object is enabled, it spins one full turn every 15 seconds, looping endlessly at
 * constant speed.
 */
using DG.Tweening;
using UnityEngine;

public class DbhGameOverGlowAndRays : MonoBehaviour
{
    private readonly Vector3 RAYS_ROTATION_VECTOR = new Vector3(0,0,-360);
    
    private void OnEnable()
    {
        transform.DOLocalRotate(RAYS_ROTATION_VECTOR, 15, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);
    }
}
