/*
 * Drives a first-time tutorial overlay. For a named step screen it instantiates the matching
 * dialogue prefab from an asset bundle, asks a static delegate subscriber where the spotlight
 * should sit and how large it is, and animates the spotlight and dialogue with DOTween sequences.
 * Initialize, or ReInitialize for a later screen on the same open popup, sets the screen name and
 * interactable flag. PostShow then runs a fixed chain: choose the spotlight sprite, swap the
 * dialogue, set background raycasts, adjust texts, fetch spotlight data, play the per-screen
 * entrance and send a view counter. The previous screen's spotlight target is kept so that some
 * entrances start where the last spotlight ended. Experiments.OnBoardingOpts chooses between
 * scaling a circle sprite and resizing a sliced image, and analytics counters go out on view,
 * click, one outro and up to five raw touches per screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ZallaVan;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overrides the PopupScreen hooks Initialize, IntroAnimation, PostShow, OutroAnimation and
/// HardwareBackButtonPressed. ReInitialize reuses the open popup for a new screen by running
/// PostShow again.
/// </summary>
public class OnboardingFtueInstructionsPopup : PopupScreen
{
    /// <summary>
    /// Image that draws the spotlight. PostShow sets its sprite once, and the sliced animation
    /// branches switch its type to Sliced and step its pixelsPerUnitMultiplier.
    /// </summary>
    [SerializeField]
    private WELRERENImage spotlightImage;
    /// <summary>
    /// Transform that the spotlight animations move and scale, and that the sliced branches also
    /// resize through sizeDelta.
    /// </summary>
    [SerializeField]
    private RectTransform spotLightRectTransform;
    /// <summary>
    /// Full-screen background. PostShow sets its raycastTarget to the opposite of interactable, so
    /// it catches touches only when the screen is not interactable.
    /// </summary>
    [SerializeField]
    private WELRERENImage popupBackground;
    /// <summary>
    /// Faded from 0 to 1 by IntroAnimation, and back to 0 by OutroAnimation on the screens that
    /// have an outro.
    /// </summary>
    [SerializeField]
    private CanvasGroup popupBackgroundCanvasGroup;
    [SerializeField]
    private CanvasGroup spotlightCanvasGroup;
    /// <summary>
    /// Two spotlight sprites. The circle is used when Experiments.OnBoardingOpts is 0 and the
    /// sliced circle otherwise; see PostShow.
    /// </summary>
    [SerializeField]
    private AssetBundleReference<Sprite> highResolutionCircle;
    [SerializeField]
    private AssetBundleReference<Sprite> highResSlicedCircle;
    /// <summary>
    /// One dialogue prefab reference per screen. CreateDialogueNameToReferenceMap keys them by
    /// screen name, and PostShow instantiates the one for the current screen.
    /// </summary>
    [SerializeField]
    private AssetBundleReference<GameObject> step1Screen2BundleReference;
    [SerializeField]
    private AssetBundleReference<GameObject> step1Screen4BundleReference;
    [SerializeField]
    private AssetBundleReference<GameObject> step1Screen5BundleReference;
    [SerializeField]
    private AssetBundleReference<GameObject> step2Screen6BundleReference;
    [SerializeField]
    private AssetBundleReference<GameObject> step2Screen7BundleReference;
    [SerializeField]
    private AssetBundleReference<GameObject> step2Screen8BundleReference;
    [SerializeField]
    private AssetBundleReference<GameObject> step2Screen9BundleReference;
    [SerializeField]
    private AssetBundleReference<GameObject> step2Screen10BundleReference;
    [SerializeField]
    private AssetBundleReference<GameObject> step3Screen11BundleReference;

    /// <summary>
    /// Key for every per-screen switch, for both dictionaries and for the tracking calls. It is set
    /// by Initialize or ReInitialize.
    /// </summary>
    private string                                                         currentScreenName;
    /// <summary>
    /// Dialogue instance for the current screen, parented to this popup. PostShow replaces it.
    /// </summary>
    private GameObject                                                     currentDialogueGameObject;
    /// <summary>
    /// Defaults to true and is parsed from a string parameter. When true, the background lets
    /// touches through.
    /// </summary>
    private bool                                                           interactable = true;
    /// <summary>
    /// Built in Initialize, so Initialize must run before PostShow or ReInitialize reads it.
    /// </summary>
    private Dictionary<string, AssetBundleReference<GameObject>>           screenNameToBundleReferences;
    /// <summary>
    /// Spotlight target for the current screen, as returned by the static request delegate.
    /// </summary>
    private SpotLightUiData spotlightUiData;
    /// <summary>
    /// Position and scale of the previous screen's target. SpotLightUiData is a value type (it is
    /// read through Nullable .Value), so on the first show these hold the default zero values.
    /// </summary>
    private SpotLightUiData previousSpotLightUiData;
    /// <summary>
    /// FtueDialogue component of currentDialogueGameObject; every dialogue text and animation call
    /// goes through it.
    /// </summary>
    private FtueDialogue    _ftueDialogue;
    /// <summary>
    /// Number of touches tracked by Update on the current screen. Initialize and ReInitialize reset
    /// it to 0, and MAX_TOUCH_TRACKINGS_SENT caps it.
    /// </summary>
    private int             _screenTouchTrackCount;

    /// <summary>
    /// Tween durations and start offsets in seconds. The sequences below place tweens at these
    /// times; for example, a fade inserted at 0.1 with duration 0.25 runs from 0.1 to 0.35.
    /// </summary>
    private const float                             ANIMATION_DURATION_6_FRAMES          = 0.1f;
    private const float                             ANIMATION_DURATION_12_FRAMES         = 0.2f;
    private const float                             ANIMATION_DURATION_15_FRAMES         = 0.25f;
    private const float                             ANIMATION_DURATION_18_FRAMES         = 0.3f;
    private const float                             ANIMATION_DURATION_20_FRAMES         = 0.35f;
    /// <summary>
    /// Overshoot fractions for GetPercentageScaleUpVector3 and GetPercentageScaleDownVector3.
    /// Scaling 2 up by 0.1 gives 2.2, and scaling 1 down by 0.12 gives 0.88.
    /// </summary>
    private const float                             SCALE_PERCENTAGE_10                  = 0.1f;
    private const float                             SCALE_PERCENTAGE_12                  = 0.12f;
    /// <summary>
    /// OutroAnimation grows the spotlight to this scale on Step1Screen2, Step1Screen5 and
    /// Step2Screen10.
    /// </summary>
    private readonly static Vector3                 SPOTLIGHT_SCALE_OUTRO                = new Vector3(25f,    25f, 1f);
    /// <summary>
    /// Resting scale of the owl image, which the dialogue animations settle on. Its 10% overshoot
    /// is (1.287, 1.287, 1.1), because the z component is scaled too.
    /// </summary>
    private readonly static Vector3                 OWL_IMAGE_SCALE                      = new Vector3(1.17f,  1.17f, 1f);

    /// <summary>
    /// Maps each screen name to the step and screen labels sent with Track.TrackCounter. It holds
    /// the same nine keys as screenNameToBundleReferences; a name outside them makes the indexer
    /// throw KeyNotFoundException in PostShow, ScreenClicked and Update.
    /// </summary>
    private static readonly Dictionary<string, Tuple<string, string>> TRACKING_MAPPING = new Dictionary<string, Tuple<string, string>>()
                                                                                         {
                                                                                             {"Step1Screen2", new Tuple<string, string>("step_1", "screen_2")},
                                                                                             {"Step1Screen4", new Tuple<string, string>("step_1", "screen_4")},
                                                                                             {"Step1Screen5", new Tuple<string, string>("step_1", "screen_5")},
                                                                                             {"Step2Screen6", new Tuple<string, string>("step_2", "screen_6")},
                                                                                             {"Step2Screen7", new Tuple<string, string>("step_2", "screen_7")},
                                                                                             {"Step2Screen8", new Tuple<string, string>("step_2", "screen_8")},
                                                                                             {"Step2Screen9", new Tuple<string, string>("step_2", "screen_9")},
                                                                                             {"Step2Screen10", new Tuple<string, string>("step_2", "screen_10")},
                                                                                             {"Step3Screen11", new Tuple<string, string>("step_3", "screen_11")},
                                                                                         };
    /// <summary>
    /// Per-screen cap on the touch-position events sent from Update.
    /// </summary>
    private const  int    MAX_TOUCH_TRACKINGS_SENT  = 5;
    /// <summary>
    /// Texts that SetupDialogue applies only when Experiments.OnBoardingOpts is not 0.
    /// </summary>
    private const string  STEP2_SCREEN10_TEXT2_TEXT = "34 points";
    private const string  STEP1_SCREEN4_TEXT1_TEXT  = "Your score is based on the row you select";
    private const string  STEP1_SCREEN5_TEXT1_TEXT  = "TAP on                      to submit";
    /// <summary>
    /// Passed to SetText2Position for Step1Screen5 in SetupDialogue.
    /// </summary>
    private static readonly Vector3 STEP1_SCREEN5_TEXT1_POSITION = new Vector3(60, 37, 0.0f);

    /// <summary>
    /// Static, so one subscriber list serves every instance; the subscriber supplies the spotlight
    /// target for a screen name. With several subscribers, the multicast call returns the last
    /// one's result.
    /// </summary>
    public static OnSpotlightUiDataRequested onOnSpotlightUiDataRequestedRequested;

    /// <summary>
    /// Raised at the end of some entrance animations. The flag is true from the sliced branches of
    /// Step1Screen5 and Step2Screen10, and false from Step2Screen8, Step2Screen9 and the circle
    /// branch of Step2Screen10.
    /// </summary>
    public static Action<bool> OnSpotLightAnimationCompleted;

    public delegate SpotLightUiData OnSpotlightUiDataRequested(string screenName);

    /// <summary>
    /// Returns null when nothing is subscribed. SetupSpotLight then throws
    /// InvalidOperationException on .Value, so a subscriber must be registered before PostShow
    /// runs.
    /// </summary>
    public SpotLightUiData? RaiseOnSpotlightUiDataRequested(string screenName)
    {
        return onOnSpotlightUiDataRequestedRequested?.Invoke(screenName);
    }

    public static void RaiseOnSpotLightAnimationCompleted(bool showHandAnimOnSubmit)
    {
        OnSpotLightAnimationCompleted?.Invoke(showHandAnimOnSubmit);
    }

    /// <summary>
    /// Reads the screen name from parameters[0] and an optional interactable string from
    /// parameters[1]. It then builds the screen-to-prefab map and resets the touch counter before
    /// passing the same parameters to the base class.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            // A first parameter that is not a string gives a null screen name.
            this.currentScreenName = parameters[0] as string;
        }

        // The interactable flag is read only when exactly two parameters are given; with three or
        // more it keeps its previous value.
        if (parameters.Length == 2)
        {
            string param = parameters[1] as string;

            if (!string.IsNullOrEmpty(param))
            {
                // bool.TryParse accepts true or false in any letter case. Any other text sets
                // interactable to false, because TryParse writes false on failure.
                bool.TryParse(param, out interactable);
            }
        }

        // Rebuilt on every Initialize from the serialized references.
        CreateDialogueNameToReferenceMap();

        _screenTouchTrackCount = 0;
        return base.Initialize(parameters);
    }

    /// <summary>
    /// Pairs each screen name with its serialized prefab reference, using the same keys as
    /// TRACKING_MAPPING.
    /// </summary>
    private void CreateDialogueNameToReferenceMap()
    {
        screenNameToBundleReferences =
            new Dictionary<string, AssetBundleReference<GameObject>>()
            {
                {"Step1Screen2", step1Screen2BundleReference},
                {"Step1Screen4", step1Screen4BundleReference},
                {"Step1Screen5", step1Screen5BundleReference},
                {"Step2Screen6", step2Screen6BundleReference},
                {"Step2Screen7", step2Screen7BundleReference},
                {"Step2Screen8", step2Screen8BundleReference},
                {"Step2Screen9", step2Screen9BundleReference},
                {"Step2Screen10", step2Screen10BundleReference},
                {"Step3Screen11", step3Screen11BundleReference},
            };
    }

    /// <summary>
    /// Switches an already shown popup to another screen. It updates the name, updates the flag
    /// when interactableString is non-empty, resets the touch counter and runs PostShow again,
    /// which swaps the dialogue and animates the spotlight from its last target.
    /// </summary>
    public void ReInitialize(string screenName, string interactableString)
    {
        currentScreenName = screenName;

        // A null or empty string keeps the previous interactable value; unparsable text sets it to
        // false.
        if (!string.IsNullOrEmpty(interactableString))
        {
            bool.TryParse(interactableString, out interactable);
        }

        _screenTouchTrackCount = 0;
        PostShow();
    }

    /// <summary>
    /// Fades and shrinks the current dialogue text and owl image to nothing over 0.25 s, leaving
    /// the spotlight and background as they are.
    /// </summary>
    public void PlayDialogueOutro()
    {
        Sequence           sequence = DOTween.Sequence();
        sequence.Insert(0f, _ftueDialogue.DialogueTextCanvasGroup.DOFade(0f, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(0f, _ftueDialogue.OwlImageCanvasGroup.DOFade(0f, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(0f, _ftueDialogue.DialogueTextRectTransform.DOScale(Vector3.zero, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(0f, _ftueDialogue.OwlImageRectTransform.DOScale(Vector3.zero, ANIMATION_DURATION_15_FRAMES));
        // DOTween kills a sequence when it completes by default. So this raises the game action
        // complete after the normal end, and also if the sequence is killed early.
        sequence .OnKill(() => GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnAnimationComplete));
    }

    /// <summary>
    /// Starts the background fully transparent and fades it in over 0.1 s.
    /// </summary>
    public override void IntroAnimation()
    {
        popupBackgroundCanvasGroup.alpha = 0f;
        popupBackgroundCanvasGroup.DOFade(1f, ANIMATION_DURATION_6_FRAMES);
    }

    /// <summary>
    /// Runs in a fixed order: sprite, dialogue swap, raycast setting, text setup, spotlight data,
    /// animation, view tracking. SetupDialogue needs the new _ftueDialogue, and the animation needs
    /// the spotlightUiData that SetupSpotLight fetches, so these steps cannot be reordered.
    /// </summary>
    public override void PostShow()
    {
        // The sprite is chosen only once per popup instance, and later screens reuse it.
        if (spotlightImage.sprite == null)
        {
            spotlightImage.sprite = Experiments.OnBoardingOpts == 0 ? highResolutionCircle.GetAsset() : highResSlicedCircle.GetAsset();
        }

        // On Step1Screen5 the previous dialogue object is not destroyed, so it stays under the
        // popup next to the newly instantiated one.
        if (currentDialogueGameObject != null && currentScreenName != "Step1Screen5")
        {
            Destroy(currentDialogueGameObject);
        }

        // An unknown screen name skips instantiation and leaves the old _ftueDialogue in place;
        // the tracking lookup at the end of this method then throws.
        if (screenNameToBundleReferences.ContainsKey(currentScreenName))
        {
            currentDialogueGameObject = Instantiate(screenNameToBundleReferences[currentScreenName]
                                                   .GetAsset(), transform);
            _ftueDialogue             = currentDialogueGameObject.GetComponent<FtueDialogue>();
        }

        // With interactable true the background does not catch raycasts, so touches reach the UI
        // behind the popup.
        popupBackground.raycastTarget = !interactable;
        SetupDialogue();
        
        SetupSpotLight();
        PlayDialogueAndSpotlightAnimation();
        
        // Sends a view counter with the screen's step and screen labels; for example, Step2Screen7
        // sends ftue, step_2, screen_7, view.
        Track.TrackCounter("ftue", TRACKING_MAPPING[currentScreenName].Item1, TRACKING_MAPPING[currentScreenName].Item2, 
                           "view");
    }

    /// <summary>
    /// Adjusts dialogue texts, colours and positions per screen. For Step2Screen6 and Step3Screen11
    /// it changes nothing.
    /// </summary>
    private void SetupDialogue()
    {
        // With no dialogue component, or when Experiments.OnBoardingOpts is 0, the prefab's own
        // texts and colours are kept.
        if (_ftueDialogue == null || Experiments.OnBoardingOpts == 0)
        {
            return;
        }
        switch (currentScreenName)
        {
            case "Step1Screen4":
                _ftueDialogue.SetText1Text(STEP1_SCREEN4_TEXT1_TEXT);
                break;
            // Step1Screen5 recolours text 2 and sets a new text 1. It also moves text 2 to
            // STEP1_SCREEN5_TEXT1_POSITION and text 1 to its local origin.
            case "Step1Screen5":
                _ftueDialogue.SetText2Color(new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._1));
                _ftueDialogue.SetText1Text(STEP1_SCREEN5_TEXT1_TEXT);
                _ftueDialogue.SetText2Position(STEP1_SCREEN5_TEXT1_POSITION);
                _ftueDialogue.SetText1Position(Vector3.zero);
                break;
            case "Step1Screen2":
            case "Step2Screen7":
            case "Step2Screen8":
            case "Step2Screen9":
                _ftueDialogue.SetText2Color(new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._1));
                break;
            case "Step2Screen10":
                _ftueDialogue.SetText2Color(new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._1));
                _ftueDialogue.SetText2Text(STEP2_SCREEN10_TEXT2_TEXT);
                break;
        }
    }

    /// <summary>
    /// Saves the current target as the previous one before requesting the new one, so entrances
    /// that start from previousSpotLightUiData begin where the last screen's spotlight ended.
    /// </summary>
    private void SetupSpotLight()
    {
        previousSpotLightUiData.Position = spotlightUiData.Position;
        previousSpotLightUiData.Scale = spotlightUiData.Scale;
        // Only position and scale are copied above; the new target replaces spotlightUiData whole.
        spotlightUiData = RaiseOnSpotlightUiDataRequested(currentScreenName).Value;
    }

    /// <summary>
    /// Picks the entrance animation for the current screen; Step3Screen11 reuses the Step2Screen6
    /// entrance, and Step2Screen10 uses PlayStep1Screen10Animation. A name with no case plays
    /// nothing, so FtueUiTile.AllowMovement is not set.
    /// </summary>
    private void PlayDialogueAndSpotlightAnimation()
    {
        switch (currentScreenName)
        {
            case "Step1Screen2":
            {
                PlayStep1Screen2Animation();
                break;
            }
            case "Step1Screen4":
            {
                PlayStep1Screen4Animation();
                break;
            }
            case "Step1Screen5":
            {
                PlayStep1Screen5Animation();
                break;
            }
            case "Step2Screen6":
            case "Step3Screen11":
            {
                PlayStep2Screen6Animation();
                break;
            }
            case "Step2Screen7":
            {
                PlayStep2Screen7Animation();
                break;
            }
            case "Step2Screen8":
            case "Step2Screen9":
            {
                PlayStep2Screen8_9Animation();
                break;
            }
            case "Step2Screen10":
            {
                PlayStep1Screen10Animation();
                break;
            }
        }
    }

    /// <summary>
    /// Entrance for Step2Screen10. Both branches move the spotlight from the previous screen's
    /// target to the new one and then fade and pop in the dialogue; they differ in how the
    /// spotlight is sized.
    /// </summary>
    private void PlayStep1Screen10Animation()
    {
        // Circle branch, on a 0.6 s timeline. The spotlight starts at the previous scale and
        // position, moves and grows to 110% of the target from 0 to 0.25, and settles on the
        // target from 0.25 to 0.45. The dialogue fades in and overshoots by 10% from 0.1 to 0.35,
        // then settles from 0.35 to 0.6.
        if (Experiments.OnBoardingOpts == 0)
        {
            Sequence sequence = DOTween.Sequence();
            // Setting these values in OnStart puts the spotlight back where the previous screen
            // left it and hides the dialogue before any tween in the sequence first updates.
            sequence.OnStart(() => 
                         {
                             spotLightRectTransform.localScale = previousSpotLightUiData.Scale;
                             spotLightRectTransform.position = previousSpotLightUiData.Position;
                             _ftueDialogue.DialogueTextRectTransform.localScale =  Vector3.zero;
                             _ftueDialogue.OwlImageRectTransform.localScale =  Vector3.zero;
                             _ftueDialogue.DialogueTextCanvasGroup.alpha = 0;
                             _ftueDialogue.OwlImageCanvasGroup.alpha = 0;
                         });
            sequence.Insert(0f, 
                            spotLightRectTransform.DOScale(GetPercentageScaleUpVector3(spotlightUiData.Scale, SCALE_PERCENTAGE_10), 
                                                           ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(0f,
                            spotLightRectTransform.DOMove(spotlightUiData.Position,
                                                          ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(ANIMATION_DURATION_15_FRAMES, 
                            spotLightRectTransform.DOScale(spotlightUiData.Scale, 
                                                           ANIMATION_DURATION_12_FRAMES));
            sequence.Insert(ANIMATION_DURATION_6_FRAMES, 
                            _ftueDialogue.DialogueTextCanvasGroup.DOFade(1f, 
                                                                         ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(ANIMATION_DURATION_6_FRAMES, 
                            _ftueDialogue.OwlImageCanvasGroup.DOFade(1f, 
                                                                     ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(ANIMATION_DURATION_6_FRAMES, 
                            _ftueDialogue.DialogueTextRectTransform.DOScale(GetPercentageScaleUpVector3(Vector3.one, SCALE_PERCENTAGE_10), 
                                                                            ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(ANIMATION_DURATION_6_FRAMES, 
                            _ftueDialogue.OwlImageRectTransform.DOScale(GetPercentageScaleUpVector3(OWL_IMAGE_SCALE, SCALE_PERCENTAGE_10), 
                                                                        ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(ANIMATION_DURATION_20_FRAMES, 
                            _ftueDialogue.DialogueTextRectTransform.DOScale(Vector3.one, 
                                                                            ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(ANIMATION_DURATION_20_FRAMES, 
                            _ftueDialogue.OwlImageRectTransform.DOScale(OWL_IMAGE_SCALE, 
                                                                        ANIMATION_DURATION_15_FRAMES));
            // Movement is allowed again, and completion is raised with false, only after the whole
            // timeline has finished.
            sequence.OnComplete(() =>
                                {
                                    FtueUiTile.AllowMovement = true;
                                    RaiseOnSpotLightAnimationCompleted(false);
                                });
        }
        else
        {
            // Sliced branch. Here spotlightUiData.Scale is used as a sizeDelta rather than a
            // localScale, and its z component is dropped in the Vector3-to-Vector2 conversion.
            Sequence sequence = DOTween.Sequence();
            sequence.OnStart(() =>
                             {
                                 spotLightRectTransform.position = previousSpotLightUiData.Position;
                                 _ftueDialogue.DialogueTextRectTransform.localScale = Vector3.zero;
                                 _ftueDialogue.OwlImageRectTransform.localScale = Vector3.zero;
                                 _ftueDialogue.DialogueTextCanvasGroup.alpha = 0;
                                 _ftueDialogue.OwlImageCanvasGroup.alpha = 0;
                                 // Shifts the owl 30 units up before it appears; the two-argument
                                 // Vector3 constructor sets z to 0.
                                 Vector3 pos = _ftueDialogue.OwlImageRectTransform.position;
                                 pos            
                                    = new Vector3(pos.x, pos.y + 30);
                                 _ftueDialogue.OwlImageRectTransform.position = pos;
                             });
            sequence.Insert(0f, spotLightRectTransform.DOMove(spotlightUiData.Position, ANIMATION_DURATION_15_FRAMES));
            // At 0.25 s, once the move has finished, the spotlight becomes a 1224 by 948 sliced
            // image at scale one, so the size tweens that follow start from that size.
            sequence.InsertCallback(ANIMATION_DURATION_15_FRAMES, () =>
                                                                  {
                                                                      spotLightRectTransform.localScale = Vector3.one;
                                                                      spotLightRectTransform.sizeDelta = new Vector2(1224, 948);
                                                                      spotlightImage.type = Image.Type.Sliced;
                                                                  });
            // Shrinks to 95% of the target size from 0.25 to 0.5, and the next size tween grows it
            // to the full target from 0.5 to 0.7. For a target of (800, 400) this passes through
            // (760, 380).
            sequence.Insert(ANIMATION_DURATION_15_FRAMES, spotLightRectTransform.DOSizeDelta(GetPercentageScaleDownVector3(spotlightUiData.Scale, 0.05f), ANIMATION_DURATION_15_FRAMES));
            // The coroutine starts when this method runs, not at a point on the sequence timeline,
            // so the corner stepping runs alongside the move rather than after it.
            StartCoroutine(RoundedRectAnim());
            sequence.Insert(0.5f, spotLightRectTransform.DOSizeDelta(spotlightUiData.Scale, ANIMATION_DURATION_12_FRAMES));
            // The dialogue fades in and overshoots from 0.35 to 0.6, then settles from 0.6 to
            // 0.75, so this branch ends at 0.75 s.
            sequence.Insert(ANIMATION_DURATION_20_FRAMES, _ftueDialogue.DialogueTextCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(ANIMATION_DURATION_20_FRAMES, _ftueDialogue.OwlImageCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(ANIMATION_DURATION_20_FRAMES, _ftueDialogue.DialogueTextRectTransform.DOScale(GetPercentageScaleUpVector3(Vector3.one, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(ANIMATION_DURATION_20_FRAMES, _ftueDialogue.OwlImageRectTransform.DOScale(GetPercentageScaleUpVector3(OWL_IMAGE_SCALE, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(0.6f, _ftueDialogue.DialogueTextRectTransform.DOScale(Vector3.one, ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(0.6f, _ftueDialogue.OwlImageRectTransform.DOScale(OWL_IMAGE_SCALE, ANIMATION_DURATION_15_FRAMES));
            // This branch raises completion with true.
            sequence.OnComplete(() =>
                                {
                                    FtueUiTile.AllowMovement = true;
                                    RaiseOnSpotLightAnimationCompleted(true);
                                });
        }
    }

    /// <summary>
    /// Entrance for Step2Screen8 and Step2Screen9. From the previous screen's target, the spotlight
    /// moves and grows to 110% of the new target from 0 to 0.25 and settles from 0.25 to 0.45.
    /// Meanwhile the dialogue fades in with a 10% pop from 0.1 to 0.35 and settles by 0.6.
    /// </summary>
    private void PlayStep2Screen8_9Animation()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.OnStart(() => 
                         {
                             spotLightRectTransform.localScale = previousSpotLightUiData.Scale;
                             spotLightRectTransform.position = previousSpotLightUiData.Position;
                             _ftueDialogue.DialogueTextRectTransform.localScale =  Vector3.zero;
                             _ftueDialogue.OwlImageRectTransform.localScale =  Vector3.zero;
                             _ftueDialogue.DialogueTextCanvasGroup.alpha = 0;
                             _ftueDialogue.OwlImageCanvasGroup.alpha = 0;
                         });
        sequence.Insert(0f, spotLightRectTransform.DOScale(GetPercentageScaleUpVector3(spotlightUiData.Scale, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(0f, spotLightRectTransform.DOMove(spotlightUiData.Position, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_15_FRAMES, spotLightRectTransform.DOScale(spotlightUiData.Scale, ANIMATION_DURATION_12_FRAMES));
        sequence.Insert(ANIMATION_DURATION_6_FRAMES, _ftueDialogue.DialogueTextCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_6_FRAMES, _ftueDialogue.OwlImageCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_6_FRAMES, _ftueDialogue.DialogueTextRectTransform.DOScale(GetPercentageScaleUpVector3(Vector3.one, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_6_FRAMES, _ftueDialogue.OwlImageRectTransform.DOScale(GetPercentageScaleUpVector3(OWL_IMAGE_SCALE, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_20_FRAMES, _ftueDialogue.DialogueTextRectTransform.DOScale(Vector3.one, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_20_FRAMES, _ftueDialogue.OwlImageRectTransform.DOScale(OWL_IMAGE_SCALE, ANIMATION_DURATION_15_FRAMES));
        sequence.OnComplete(() =>
                            {
                                FtueUiTile.AllowMovement = true;
                                RaiseOnSpotLightAnimationCompleted(false);
                            });
    }

    /// <summary>
    /// Entrance for Step2Screen7. The spotlight appears at the new target from zero scale instead
    /// of travelling from the previous one, overshoots to 110% by 0.25 and settles by 0.45. The
    /// dialogue follows the same 0.1 to 0.6 pop, and completion is not raised.
    /// </summary>
    private void PlayStep2Screen7Animation()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.OnStart(() => 
                         {
                             spotLightRectTransform.localScale = Vector3.zero;
                             spotLightRectTransform.position = spotlightUiData.Position;
                             _ftueDialogue.DialogueTextRectTransform.localScale =  Vector3.zero;
                             _ftueDialogue.OwlImageRectTransform.localScale =  Vector3.zero;
                             _ftueDialogue.DialogueTextCanvasGroup.alpha = 0;
                             _ftueDialogue.OwlImageCanvasGroup.alpha = 0;
                         });
        sequence.Insert(0f, spotLightRectTransform.DOScale(GetPercentageScaleUpVector3(spotlightUiData.Scale, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_15_FRAMES, spotLightRectTransform.DOScale(spotlightUiData.Scale, ANIMATION_DURATION_12_FRAMES));
        sequence.Insert(ANIMATION_DURATION_6_FRAMES, _ftueDialogue.DialogueTextCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_6_FRAMES, _ftueDialogue.OwlImageCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_6_FRAMES, _ftueDialogue.DialogueTextRectTransform.DOScale(GetPercentageScaleUpVector3(Vector3.one, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_6_FRAMES, _ftueDialogue.OwlImageRectTransform.DOScale(GetPercentageScaleUpVector3(OWL_IMAGE_SCALE, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_20_FRAMES, _ftueDialogue.DialogueTextRectTransform.DOScale(Vector3.one, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_20_FRAMES, _ftueDialogue.OwlImageRectTransform.DOScale(OWL_IMAGE_SCALE, ANIMATION_DURATION_15_FRAMES));
        sequence.OnComplete(() => FtueUiTile.AllowMovement = true);
    }

    /// <summary>
    /// Entrance for Step2Screen6 and Step3Screen11. The spotlight is placed at its target at once
    /// with no tween, and only the dialogue animates: it fades in and pops from 0.1 to 0.35 and
    /// settles by 0.6.
    /// </summary>
    private void PlayStep2Screen6Animation()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.OnStart(() => 
                         { 
                             spotLightRectTransform.localScale = spotlightUiData.Scale;
                             spotLightRectTransform.position = spotlightUiData.Position;
                             _ftueDialogue.DialogueTextRectTransform.localScale =  Vector3.zero;
                             _ftueDialogue.OwlImageRectTransform.localScale =  Vector3.zero;
                             _ftueDialogue.DialogueTextCanvasGroup.alpha = 0;
                             _ftueDialogue.OwlImageCanvasGroup.alpha = 0;
                         });
        sequence.Insert(ANIMATION_DURATION_6_FRAMES, _ftueDialogue.DialogueTextCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_6_FRAMES, _ftueDialogue.OwlImageCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_6_FRAMES, _ftueDialogue.DialogueTextRectTransform.DOScale(GetPercentageScaleUpVector3(Vector3.one, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_6_FRAMES, _ftueDialogue.OwlImageRectTransform.DOScale(GetPercentageScaleUpVector3(OWL_IMAGE_SCALE, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_20_FRAMES, _ftueDialogue.DialogueTextRectTransform.DOScale(Vector3.one, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_20_FRAMES, _ftueDialogue.OwlImageRectTransform.DOScale(OWL_IMAGE_SCALE, ANIMATION_DURATION_15_FRAMES));
        sequence.OnComplete(() => FtueUiTile.AllowMovement = true);
    }

    /// <summary>
    /// Entrance for Step1Screen5. The dialogue is not reset to hidden here, so its fade to full
    /// alpha starts from whatever alpha the newly instantiated prefab has.
    /// </summary>
    private void PlayStep1Screen5Animation()
    {
        if (Experiments.OnBoardingOpts == 0)
        {
            // Circle branch. Starting from the previous screen's scale, the spotlight moves to the
            // target from 0 to 0.25 while shrinking to 88% of the target scale by 0.3, then grows
            // back to the target from 0.3 to 0.55. A target scale of 2 passes through 1.76, and
            // completion is not raised.
            Sequence sequence = DOTween.Sequence();
            sequence.OnStart(() =>
            {
                spotLightRectTransform.localScale = previousSpotLightUiData.Scale;
                spotLightRectTransform.position = previousSpotLightUiData.Position;
            });
            sequence.Insert(0f, _ftueDialogue.DialogueTextCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(0f, _ftueDialogue.OwlImageCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(0f, spotLightRectTransform.DOScale(GetPercentageScaleDownVector3(spotlightUiData.Scale, SCALE_PERCENTAGE_12), ANIMATION_DURATION_18_FRAMES));
            sequence.Insert(ANIMATION_DURATION_18_FRAMES, spotLightRectTransform.DOScale(spotlightUiData.Scale, ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(0f, spotLightRectTransform.DOMove(spotlightUiData.Position, ANIMATION_DURATION_15_FRAMES));
            sequence.OnComplete(() =>
                                {
                                    FtueUiTile.AllowMovement = true;
                                });
        }
        else
        {
            // Sliced branch. The spotlight becomes a 1224 by 948 sliced image at the previous
            // position, moves to the target from 0 to 0.25, shrinks to 95% of the target size by
            // 0.3 and reaches full size at 0.55.
            Sequence sequence = DOTween.Sequence();
            sequence.OnStart(() =>
            {
                spotLightRectTransform.localScale = Vector3.one;
                spotLightRectTransform.sizeDelta = new Vector2(1224, 948);
                spotlightImage.type = Image.Type.Sliced;
                spotLightRectTransform.position = previousSpotLightUiData.Position;
            });
            sequence.Insert(0f, _ftueDialogue.DialogueTextCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(0f, _ftueDialogue.OwlImageCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(0f, spotLightRectTransform.DOSizeDelta(GetPercentageScaleDownVector3(spotlightUiData.Scale, 0.05f), ANIMATION_DURATION_18_FRAMES));
            // Started at call time, so the corner stepping overlaps the shrink.
            StartCoroutine(RoundedRectAnim());
            sequence.Insert(ANIMATION_DURATION_18_FRAMES * 1.0f, spotLightRectTransform.DOSizeDelta(spotlightUiData.Scale, ANIMATION_DURATION_15_FRAMES));
            sequence.Insert(0f, spotLightRectTransform.DOMove(spotlightUiData.Position, ANIMATION_DURATION_15_FRAMES));
            // Unlike the circle branch, this branch raises completion, with true.
            sequence.OnComplete(() =>
                                {
                                    FtueUiTile.AllowMovement = true;
                                    RaiseOnSpotLightAnimationCompleted(true);
                                });
        }
    }

    /// <summary>
    /// Steps the spotlight image's pixelsPerUnitMultiplier through 0, 1 and so on up to 9, waiting
    /// at least 0.03 s of scaled time between steps, about 0.3 s in all. It ends at 9, not 10.
    /// </summary>
    private IEnumerator RoundedRectAnim()
    {
        for (float i = 0; i < 10; i += 1)
        {
            spotlightImage.pixelsPerUnitMultiplier = i;
            yield return new WaitForSeconds(0.03f);
        }
    }

    /// <summary>
    /// Entrance for Step1Screen4, timed the same as Step1Screen2. The spotlight grows from zero at
    /// its target to 110% from 0.1 to 0.35 and settles by 0.55. The dialogue fades in and pops from
    /// 0.2 to 0.45, then settles from 0.5 to 0.75, where the sequence ends.
    /// </summary>
    private void PlayStep1Screen4Animation()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.OnStart(() => 
                         {
                             spotLightRectTransform.localScale = Vector3.zero;
                             spotLightRectTransform.position = spotlightUiData.Position;
                             _ftueDialogue.DialogueTextRectTransform.localScale =  Vector3.zero;
                             _ftueDialogue.OwlImageRectTransform.localScale =  Vector3.zero;
                             _ftueDialogue.DialogueTextCanvasGroup.alpha = 0;
                             _ftueDialogue.OwlImageCanvasGroup.alpha = 0;
                         });
        sequence.Insert(ANIMATION_DURATION_6_FRAMES, spotLightRectTransform.DOScale(GetPercentageScaleUpVector3(spotlightUiData.Scale, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_20_FRAMES, spotLightRectTransform.DOScale(spotlightUiData.Scale, ANIMATION_DURATION_12_FRAMES));
        sequence.Insert(ANIMATION_DURATION_12_FRAMES, _ftueDialogue.DialogueTextCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_12_FRAMES, _ftueDialogue.OwlImageCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_12_FRAMES, _ftueDialogue.DialogueTextRectTransform.DOScale(GetPercentageScaleUpVector3(Vector3.one, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_12_FRAMES, _ftueDialogue.OwlImageRectTransform.DOScale(GetPercentageScaleUpVector3(OWL_IMAGE_SCALE, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(0.5f, _ftueDialogue.DialogueTextRectTransform.DOScale(Vector3.one, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(0.5f, _ftueDialogue.OwlImageRectTransform.DOScale(OWL_IMAGE_SCALE, ANIMATION_DURATION_15_FRAMES));
        sequence.OnComplete(() => FtueUiTile.AllowMovement = true);
    }
    
    /// <summary>
    /// Entrance for Step1Screen2, on the same timeline as Step1Screen4. The spotlight does not
    /// travel from previousSpotLightUiData, which on a first show would hold the default zero
    /// values.
    /// </summary>
    private void PlayStep1Screen2Animation()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.OnStart(() => 
                         {
                             spotLightRectTransform.localScale = Vector3.zero;
                             spotLightRectTransform.position = spotlightUiData.Position;
                             _ftueDialogue.DialogueTextRectTransform.localScale =  Vector3.zero;
                             _ftueDialogue.OwlImageRectTransform.localScale =  Vector3.zero;
                             _ftueDialogue.DialogueTextCanvasGroup.alpha = 0;
                             _ftueDialogue.OwlImageCanvasGroup.alpha = 0;
                         });
        sequence.Insert(ANIMATION_DURATION_6_FRAMES, spotLightRectTransform.DOScale(GetPercentageScaleUpVector3(spotlightUiData.Scale, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_20_FRAMES, spotLightRectTransform.DOScale(spotlightUiData.Scale, ANIMATION_DURATION_12_FRAMES));
        sequence.Insert(ANIMATION_DURATION_12_FRAMES, _ftueDialogue.DialogueTextCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_12_FRAMES, _ftueDialogue.OwlImageCanvasGroup.DOFade(1f, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_12_FRAMES, _ftueDialogue.DialogueTextRectTransform.DOScale(GetPercentageScaleUpVector3(Vector3.one, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(ANIMATION_DURATION_12_FRAMES, _ftueDialogue.OwlImageRectTransform.DOScale(GetPercentageScaleUpVector3(OWL_IMAGE_SCALE, SCALE_PERCENTAGE_10), ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(0.5f, _ftueDialogue.DialogueTextRectTransform.DOScale(Vector3.one, ANIMATION_DURATION_15_FRAMES));
        sequence.Insert(0.5f, _ftueDialogue.OwlImageRectTransform.DOScale(OWL_IMAGE_SCALE, ANIMATION_DURATION_15_FRAMES));
        sequence.OnComplete(() => FtueUiTile.AllowMovement = true);
    }

    /// <summary>
    /// Returns scale times (1 + percentage) on every component, z included: (2, 2, 1) with 0.1
    /// gives (2.2, 2.2, 1.1). Vector3 is passed by value, so the caller's vector is unchanged.
    /// </summary>
    private Vector3
        GetPercentageScaleUpVector3(Vector3 scale, float scaleUpPercentage)
    {
        scale += scale * scaleUpPercentage;
        return scale;
    }

    /// <summary>
    /// Returns scale times (1 - percentage): (1, 1, 1) with 0.12 gives (0.88, 0.88, 0.88). A
    /// percentage above 1 would give negative components.
    /// </summary>
    private Vector3
        GetPercentageScaleDownVector3(Vector3 scale, float scaleDownPercentage)
    {
        scale -= scale * scaleDownPercentage;
        return scale;
    }

    /// <summary>
    /// Plays the closing animation for the current screen and calls outroCallback once it is done.
    /// Screens without a case close immediately.
    /// </summary>
    public override void OutroAnimation(Action outroCallback)
    {
        Sequence sequence = DOTween.Sequence();
        switch (currentScreenName)
        {
            case "Step1Screen2":
            case "Step1Screen5":
            case "Step2Screen10":
                // The spotlight grows to 25 times over 0.25 s, the background fades from 0.1 to
                // 0.225, and the dialogue shrinks over 0.25 s and fades over 0.2 s. The whole
                // outro therefore lasts 0.25 s.
                sequence.Insert(0f, spotLightRectTransform.DOScale(SPOTLIGHT_SCALE_OUTRO, ANIMATION_DURATION_15_FRAMES));
                sequence.Insert(ANIMATION_DURATION_6_FRAMES, popupBackgroundCanvasGroup.DOFade(0f, 0.125f));

                sequence.Insert(0f, _ftueDialogue.DialogueTextRectTransform.DOScale(Vector3.zero, ANIMATION_DURATION_15_FRAMES));
                sequence.Insert(0f, _ftueDialogue.DialogueTextCanvasGroup.DOFade(0f, ANIMATION_DURATION_12_FRAMES));

                sequence.Insert(0f, _ftueDialogue.OwlImageRectTransform.DOScale(Vector3.zero, ANIMATION_DURATION_15_FRAMES));
                sequence.Insert(0f, _ftueDialogue.OwlImageCanvasGroup.DOFade(0f, ANIMATION_DURATION_12_FRAMES));
                break;
            // Step3Screen11 leaves the spotlight as it is and only fades the background and the
            // dialogue.
            case "Step3Screen11":
                sequence.Insert(ANIMATION_DURATION_6_FRAMES, popupBackgroundCanvasGroup.DOFade(0f, 0.125f));
                sequence.Insert(0f, _ftueDialogue.DialogueTextRectTransform.DOScale(Vector3.zero, ANIMATION_DURATION_15_FRAMES));
                sequence.Insert(0f, _ftueDialogue.DialogueTextCanvasGroup.DOFade(0f, ANIMATION_DURATION_12_FRAMES));

                sequence.Insert(0f, _ftueDialogue.OwlImageRectTransform.DOScale(Vector3.zero, ANIMATION_DURATION_15_FRAMES));
                sequence.Insert(0f, _ftueDialogue.OwlImageCanvasGroup.DOFade(0f, ANIMATION_DURATION_12_FRAMES));
                break;
            // Screens without an outro close at once. The sequence is discarded.
            default:
                {
                    outroCallback?.Invoke();
                    sequence.Kill();
                    return;
                }
        }

        // Sequences are killed on completion by default, so the callback runs when the outro ends,
        // and also if the sequence is killed early.
        sequence.OnKill(() =>
                        {
                            outroCallback?.Invoke();
                        });
        
        // Leaving Step1Screen2 also sends a view counter for step_1 screen_3, a label pair with no
        // entry in TRACKING_MAPPING.
        if (currentScreenName == "Step1Screen2")
        {
            Track.TrackCounter("ftue",
                               "step_1",
                               "screen_3",
                               "view");
        }
    }

    /// <summary>
    /// Sends a click counter for the current screen. It is separate from the raw touch events from
    /// Update, which also use click.
    /// </summary>
    public void ScreenClicked()
    {
        Track.TrackCounter("ftue",
                           TRACKING_MAPPING[currentScreenName].Item1,
                           TRACKING_MAPPING[currentScreenName].Item2,
                           "click");
    }

    /// <summary>
    /// On each primary mouse button or touch press, up to MAX_TOUCH_TRACKINGS_SENT times per
    /// screen, sends a click counter with the press position and the screen size.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && _screenTouchTrackCount < MAX_TOUCH_TRACKINGS_SENT)
        {
            Vector3 mousePosition = Input.mousePosition;

            // Formats values as x_y and width_height; for example, a press at (540, 960) on a 1080
            // by 1920 screen gives 540_960 and 1080_1920. float ToString follows the current
            // culture.
            string screenPointInfo = mousePosition.x.ToString() + "_" + mousePosition.y.ToString();

            string screenSizeInfo = Screen.width.ToString() + "_" + Screen.height.ToString();

            Track.TrackCounter("ftue",
                               TRACKING_MAPPING[currentScreenName].Item1,
                               TRACKING_MAPPING[currentScreenName].Item2,
                               "click", 
                               screenPointInfo, screenSizeInfo);
            // Counted only after the event is sent. The sixth and later presses on a screen are
            // ignored until Initialize or ReInitialize resets the count.
            ++_screenTouchTrackCount;
        }
    }
    
    /// <summary>
    /// An empty override, so the hardware back button has no effect while this popup is shown.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        // Intentionally left blank.
    }
}
