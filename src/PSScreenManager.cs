using System;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using Coffee.UIExtensions;
using System.Collections.Generic;
using UnityEngine;

public class PSScreenManager : MonoBehaviour
{
    private WellaLor.ScreenManagerDictionaryScriptableObject _dictionaryScriptableObjectInternal;
    protected System.Type HomeScreenType = null;

    #region Definintions
    public const string SCREEN_MANAGER_DICTIONARY_FILENAME = "screenManagerDictionary";

    protected Dictionary<string, string> screenTypesDictionary = new Dictionary<string, string>();
    protected Dictionary<string, string> screenToAssetBundlesMapping = new Dictionary<string, string>();
    private Dictionary<System.Type, GameObject> prefabsInMemory = new Dictionary<System.Type, GameObject>();

    private WellaLor.BaseScreen _focus = null;
    private const float REPEAT_COMPUTATION_DURATION_MS = 200f;
    /// <summary>
    /// Static, so history survives a manager being destroyed and recreated.
    /// </summary>
    private static List<ScreenManagerHistoryEntry> _screenHistory;
    #endregion

    #region Reference Variables
    [SerializeField]
    protected string ASSET_BUNDLE_NAME;
    [SerializeField]
    protected Transform popupCanvas;
    [SerializeField]
    protected Transform tweenedCanvas;
    [SerializeField]
    protected Transform unstrechedtweenedCanvas;
    [SerializeField]
    protected Transform unstrechedPopupCanvas;
    protected List<System.Action> actionsToPerformOnCurrentScreenExit = null;
    #endregion

    public static PSScreenManager _instance = null;
    protected static List<System.Action> pendingActions = null;
    public static int ScreenManagerCurrentScreen = 0;
    public static int ScreenChangedCount = 0;

    public WellaLor.BaseScreen Focus { get => _focus; set => _focus = value; }
    public delegate void ScreenManagerScreenOpened(WellaLor.BaseScreen baseScreen, params object[] args);
    public static ScreenManagerScreenOpened OnScreenManagerScreenOpened;
    public static Action<bool> OnPopupShown;
    protected delegate void FillNotchFillerInternal(Image sample);
    protected delegate void FillNotchFillerInternalGradient(UIGradient sample);

    protected static FillNotchFillerInternal fillNotchFillerInternal;
    protected static FillNotchFillerInternalGradient fillNotchFillerInternalGradient;
    protected static Action clearNotchFillerInternal;

    public static void RaiseScreenManagerScreenOpened(WellaLor.BaseScreen baseScreen, params object[] args)
    {
        ScreenChangedCount++;
        // Listeners receive the running change count as their only extra argument. The args passed
        // to this method are not forwarded.
        OnScreenManagerScreenOpened?.Invoke(baseScreen, ScreenChangedCount);
    }

    public static void RaiseOnPopupShown(bool ToShow)
    {
        OnPopupShown?.Invoke(ToShow);
    }

    public static List<ScreenManagerHistoryEntry> ScreenHistory
    {
        get
        {
            if (_screenHistory == null)
            {
                _screenHistory = new List<ScreenManagerHistoryEntry>();
            }
            return _screenHistory;
        }
        set => _screenHistory = value;
    }

    public virtual void Awake()
    {
        // The last instance to wake becomes the static entry point for every static method here.
        _instance = this;
        SetupInternalDictionary();
        // This replaces whatever value was serialized in the inspector.
        ASSET_BUNDLE_NAME = "screenbundle";
    }

    public virtual void OnDestroy()
    {
        StopAllCoroutines();
        // After destruction the static entry points log and return null. ScreenHistory and
        // pendingActions are static and outlive this object.
        _instance = null;
    }

