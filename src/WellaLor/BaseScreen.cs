using System;
using Coffee.UIExtensions;
using UnityEngine;
using UnityEngine.UI;

namespace WellaLor
{
    /// <summary>
    /// A screen or popup shown by the screen managers. Initialize shows it: the object is
    /// activated, the intro runs, then PostShow and the notch fill. CheckHide hides it once:
    /// DoBeforeHide, then Hide, which runs the outro and deactivates and destroys the object from its callback.
    /// </summary>
    public abstract class BaseScreen : PSScreenBase
    {
        // Colour the notch area above the screen takes while this screen is on top; when both are
        // empty the notch filler is cleared.
        [SerializeField] protected Image notchFillerSample;
        [SerializeField] protected UIGradient notchFillerGradientSample;

        // Set once hiding starts, so a second CheckHide does not hide again.
        private bool _isHiding = false;

        public abstract BaseScreenData ScreenData { get; }

        protected virtual void Start()
        {
        }

        public virtual BaseScreen Initialize(params object[] parameters)
        {
            _isHiding = false;
            Show();
            return this;
        }

        public virtual void Show()
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            IntroAnimation();
            PostShow();
            AdjustForNotch();
        }

        public virtual void IntroAnimation()
        {
        }

        public virtual void PostShow()
        {
        }

        public virtual void DoBeforeHide()
        {
        }

        /// <summary>
        /// Runs the outro, and when it is done the screen is removed.
        /// </summary>
        public virtual void Hide()
        {
            OutroAnimation(() =>
            {
                if (this != null && gameObject != null)
                {
                    // Off at once (OnDisable runs now, so the screen no longer answers screen events
                    // such as the next screen's popup check); the object goes at the frame's end.
                    gameObject.SetActive(false);
                    Destroy(gameObject);
                }
            });
        }

        /// <summary>
        /// The outro calls outroCallback when it is done; without an animation that is at once.
        /// </summary>
        public virtual void OutroAnimation(Action outroCallback)
        {
            outroCallback?.Invoke();
        }

        /// <summary>
        /// Hides the screen unless it is already hiding. Returns true when this call hid it.
        /// </summary>
        public virtual bool CheckHide()
        {
            if (_isHiding)
            {
                return false;
            }
            _isHiding = true;
            DoBeforeHide();
            Hide();
            return true;
        }

        public virtual void HardwareBackButtonPressed()
        {
            CheckHide();
        }

        public virtual void AdjustForNotch()
        {
            if (notchFillerGradientSample != null)
            {
                PSScreenManager.RaiseFillNotchFillerInternalGradient(notchFillerGradientSample);
            }
            else if (notchFillerSample != null)
            {
                PSScreenManager.RaiseFillNotchFillerInternal(notchFillerSample);
            }
            else
            {
                PSScreenManager.RaiseClearNotchFillerInternal();
            }
        }
    }
}
