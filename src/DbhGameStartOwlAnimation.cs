/*
 * Switches the owl Animator between idle and moving by setting its TriggerIdle and TriggerMoving
 * triggers.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DBHGameStartOwlAnimation : MonoBehaviour
{
    [SerializeField]
    private Animator owlobjectAnimator;

    public void TriggerIdleState()
    {
        owlobjectAnimator.SetTrigger("TriggerIdle");
    }

    public void TriggerMovementState()
    {
        owlobjectAnimator.SetTrigger("TriggerMoving");
    }
}