    /// <summary>
    /// Creates dictionary which maps popup type with its prefab
    /// </summary>
    public static void SetupInternalDictionary()
    {
        if (_instance == null)
        {
            PSGameUtil.LoggerError("PSScreenManager", "SetupInternalDictionary", "Couldn't setup internal dictionary for screen manager, instace is null");
            return;
        }
        // Reading the property triggers the lazy load that fills both lookup dictionaries. The
        // local value itself is not used.
        WellaLor.ScreenManagerDictionaryScriptableObject loc = _instance.DictionaryScriptableObjectInternal;
    }

    public WellaLor.ScreenManagerDictionaryScriptableObject DictionaryScriptableObjectInternal
    {
        get
        {
            if (_dictionaryScriptableObjectInternal == null)
            {
                // If the load returns null, the field stays null and the next access tries again.
                _dictionaryScriptableObjectInternal = (WellaLor.ScreenManagerDictionaryScriptableObject)WordOnAssetLoader.LoadAsset(_dictionaryScriptableObjectInternal, PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT, SCREEN_MANAGER_DICTIONARY_FILENAME, "content", false);

                if (_dictionaryScriptableObjectInternal != null)
                {
                    // keys, values and labels are parallel lists read by the same index, so values
                    // and labels must be at least as long as keys.
                    for (int i = 0; i < _dictionaryScriptableObjectInternal.keys.Count; i++)
                    {
                        // Both dictionaries are added together under this one check, so they
                        // always share the same keys. The lookups elsewhere index
                        // screenToAssetBundlesMapping after checking only screenTypesDictionary. A
                        // duplicate key keeps the first entry and logs the later one.
                        if (!screenTypesDictionary.ContainsKey(_dictionaryScriptableObjectInternal.keys[i]))
                        {
                            screenTypesDictionary.Add(_dictionaryScriptableObjectInternal.keys[i], _dictionaryScriptableObjectInternal.values[i]);
                            screenToAssetBundlesMapping.Add(_dictionaryScriptableObjectInternal.keys[i], _dictionaryScriptableObjectInternal.labels[i]);
                        }
                        else
                        {
                            PSGameUtil.LoggerError("PSScreenManager", "DictionaryScriptableObjectInternal", "Issue with ScreenManager ScriptableObject Dictionary:\n" + "Two or more files using the type " + _dictionaryScriptableObjectInternal.keys[i] + "\n\n" + _dictionaryScriptableObjectInternal.values[i] + "\n" + screenTypesDictionary[_dictionaryScriptableObjectInternal.keys[i]]);
                        }
                    }
                }
            }
            return _dictionaryScriptableObjectInternal;
        }
    }

    public virtual void Start()
    {
        // Unity looks the method up by its string name, so renaming InvokeRepeatingOnStart
        // silently stops pending actions from running. The first call has no initial delay.
        InvokeRepeating("InvokeRepeatingOnStart", 0f, REPEAT_COMPUTATION_DURATION_MS / 1000f);
    }

    public void InvokeRepeatingOnStart()
    {
        if (pendingActions != null && pendingActions.Count > 0)
        {
            // Walking backwards lets RemoveAt(i) leave lower indices valid, so actions run in
            // reverse order of registration. An action that calls DoOnStart appends past i, so it
            // stays in the list and runs on a later tick.
            for (int i = pendingActions.Count - 1; i >= 0; i--)
            {
                var action = pendingActions[i];
                action?.Invoke();
                pendingActions.RemoveAt(i);
            }
            if (pendingActions.Count < 1)
            {
                // Dropping the list makes DoOnStart create a fresh one. It is kept when an action
                // queued another during this pass.
                pendingActions = null;
            }
        }
    }

    public static void RaiseFillNotchFillerInternal(Image sample)
    {
        fillNotchFillerInternal?.Invoke(sample);
    }

    public static void RaiseFillNotchFillerInternalGradient(UIGradient sample)
    {
        fillNotchFillerInternalGradient?.Invoke(sample);
    }

    public static void RaiseClearNotchFillerInternal()
    {
        clearNotchFillerInternal?.Invoke();
    }

