/*
 * Drives the add-friend toggle between a plus state and a tick state. Setup snaps the visuals
 * straight to either state, and PlayAddFriendButtonAnimation builds a DOTween sequence that moves
 * from plus to tick. The animation moves the tick's pivot and rotates the plus icon, so
 * Setup(false) must run before the button is shown as addable again; it restores both the pivot
 * and the rotation.
 */
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class AddFriendButton : MonoBehaviour {

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private RectTransform _addFriendButtonRt;
    [SerializeField] private CanvasGroup _plusContainerCanvasGroup;
    [SerializeField] private CanvasGroup _tickContainerCanvasGroup;
    [SerializeField] private RectTransform _plusIconRt;
    [SerializeField] private CanvasGroup _plusIconCanvasGroup;
    [SerializeField] private WELRERENImage _tickImage;
    [SerializeField] private RectTransform _tickRt;
    [SerializeField] private RectTransform _popEffectRt;
    [SerializeField] private CanvasGroup _popEffectCanvasGroup;
    [SerializeField] private Button _addFriendButton;

    /// <summary>
    /// With addedFriend true the tick is shown fully filled and the button is disabled. Otherwise
    /// the pivot, fill, plus alpha and interactivity that the animation changed are all put back.
    /// </summary>
    public void Setup(bool addedFriend = false) {
        if(addedFriend) {
            _plusContainerCanvasGroup.alpha = 0;
            _tickContainerCanvasGroup.alpha = 1;
            _tickImage.fillAmount = 1;
            _addFriendButton.interactable = false;
        }
        else {
            _plusContainerCanvasGroup.alpha = 1;
            _tickContainerCanvasGroup.alpha = 0;
            _tickImage.fillAmount = 0;
            _tickRt.pivot = new Vector2(0.5f, 0.5f);
            _addFriendButton.interactable = true;
            _plusIconCanvasGroup.alpha = 1;
        }

        // The animation turns the plus icon 180 degrees, so both branches reset the rotation.
        _plusIconRt.rotation = Quaternion.Euler(Vector3.zero);

    }

    public Sequence PlayAddFriendButtonAnimation() {
        // Disabled at once so a second tap cannot start another sequence while this one plays.
        _addFriendButton.interactable = false;
        Sequence sq = DOTween.Sequence();

        // The rest scale is read when the call is made, so the button should be at rest scale
        // then. On the timeline the button shrinks to 92% from 0 to 0.08 s, grows to 125% from
        // 0.08 to 0.21 s, and returns to rest from 0.41 to 0.57 s. At 0.57 s it is the sequence's
        // last tween to finish.
        Vector3 localScale = _addFriendButtonRt.localScale;
        sq.Insert(0, _addFriendButtonRt.DOScale(localScale * 0.92f, 0.08f));
        sq.Insert(0.08f, _addFriendButtonRt.DOScale(localScale * 1.25f, 0.13f));
        sq.Insert(0.41f, _addFriendButtonRt.DOScale(localScale, 0.16f));

        // The plus and tick containers cross-fade over the same window, 0.13 to 0.21 s, while the
        // button is near its largest.
        sq.Insert(0.13f, _plusContainerCanvasGroup.DOFade(0, 0.08f));
        sq.Insert(0.13f, _tickContainerCanvasGroup.DOFade(1, 0.08f));

        sq.Insert(0.08f, _plusIconRt.DORotate(new Vector3(0, 0, 180), 0.13f));
        sq.Insert(0.13f, _plusIconCanvasGroup.DOFade(0, 0.08f));

        Vector3 localScaleTick = _tickRt.localScale;

        // From 0.235 to 0.36 s the tick fills in as its pivot and position shift. It also pulses
        // to 125% and is back at its own scale by 0.485 s.
        sq.Insert(0.235f, _tickRt.DOPivot(new Vector2(0.14f, 0.5f), 0.125f));
        sq.Insert(0.235f, _tickRt.DOLocalMove(new Vector3(-1.64f, -27), 0.125f));
        sq.Insert(0.235f, _tickImage.DOFillAmount(1, 0.125f));

        sq.Insert(0.235f, _tickRt.DOScale(localScaleTick * 1.25f, 0.125f));
        sq.Insert(0.36f, _tickRt.DOScale(localScaleTick, 0.125f));

        Vector3 localScalePopEffect = _popEffectRt.localScale;
        // The pop effect grows to 160% from 0.13 to 0.34 s, fading in until 0.235 s and out by
        // 0.34 s. The zero-length scale tween at 0.34 s then snaps it back while it is invisible,
        // ready for the next run.
        sq.Insert(0.13f, _popEffectRt.DOScale(localScalePopEffect * 1.6f, 0.21f));
        sq.Insert(0.13f, _popEffectCanvasGroup.DOFade(1, 0.105f));
        sq.Insert(0.235f, _popEffectCanvasGroup.DOFade(0, 0.105f));
        sq.Insert(0.34f, _popEffectRt.DOScale(localScalePopEffect, 0));

        return sq;
    }
}
