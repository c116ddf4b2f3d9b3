/*
 * Exposes the child transforms whose positions, rotations and scales serve as templates for the
 * bingo stars.
 */
using UnityEngine;

public class BingoParticlePositions : MonoBehaviour
{
    #region POSITION_REFERENCES
    [Space, Header("POSITION REFERENCES")]

    [SerializeField]
    private Transform[] _particleTransforms;

    #endregion

    #region PROPERTIES

    public Transform[] ParticleTransforms
    {
        get
        {
            return _particleTransforms;
        }
    }
    #endregion
}