    /// <summary>
    /// Add screen in the history stack as user navigate from one screen to another
    /// This method helps is navigating user back to the screen he was before while using hardware back button.
    /// </summary>
    /// <param name="type"></param>
    protected void AddToScreenHistoryStack(System.Type type, params object[] parameters)
    {
        if (type == HomeScreenType)
        {
            // Opening the home screen resets history to a single home entry without parameters, so
            // back from home has nothing to unwind.
            ScreenHistory.Clear();
            ScreenHistory.Add(new ScreenManagerHistoryEntry(HomeScreenType));
        }
        else
        {
            ScreenManagerHistoryEntry entry = new ScreenManagerHistoryEntry(type, parameters);
            //if any screen already exists in history needs to be removed.
            for (int i = 0; i < ScreenHistory.Count; i++)
            {
                // Only the first matching entry is removed. The new entry is then appended, which
                // moves a revisited screen to the top instead of duplicating it.
                if (ScreenManagerHistoryEntry.ObjectComparer(entry, ScreenHistory[i]))
                {
                    ScreenHistory.RemoveAt(i);
                    break;
                }
            }
            //now add element at end of history
            ScreenHistory.Add(entry);
        }
    }


    /// <summary>
    /// Instantiate and show base screen prefab loaded from asset bundle
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public static T ShowScreen<T>(params object[] parameters) where T : WellaLor.BaseScreen
    {
        if (_instance == null)
        {
            PSGameUtil.LoggerError("PSGameManager", "ShowScreen", "ScreenManager might not be initialized. Instance is null");
            return null;
        }

        CloseActionOnFocus();

        return _instance.ShowInternalScreen<T>(parameters);
    }

    public static void CloseActionOnFocus()
    {
        // _instance must be set before calling this. ShowScreen checks it first. When nothing has
        // focus yet, this logs and returns, and the new screen is still shown.
        if (_instance.Focus == null)
        {
            PSGameUtil.LoggerError("PSGameManager", "ShowScreen", "Focus is null. Closed action called on focus!");
            return;
        }
        _instance.Focus.CheckHide();
        _instance.Focus = null;
    }

    T ShowInternalScreen<T>(params object[] parameters) where T : WellaLor.BaseScreen
    {
        return ShowInternalScreen(typeof(T), parameters) as T;
    }

