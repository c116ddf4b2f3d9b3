/*
 * Each time the component is enabled, it raises its local Y position by 25 units, so repeated
 * enables add up.
 */
using UnityEngine;

public class GameboardFTUETransformShifter : MonoBehaviour
{
    private const float POS_Y_OFFSET = 25f;

    void OnEnable()
    {
        Vector3 pos = transform.localPosition;
        float shiftedY = pos.y + POS_Y_OFFSET;
        transform.localPosition = new Vector3(pos.x, shiftedY, pos.z);
    }
}
