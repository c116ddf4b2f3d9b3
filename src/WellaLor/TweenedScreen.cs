/*
 * Builds and drains a per-screen queue of popups once the screen has finished showing. PostShow
 * raises a static event that every enabled TweenedScreen handles through CheckAndQueuePopups. That
 * handler rebuilds QueueOfPopups from the PopupManager entries for this screen type and state, and
 * then starts ShowNextPopupInQueue. That method shows the lowest-keyed entry whose requirements
 * and cooldowns pass. OnPopupShownFromScreenManager counts each shown popup and stamps the
 * cooldowns, and the count caps later popups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WellaLor
{
    public class TweenedScreen : BaseScreen
    {
        [SerializeField] private BaseScreenData baseScreenData;
        [SerializeField] public bool bottomNotchStrech;
        public const int MAX_POPUP_COUNT = 1;

        /// <summary>
        /// Keys below this value (zero or negative) are still shown after the runtime popup cap is
        /// reached.
        /// </summary>
        public const int MAX_POPUP_PRIORITY = 1;

        /// <summary>
        /// Popups open over this screen; the last element is treated as the topmost by the back
        /// button.
        /// </summary>
        public List<PopupScreen> Popups = new List<PopupScreen>();
        /// <summary>
        /// Keyed by priority, and SortedDictionary keeps keys ascending, so the smallest key is
        /// tried first; each priority holds only one popup.
        /// </summary>
        public SortedDictionary<int, Tuple<Type, PopupConfigData>> QueueOfPopups = new SortedDictionary<int, Tuple<Type, PopupConfigData>>();

        /// <summary>
        /// Reset when the queue is rebuilt and incremented per shown popup; compared against the
        /// PopupManager runtime cap.
        /// </summary>
        public int popupsShownCount = 0;

        public override BaseScreenData ScreenData => baseScreenData;

        public void OnEnable()
        {
            // Subscribed only while enabled, so disabled screens ignore queue events.
            PSEngineEvents.OnQueuePopups += CheckAndQueuePopups;
        }

        public void OnDisable()
        {
            PSEngineEvents.OnQueuePopups -= CheckAndQueuePopups;
        }

        public override void Show()
        {
            base.Show();
        }

        // Sending an Event for popups at PostShow
        public override void PostShow()
        {
            // Raised before base.PostShow, so queueing happens ahead of the base post-show logic.
            PSEngineEvents.RaiseOnQueuePopups(TweenedScreenState.PostShow);
            base.PostShow();
        }

        public override void Hide()
        {
            // Popups are closed before the screen itself hides.
            CloseAllPopups();
            base.Hide();
        }

        public void CloseAllPopups()
        {
            if (Popups != null)
            {
                int popupCount = Popups.Count;

                // Walking from the last index down keeps the remaining indexes valid if a hide
                // removes entries from Popups.
                for (int i = popupCount - 1; i >= 0; i--)
                {
                    if (Popups[i] != null)
                    {
                        Popups[i].CheckHide();
                    }
                }
            }
        }

        /// <summary>
        /// Hardwares the back button pressed. priority for popups before screens.
        /// </summary>
        public override void HardwareBackButtonPressed()
        {
            if (Popups != null && Popups.Count > 0)
            {
                // Only the topmost popup receives the back press; the screen stack is popped only
                // when no popup is open.
                Popups[Popups.Count - 1].HardwareBackButtonPressed();
            }
            else
            {
                PSScreenManager._instance.GoBackOnStack(this);
            }
        }

        public void CheckAndQueuePopups(TweenedScreenState state)
        {
            Type t = GetType();
            // Lookup key combines this screen's runtime type name with the state that raised the
            // event.
            TweenedScreenData tweenedScreenData = new TweenedScreenData(t.ToString(), state);

            bool isPopupManagerFlowActive = PSScreenManager._instance.IsPopupManagerFlowActive();
            bool isPopupManagerOnScene = PopupManager.Instance != null;

            // Nothing happens if the flow is off, there is no PopupManager, or no popups are
            // configured for this screen and state.
            if (!isPopupManagerFlowActive || !isPopupManagerOnScene || !PopupManager.Instance.PopupListData.ContainsKey(tweenedScreenData))
            {
                // Do Nothing
            }
            else
            {
                // Each matching event restarts the count and discards the previous queue before
                // refilling it.
                popupsShownCount = 0;
                DequeueAllPopups();
                List<PopupConfigData> popupDatas = PopupManager.Instance.PopupListData[tweenedScreenData];

                foreach (PopupConfigData popupConfigData in popupDatas)
                {
                    if (!popupConfigData.clientsApplicable.Contains(Application.platform))
                    {
                        continue;
                    }

                    // Resolved from a type-name string; names that do not resolve are logged and
                    // skipped.
                    Type popupType = Type.GetType(popupConfigData.PopupScreen);

                    if (popupType == null)
                    {
                        PSGameUtil.LoggerError("PopupManager", "CheckAndQueuePopups", popupConfigData.PopupScreen + " not found");
                        continue;
                    }

                    int overridePriority = popupConfigData.EvalulatePriorityOverride();
                    // -1 means no override. Example: priority 5 with override -1 gives key 5; an
                    // override of 2 gives key 2.
                    int popupConfigDataPriority = overridePriority == -1 ? popupConfigData.priority : overridePriority;

                    // On a key collision the error is logged and the later config replaces the
                    // earlier one.
                    if (QueueOfPopups.ContainsKey(popupConfigDataPriority))
                    {
                        PSGameUtil.LoggerError("TweenedScreen", "CheckAndQueuePopups", "Priority overlapping for " + popupType + " and " + QueueOfPopups[popupConfigDataPriority].Item1);
                        QueueOfPopups[popupConfigDataPriority] = new Tuple<Type, PopupConfigData>(popupType, popupConfigData);
                    }
                    else
                    {
                        QueueOfPopups.Add(popupConfigDataPriority, new Tuple<Type, PopupConfigData>(popupType, popupConfigData));
                    }
                }

                // Showing starts only if no popup is already visible.
                if (!PSScreenManager._instance.IsAnyPopupVisibleOnCurrentScreen())
                {
                    ShowNextPopupInQueue();
                }
            }
        }

        public void ShowNextPopupInQueue()
        {
            if (!PSScreenManager._instance.IsPopupManagerFlowActive())
            {
                return;
            }

            if (PSScreenManager._instance.IsAnyPopupVisibleOnCurrentScreen() || QueueOfPopups.Count == 0)
            {
                return;
            }

            int minKey = QueueOfPopups.Keys.First();

            // Example: a cap of 2, two shown, and smallest key 3 stops here; a smallest key of 0
            // would continue.
            if (popupsShownCount >= PopupManager.Instance.GetPopupManagerMaxPopupRuntimeCount() && minKey >= MAX_POPUP_PRIORITY)
            {
                // Condition not to show any more popups
                return;
            }

            foreach (KeyValuePair<int, Tuple<Type, PopupConfigData>> globalPopupConfigData in QueueOfPopups)
            {
                Tuple<Type, PopupConfigData> popupTuple = globalPopupConfigData.Value;
                PopupConfigData popupConfigData = globalPopupConfigData.Value.Item2;

                // Cooldowns are checked only when they apply to the popup type; entries that fail
                // stay queued, and the first passing entry in key order wins.
                if (popupConfigData.requirements != null
                    && (!PopupManager.Instance.IsGlobalCooldownApplicableForPopup(popupTuple.Item1) || PopupManager.Instance.IsPopupCooldownSatisfied())
                    && (!PopupManager.Instance.IsGlobalMoveCooldownApplicableForPopup(popupTuple.Item1) || PopupManager.Instance.IsPopupMoveCooldownSatisfied())
                    && popupConfigData.EvaluateRequirements())
                {
                    // The entry is removed before it is shown, and the method returns right after,
                    // so the loop never continues past the change.
                    QueueOfPopups.Remove(globalPopupConfigData.Key);

                    // A configured alternate callback runs instead of showing the popup.
                    if (!string.IsNullOrEmpty(popupConfigData.alternateCallback))
                    {
                        popupConfigData.TriggerAlternateCallback();
                    }
                    else
                    {
                        PSScreenManager.ShowPopupViaPopupManager(popupTuple.Item1, popupConfigData.EvaluateInitParameters());
                    }

                    return;
                }
            }
        }

        public void AddPopupInQueue(PopupScreen popup, object[] parameters, bool addWithHighestPriority, bool addWithLowestPriority)
        {
            // An existing entry of the same popup type is dropped first; the break stops
            // enumeration once the dictionary has changed.
            foreach (KeyValuePair<int, Tuple<Type, PopupConfigData>> item in QueueOfPopups)
            {
                if (item.Value.Item1 == popup.GetType())
                {
                    QueueOfPopups.Remove(item.Key);
                    break;
                }
            }

            // Stays 0 for an empty queue or when neither flag is set, and the indexer below then
            // overwrites any entry at key 0.
            int newPopupPriority = 0;

            if (QueueOfPopups.Count != 0)
            {
                if (addWithHighestPriority)
                {
                    // less priority so that force hide
                    newPopupPriority = Mathf.Min(0, QueueOfPopups.Keys.First() - 1);
                }
                else if (addWithLowestPriority)
                {
                    // more priority so that it occurs after current queue
                    newPopupPriority = QueueOfPopups.Keys.Last() + 1;
                }
            }

            PopupConfigData data = new PopupConfigData(popup.GetType().ToString(), true, newPopupPriority, parameters, null);
            QueueOfPopups[newPopupPriority] = new Tuple<Type, PopupConfigData>(popup.GetType(), data);
        }

        private void DequeueAllPopups()
        {
            QueueOfPopups.Clear();
        }

        public void OnPopupShownFromScreenManager(Type popupScreen)
        {
            // Counts toward the cap checked in ShowNextPopupInQueue.
            popupsShownCount++;

            // Cooldown markers are updated only for popup types that the global time or move
            // cooldowns apply to.
            if (PopupManager.Instance != null && PopupManager.Instance.IsGlobalCooldownApplicableForPopup(popupScreen))
            {
                PopupManager.Instance.SetLastPopupSeen();
            }

            if (PopupManager.Instance != null && PopupManager.Instance.IsGlobalMoveCooldownApplicableForPopup(popupScreen))
            {
                PopupManager.Instance.SetLastPopupSeenMoveCount();
            }
        }
    }
}
