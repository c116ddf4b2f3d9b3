/*
 * Shows and gates the hint button. InitUI shows a FREE label while the free hint is unused and the
 * coin price afterwards. It then fades the button to half opacity once the game reports every hint
 * letter revealed; this state is rechecked after each click and at each completed round. A click
 * always plays the sound but raises the static OnHintButtonClicked event only while
 * HintButtonClick is true, leaving the hint's effect to listeners.
 */
using System;
using WELREREN;
using UnityEngine;

public class DbhHintButton : MonoBehaviour
{
    #region GAMEOBJECT REFERENCES
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENText _priceText;
    [SerializeField] private GameObject _coinObj;
    [SerializeField] private CanvasGroup _canvasGroup;

    #endregion

    #region PRIVATE VARIABLES
    //just to make sure to init one time outside InitUI
    private bool _hintButtonOneTimeInit;

    //To disable button when all hints are used
    private bool _hintButtonDisabled;

    /// <summary>
    /// Starts true; when other code sets it false through HintButtonClick, taps still play the
    /// sound but raise no event.
    /// </summary>
    private bool _hintButtonClick = true;

    #endregion

    #region PUBLIC PROPERTIES
    public bool HintButtonClick { get { return _hintButtonClick; } set { _hintButtonClick = value; } }

    #endregion

    /// <summary>
    /// Right margin of 30 units given to the label in the FREE state.
    /// </summary>
    private static readonly Vector4 ADJUSTED_TEXT_MARGIN = new Vector4(0, 0, 30, 0);
    private const string FREE = "FREE";
    public static Action OnHintButtonClicked;

    private static void RaiseOnHintButtonClicked()
    {
        OnHintButtonClicked?.Invoke();
    }

    #region INITIAL FUNCTIONS
    private void Awake()
    {
        DbhDataManager.instance.DbhSpGame.OnRoundComplete += OnRoundComplete;
    }

    public void Init()
    {
        InitUI();
    }

    private void InitUI()
    {
        if(!DbhDataManager.instance.IsFreeHintUsed())
        {
            _priceText.text = FREE;
            _priceText.margin = ADJUSTED_TEXT_MARGIN;
            _coinObj.SetActive(false);
        }
        else
        {
            // The price text and coin icon are written once; later calls in the paid state leave
            // them as they are.
            if (!_hintButtonOneTimeInit)
            {
                _priceText.text = RuntimeWrapper.DailyBingoHuntRuntimes.hintCoins.ToString();
                _coinObj.SetActive(true);

                _hintButtonOneTimeInit = true;
            }
        }

        CheckAndSetHintButtonState();
    }

    private void CheckAndSetHintButtonState()
    {
        if (DbhDataManager.instance.DbhSpGame.IsFullHintRevealed())
        {
            DisableButton();
        }
        else
        {
            EnableButton();
        }
    }
    #endregion

    #region BUTTON CLICK
    public void HintButtonCLicked()
    {
        SoundController.instance.PlayDbhHintSound();
        if (_hintButtonClick)
        {
            RaiseOnHintButtonClicked();
            // InitUI runs after the event so the label and button state reflect the hint just
            // used, for example switching from FREE to the coin price.
            InitUI();
        }
    }
    #endregion

    #region ENABLE DISABLE BUTTON
    public void DisableButton()
    {
        // Dims to half opacity; interactability is not changed here.
        _canvasGroup.alpha = 0.5f;
        _hintButtonDisabled = true;
    }

    public void EnableButton()
    {
        _canvasGroup.alpha = 1f;
        _hintButtonDisabled = false;
    }
    #endregion

    private void OnRoundComplete(int noOfRoundsCompleted)
    {
        CheckAndSetHintButtonState();
    }

    private void OnDestroy()
    {
        DbhDataManager.instance.DbhSpGame.OnRoundComplete -= OnRoundComplete;
    }
}
