/*
 * Drives a chest box's visuals. An Animator trigger plays the opening, and the Animator is enabled
 * only at that point. A DOTween squash-and-restore bounce runs on the inner chest.
 */
using DG.Tweening;
using UnityEngine;

public class DbhChestBox : MonoBehaviour
{
    private const string TRIGGER = "open";

    [Space(), Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private Animator _animator;

    [SerializeField] private DbhInternalChestBox _dbhInternalChestBox;

    public void ShowChestBoxOpenAnimation()
    {
        _animator.enabled = true;
        _animator.SetTrigger(TRIGGER);
    }

    public void PlayBounceAnimation()
    {
        Sequence bounceSequence = DOTween.Sequence();

        // The scale is captured before tweening so the second tween restores it. For example, y 1
        // squashes to 0.7 over 0.2s and then returns over 0.1s, for 0.3s in all.
        Vector3 scale = _dbhInternalChestBox.transform.localScale;
        bounceSequence.Insert(0f, _dbhInternalChestBox.transform.DOScaleY(scale.y * 0.7f, 0.2f));
        bounceSequence.Insert(0.2f, _dbhInternalChestBox.transform.DOScale(scale, 0.1f));
    }
}