    public virtual WellaLor.BaseScreen ShowInternalScreen(System.Type baseScreenType, params object[] parameters)
    {
        GameObject prefab = null;
        WellaLor.BaseScreen returnValue = null;
        bool isPrefabFromMemory = false;

        //Find if screen is already instantiated and in memory
        if (prefabsInMemory.ContainsKey(baseScreenType))
        {
            // Entries here are live objects registered by LoadPrefabToMeomry. They are reused as
            // they are and keep their current parent instead of being instantiated under
            // unstrechedtweenedCanvas.
            prefab = prefabsInMemory[baseScreenType];
            isPrefabFromMemory = true;
        }
        else
        {
            // This is null for generic type parameters, in which case no lookup is possible.
            if (baseScreenType.AssemblyQualifiedName != null)
            {
                if (screenTypesDictionary != null && screenTypesDictionary.Count > 0 && screenTypesDictionary.ContainsKey(baseScreenType.AssemblyQualifiedName))
                {
                    prefab = (GameObject)WordOnAssetLoader.LoadAsset(prefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, screenTypesDictionary[baseScreenType.AssemblyQualifiedName], screenToAssetBundlesMapping[baseScreenType.AssemblyQualifiedName], false);

                    if (prefab == null)
                    {
                        PSGameUtil.LoggerError("PSScreenManager", "ShowInternalScreen", "Screen is not in bundle: " + screenToAssetBundlesMapping[baseScreenType.AssemblyQualifiedName]);
                    }
                }
                else
                {
                    PSGameUtil.LoggerError("PSScreenManager", "ShowInternalScreen", "Rebuild asset bundles");
                }
            }
            else
            {
                PSGameUtil.LoggerError("PSScreenManager", "ShowInternalScreen", "Could not find " + baseScreenType + " in ScreenManager dictionary.");
            }
        }

        if(prefab != null)
        {
            GameObject screenGO = isPrefabFromMemory ? screenGO = prefab : Instantiate(prefab, unstrechedtweenedCanvas);

            if (!screenGO.activeSelf)
            {
                screenGO.SetActive(true);
            }

            // Instantiate and initialize screen data
            returnValue = screenGO.GetComponent<WellaLor.BaseScreen>();
            if (returnValue != null)
            {
                // For tween bg variation purposes
                WellaLor.TweenedScreen tweenedScreen = returnValue as WellaLor.TweenedScreen;
                if (tweenedScreen != null && tweenedScreen.bottomNotchStrech && tweenedCanvas != null)
                {
                    screenGO.transform.SetParent(tweenedCanvas);
                    screenGO.transform.localScale = Vector3.one;
                    screenGO.transform.localPosition = Vector3.zero;
                    RectTransform rectTransform = screenGO.transform.GetComponent<RectTransform>();
                    // Zero offsets place the rect edges on its anchors, so with stretch anchors
                    // the screen fills tweenedCanvas.
                    rectTransform.offsetMax = Vector2.zero;
                    rectTransform.offsetMin = Vector2.zero;
                }

                ScreenManagerCurrentScreen = returnValue.ScreenData.screenId;

                CrashlyticsManager.SetCustomKey("CURRENT_SCREEN", baseScreenType.AssemblyQualifiedName);
                PSGameUtil.LoggerUtil("PSScreenManager", "Screen Shown : " + baseScreenType.AssemblyQualifiedName);

                // Focus is set before Initialize so that popups opened during Initialize attach to
                // this screen. ShowPopup refuses to run while Focus is null.
                Focus = returnValue; //setting current screen as focused screen.
                returnValue.Initialize(parameters);
                if (returnValue != null)
                {
                    //check if this screen is for history purposes.
                    if (returnValue.ScreenData.excludeFromHistoryStack == false)
                    {
                        // The runtime type is recorded, which may be a subclass of baseScreenType.
                        // History is updated after Initialize, and the opened event is raised
                        // after that.
                        AddToScreenHistoryStack(returnValue.GetType(), parameters);
                    }
                }

                // Trigger Event
                RaiseScreenManagerScreenOpened(returnValue);
            }
            else
            {
                PSGameUtil.LoggerError("PSScreenManager", "ShowInternalScreen", "Exception! Component extending BaseScreen (" + baseScreenType.AssemblyQualifiedName + ") could not be found on prefab.");
            }
        }
        return returnValue;
    }

    ///<summary>
    ///Close all popups from popupList/screen/stack and
    ///open Popup of type T with T Data.
    ///On Action called on Action chain.
    ///</summary>
    public static T ShowPopup<T>(params object[] parameters) where T : WellaLor.PopupScreen
    {
        if (_instance == null)
        {
            PSGameUtil.LoggerError("PSScreenManager", "ShowPopup", "ScreenManager might not be initialized. Instance is null");
            return null;
        }

        if (_instance.Focus == null)
        {
            PSGameUtil.LoggerError("PSScreenManager", "ShowPopup", "Cannot show popup. Screen in focus is null");
            return null;
        }
        return _instance.ShowInternalPopup<T>(typeof(T), true, parameters);
    }

