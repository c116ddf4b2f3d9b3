/*
 * Implements a popup screen that is tracked in its parent TweenedScreen's Popups list and removes
 * itself from that list when hidden. Hide stops coroutines and plays an outro animation, and only
 * then destroys the GameObject. For popups flagged as auto popups, Hide then asks the parent to
 * show the next queued popup on the main thread. Show and Hide report the popup's visibility to
 * PSScreenManager as true and false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using common_infra.Unity;

namespace WellaLor
{
    public class PopupScreen : BaseScreen
    {
        private bool isAutoPopup = false;
        [SerializeField] private PopupScreenData baseScreenData;
        public override BaseScreenData ScreenData
        {
            get
            {
                return baseScreenData;
            }
        }
        public bool IsAutoPopup
        {
            get { return isAutoPopup; }
            set { isAutoPopup = value; }
        }
        [SerializeField]
        public bool bottomNotchUnstreched;
        public TweenedScreen ParentScreen;

        public override void Hide()
        {
            // Stops pending coroutines so none keep running on a popup that is about to be
            // destroyed.
            StopAllCoroutines();
            if (gameObject != null)
            {
                // The notch adjustment and the removal are skipped when the parent's list is null
                // or empty.
                if (ParentScreen != null && ParentScreen.Popups != null && ParentScreen.Popups.Count > 0)
                {
                    ParentScreen.AdjustForNotch();
                    ParentScreen.Popups.Remove(this);
                }

                // Destruction waits for the outro callback, so the popup stays visible until the
                // animation ends.
                OutroAnimation(() =>
                {
                    Destroy(gameObject);
                    if (ParentScreen != null && IsAutoPopup)
                    {
                        ThreadHelper.InvokeOnMainThread(() => { ParentScreen.ShowNextPopupInQueue(); });
                    }
                });
            }
            // Raised even when gameObject is null, so listeners always get the false notification.
            PSScreenManager.RaiseOnPopupShown(false);
        }

        public override void HardwareBackButtonPressed()
        {
            CheckHide();
        }

        public override bool CheckHide()
        {
            bool activeScreenNeedsUpdate = base.CheckHide();
            // When the base call reports false, the popup takes itself out of the parent's list,
            // if it is still there.
            if(!activeScreenNeedsUpdate)
            {
                if(ParentScreen != null && ParentScreen.Popups != null && ParentScreen.Popups.Contains(this))
                {
                    ParentScreen.Popups.Remove(this);
                }
            }
            return activeScreenNeedsUpdate;
        }

        public override void Show()
        {
            base.Show();
            PSScreenManager.RaiseOnPopupShown(true);
        }
    }
}