    /// <summary>
    /// Gets the top moset currently open screen.  NOTE: this function move not give base screen
    /// </summary>
    /// <returns></returns>
    public static WellaLor.TweenedScreen GetTopMostTweenedScreen()
    {
        if (_instance != null)
        {
            if (_instance.Focus != null)
            {
                WellaLor.TweenedScreen tempScreen = _instance.Focus as WellaLor.TweenedScreen;
                // This returns null whenever Focus is not a TweenedScreen, even if a screen is
                // shown.
                if (tempScreen != null)
                {
                    return tempScreen;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Check if specific screen is the top most
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsTopBaseScreenOfType(System.Type type)
    {
        // When no screen is open this compares against null, so a null type yields true.
        return type == GetTopMostBaseScreen()?.GetType();
    }

    /// <summary>
    /// Gets the top most base screen which is not a popup
    /// Popups are added to boundaries of Screens and not as a stack, example: Main is in focus, popup should render top there.
    /// </summary>
    /// <returns></returns>
    public static WellaLor.BaseScreen GetTopMostBaseScreen()
    {
        if (_instance != null)
        {
            if (_instance.Focus != null)
            {
                WellaLor.TweenedScreen tempScreen = _instance.Focus as WellaLor.TweenedScreen;
                if (tempScreen != null)
                {
                    //if theres poupup return last in list top most screen or
                    //if tempscreen doenst have any popups return it

                    if(tempScreen.Popups.Count > 0)
                    {
                        // Popups render on top of their screen, so the newest popup counts as the
                        // top-most screen.
                        return tempScreen.Popups.Last();
                    }
                }
                return _instance.Focus;

            }
        }
        return null;
    }

    /// <summary>
    /// Return topmost tweened screen is of param screen type or not >= v1.71.0
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsTopTweenedScreenOfType(System.Type type)
    {
        return type == GetTopMostTweenedScreen()?.GetType();
    }

    /// <summary>
    /// Close all popups that are on the top of the currently showing screen
    /// </summary>
    public static void ClosePopupsAndBackOnFocus()
    {
        if (_instance != null && _instance.Focus != null)
        {
            _instance.GoBackOnStack(_instance.Focus);
        }
    }

    /// <summary>
    /// Loads prefabs to memory. Used when preloading
    /// </summary>
    /// <param name="screen">The screen who's prefab needs to be loaded into memory</param>
    public static void LoadPrefabToMeomry(WellaLor.BaseScreen screen)
    {
        Type screenType = screen.GetType();

        if (_instance != null)
        {
            // The first object registered for a type wins, and later calls for the same type are
            // ignored. screen must be non-null, because its type is read before the instance
            // check.
            if (!_instance.prefabsInMemory.ContainsKey(screenType))
            {
                _instance.prefabsInMemory.Add(screenType, screen.gameObject);
            }
        }
        else
        {
            PSGameUtil.LoggerError("PSScreenManager", "LoadPrefabToMeomry", "Couldn't load prefab to memory, screen manager is null");
        }
    }

    /// <summary>
    /// This method is more complex due to back button functionality;
    /// </summary>
    /// <param name="caller"></param>
    public void GoBackOnStack(WellaLor.BaseScreen caller)
    {
        if (_instance != null)
        {
            //checking for home screen, home screen don't have the right parameters back shown.
            if (ScreenHistory.Count > 1)
            {
                // With two or more entries the top one is the current screen and the one beneath
                // it is the destination. For example, [Home, A, B] becomes [Home, A] and A is
                // shown with its stored parameters.
                caller.CheckHide();

                //remove top most, remove previous screen again when calling, since we need to navigate back
                ScreenHistory.RemoveAt(ScreenHistory.Count - 1);
                ScreenManagerHistoryEntry prev = ScreenHistory[ScreenHistory.Count - 1];

                // ShowInternalScreen records prev again through AddToScreenHistoryStack, which
                // removes a matching entry before appending. Focus is replaced there without going
                // through CloseActionOnFocus, because caller was already hidden above.
                _instance.ShowInternalScreen(prev.ScreenType, prev.Parameters);
                return;
            }
            else
            {
                // With at most one entry there is nowhere to go back to. The error below is logged
                // in both branches.
                if (IsTopTweenedScreenOfType(HomeScreenType))
                {
                    ShowQuitGamePopup();
                }
                else
                {
                    ShowHomeScreen();
                }
                PSGameUtil.LoggerError("PSScreenManager", "GoBackOnStack", "Trying to go back from Home screen, aborting.");
            }
        }
    }

    /// <summary>
    /// To Show Quit Game Popup
    /// </summary>
    protected virtual void ShowQuitGamePopup()
    {

    }

    public virtual void ShowHomeScreen()
    {
    }

    protected virtual T ShowInternalPopup<T>(System.Type popupScreenType, bool allowOverlapWithOtherPopups, params object[] parameters) where T : WellaLor.PopupScreen
    {
        GameObject prefab = null;
        T returnValue = default(T);
        if (popupScreenType.AssemblyQualifiedName != null)
        {
            if (screenTypesDictionary != null && screenTypesDictionary.Count > 0
             && screenTypesDictionary.ContainsKey(popupScreenType.AssemblyQualifiedName))
            {
                prefab = (GameObject)WordOnAssetLoader.LoadAsset(prefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, screenTypesDictionary[popupScreenType.AssemblyQualifiedName], screenToAssetBundlesMapping[popupScreenType.AssemblyQualifiedName], false);

                if (prefab == null)
                    PSGameUtil.LoggerError("PSScreenManager", "ShowInternalPopup", "Prefab not in .." + screenToAssetBundlesMapping[popupScreenType.AssemblyQualifiedName]);
            }
            else
            {
                PSGameUtil.LoggerError("PSScreenManager", "ShowInternalPopup", "Rebuild asset bundles");
            }
        }
        else
        {
            PSGameUtil.LoggerError("PSScreenManager", "ShowInternalPopup", "Could not find " + popupScreenType + " in ScreenManager dictionary.");
        }

        if (prefab != null && Focus != null)
        {
            WellaLor.TweenedScreen localScreen = GetTopMostTweenedScreen();

            if (_instance.IsPopupManagerFlowActive())
            {
                T localPopup = prefab.GetComponent<WellaLor.PopupScreen>() as T;
                if (localPopup != null)
                {
                    // This writes to the prefab's own component before any instance exists,
                    // marking popups that arrive through the non-overlapping paths.
                    localPopup.IsAutoPopup = !allowOverlapWithOtherPopups;
                }

                // A non-overlapping popup is queued on the screen whenever any popup is already
                // listed there. ShowPopup passes true and skips this check.
                if (_instance.IsAnyPopupVisibleOnCurrentScreen() && !allowOverlapWithOtherPopups)
                {
                    localScreen.AddPopupInQueue(localPopup, parameters, true, false);
                    // When the popup is queued, the returned object is the component on the loaded
                    // prefab asset, not a shown instance. The same applies to the two cooldown
                    // branches below.
                    return localPopup;
                }

                bool opo = allowOverlapWithOtherPopups;

                if (localPopup != null && localPopup.ScreenData is WellaLor.PopupScreenData popupScreenData)
                {
                    // in case of calling popup from the n-1 screen, we need to check of global cooldown on the popup.
                    if (PopupManager.Instance.IsGlobalCooldownApplicableForPopup(localPopup.GetType()) && !PopupManager.Instance.IsPopupCooldownSatisfied() && !opo)
                    {
                        localScreen.AddPopupInQueue(localPopup, parameters, true, false);
                        return localPopup;
                    }

                    // in case of calling popup from the n-1 screen, we need to check of global move cooldown on the popup.
                    if (PopupManager.Instance.IsGlobalMoveCooldownApplicableForPopup(localPopup.GetType()) && !PopupManager.Instance.IsPopupMoveCooldownSatisfied() && !opo)
                    {
                        localScreen.AddPopupInQueue(localPopup, parameters, true, false);
                        return localPopup;
                    }
                }
            }

            Transform parent = GetParenForPopup(popupScreenType);

            GameObject screenGo = Instantiate(prefab, parent);
            if (!screenGo.activeSelf)
            {
                screenGo.SetActive(true);
            }

            // Instantiate and initialize screen data
            returnValue = screenGo.GetComponent<WellaLor.BaseScreen>() as T;
            if (returnValue != null)
            {
                if ((returnValue.ScreenData as WellaLor.PopupScreenData) != null)
                {
                    if (((WellaLor.PopupScreenData)returnValue.ScreenData).openInsideParentTransform) // This has to go here as we need to parent it inside before open
                    {
                        GameObject Go = returnValue.gameObject;
                        // The target is the top-most base screen, which is the last open popup if
                        // there is one, otherwise Focus.
                        Go.transform.SetParent(GetTopMostBaseScreen().transform);
                        Go.transform.localScale = Constants.VECTOR3_ONE;
                        Go.GetComponent<RectTransform>().anchoredPosition = Constants.VECTOR3_ZERO;
                    }
                    else
                    {
                        // For bottom notch unstreched variation purpose
                        WellaLor.PopupScreen popupScreen = returnValue;
                        if (popupScreen != null && popupScreen.bottomNotchUnstreched && unstrechedPopupCanvas != null)
                        {
                            GameObject poopupGo = returnValue.gameObject;
                            poopupGo.transform.SetParent(unstrechedPopupCanvas);
                            poopupGo.transform.localScale = Vector3.one;
                            poopupGo.transform.localPosition = Vector3.zero;
                            RectTransform rectTransform = poopupGo.transform.GetComponent<RectTransform>();
                            rectTransform.offsetMax = Vector2.zero;
                            rectTransform.offsetMin = Vector2.zero;
                        }
                    }

                    // Only popups from the non-overlapping paths are reported to the screen.
                    if (_instance.IsPopupManagerFlowActive() && !allowOverlapWithOtherPopups)
                    {
                        localScreen?.OnPopupShownFromScreenManager(returnValue.GetType());
                    }
                }

                //setting current screen as focused screen.
                (Focus as WellaLor.TweenedScreen)?.Popups.Add(returnValue);
                returnValue.ParentScreen = Focus as WellaLor.TweenedScreen;
                returnValue.Initialize(parameters);
            }
            else
            {
                PSGameUtil.LoggerError("PSScreenManager", "ShowInternalPopup", "Exception! Component extending BaseScreen (" + popupScreenType.AssemblyQualifiedName + ") could not be found on prefab.");
            }
        }
        else
        {
            PSGameUtil.LoggerError("PSScreenManager", "ShowInternalPopup", "Cannot open popup, Screen in focus is null!");
        }
        return returnValue;
    }

    ///<summary>
    ///Lets Popup Manager Decides wether to show popup or not,
    ///On Action passed as paramater returned to user.
    ///</summary>
    public static WellaLor.PopupScreen ShowPopupViaPopupManager(Type popupType,params object[] parameters)
    {
        if (_instance == null)
        {
            PSGameUtil.LoggerError("PSScreenManager", "ShowPopupViaPopupManager", "ScreenManager might not be initialized. Instance is null");
            return null;
        }

        if (_instance.Focus == null)
        {
            PSGameUtil.LoggerError("PSScreenManager", "ShowPopupViaPopupManager", "Cannot show popup. Screen in focus is null");
            return null;
        }

        return _instance.ShowInternalPopup<WellaLor.PopupScreen>(popupType, false, parameters);
    }

    ///<summary>
    ///Put Popup On Hold But Not Show it now, it will be shown when user clicks on Last Screen(n-1),
    ///Independent of n this popup should be shown when user hits back on next screen From last screen(n-1)
    ///</summary>
    public static T ShowPopupViaQueue<T>(params object[] parameters) where T : WellaLor.PopupScreen
    {
        if (_instance == null)
        {
            PSGameUtil.LoggerError("PSScreenManager", "ShowPopupViaQueue", "ScreenManager might not be initialized. Instance is null");
            return null;
        }

        if (_instance.Focus == null)
        {
            PSGameUtil.LoggerError("PSScreenManager", "ShowPopupViaQueue", "Cannot show popup. Screen in focus is null");
            return null;
        }
        return _instance.ShowInternalPopup<T>(typeof(T), false, parameters);
    }

    protected virtual Transform GetParenForPopup(System.Type popupScreenType)
    {
        // Subclasses can route specific popup types to other canvases.
        return popupCanvas;
    }

    public static void DoOnStart(Action method)
    {
        if (pendingActions == null)
        {
            pendingActions = new List<Action>();
        }
        // Null actions are accepted. They are skipped when the pending list runs.
        pendingActions.Add(method);
    }

    /// <summary>
    /// Simulates a back button press based on active screen
    /// </summary>
    public static void BackActionOnFocus()
    {
        if (_instance != null && _instance.Focus != null)
        {
            _instance.Focus.HardwareBackButtonPressed();
        }
    }

    /// <summary>
    /// Screen recently closed
    /// </summary>
    /// <param name="typeof(type"></param>
    /// <returns></returns>
    public static bool IsScreenAlive(System.Type type)
    {
        bool isAlive = false;

        //Current Screen
        WellaLor.TweenedScreen currentScreen = GetTopMostTweenedScreen();

        //do any of the screens need our attention
        if (currentScreen != null)
        {
            // Only the focused tweened screen and its listed popups are checked. Screens held only
            // in history count as not alive.
            if (currentScreen.GetType() == type)
            {
                isAlive = true;
                return isAlive;
            }

            if (currentScreen.Popups != null && currentScreen.Popups.Count > 0)
            {
                foreach (WellaLor.PopupScreen popup in currentScreen.Popups)
                {
                    if (popup != null && popup.GetType() == type)
                    {
                        isAlive = true;
                        break;
                    }
                }
            }
        }
        return isAlive;
    }

    /// <summary>
    /// Perform the action after screen manger finishes the current flow
    /// </summary>
    /// <param name="type"></param>
    public void RegisterActionToBePerformedAfterCurrentScreen(Action action)
    {
        if (actionsToPerformOnCurrentScreenExit == null)
        {
            actionsToPerformOnCurrentScreenExit = new List<Action>();
        }
        actionsToPerformOnCurrentScreenExit.Add(action);
    }

    /// <summary>
    /// Perform the action after screen manger finishes the current flow
    /// </summary>
    /// <param name="type"></param>
    public void ExecuteAllActionsPendingFromPreviousScreen()
    {
        if (actionsToPerformOnCurrentScreenExit != null)
        {
            //free the actionsToPerformOnCurrentScreenExit list for new screen to be registered , create a local copy to execute the actions
            List<Action> tempActionsToPerformOnCurrentScreenExit = new List<Action>(actionsToPerformOnCurrentScreenExit);
            actionsToPerformOnCurrentScreenExit.Clear();

            //now execute all pending action by the previous screen after trnsition is complete
            foreach (var action in tempActionsToPerformOnCurrentScreenExit)
            {
                action?.Invoke();
            }
        }
    }

    public static void StartSmCoroutine(IEnumerator enumerator)
    {
        // _instance must be set. Coroutines started here stop when the manager is destroyed,
        // because OnDestroy calls StopAllCoroutines.
        _instance.StartCoroutine(enumerator);
    }

    public virtual bool IsPopupManagerFlowActive()
    {
        // Returning false skips the queueing and cooldown checks, and every popup is shown at
        // once.
        return true;
    }

    public virtual bool IsAnyPopupVisibleOnCurrentScreen()
    {
        WellaLor.TweenedScreen localScreen = GetTopMostTweenedScreen();
        // Every listed entry counts, whatever its active state.
        return (localScreen != null && localScreen.Popups != null && localScreen.Popups.Count > 0);
    }
}
