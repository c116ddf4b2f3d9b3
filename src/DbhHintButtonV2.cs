/*
 * Drives the hint button for the bingo hunt game: the price label is written once from runtime
 * config, and the button is dimmed or restored depending on whether the full hint is revealed. A
 * click plays a sound, raises a static event for listeners and then re-checks the state; a
 * completed round also re-checks it. The round-complete subscription made in Awake is removed in
 * OnDestroy.
 */
using WELREREN;
using TMPro;
using UnityEngine;

public class DbhHintButtonV2 : MonoBehaviour
{
    /// <summary>
    /// Replace runs on the token itself, so the label becomes just the number, e.g. hintCoins 25
    /// gives "25".
    /// </summary>
    private const string COINS_PRICE_TEXT = "%COINS%";

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WELRERENText _priceText;

    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private Transform _dbhWordRevealTransform;

    /// <summary>
    /// Clicks are gated only by this flag; DisableButton dims the button but does not change it.
    /// </summary>
    private bool _hintButtonClick = true;
    private bool _hintButtonDisabled;
    private bool _hintButtonOneTimeInit;

    public bool HintButtonClick
    {
        get => _hintButtonClick;
        set => _hintButtonClick = value;
    }

    public static System.Action OnHintButtonClicked;

    private static void RaiseOnHintButtonClicked()
    {
        OnHintButtonClicked?.Invoke();
    }

    private void Awake()
    {
        // DbhDataManager.instance and its DbhSpGame must already exist when Awake runs.
        DbhDataManager.instance.DbhSpGame.OnRoundComplete += OnRoundComplete;
    }

    public void Init()
    {
        InitUI();
    }

    private void InitUI()
    {
        // The price is read only on the first InitUI call; later calls just refresh the enabled
        // state.
        if (_hintButtonOneTimeInit == false)
        {
            _priceText.text = COINS_PRICE_TEXT.Replace(COINS_PRICE_TEXT,
                RuntimeWrapper.DailyBingoHuntRuntimes.hintCoins.ToString());
            _hintButtonOneTimeInit = true;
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

    public void HintButtonCLicked()
    {
        // The sound plays before the gate check, so it plays even when clicks are blocked.
        SoundController.instance.PlayDbhHintSound();
        if (_hintButtonClick == true)
        {
            RaiseOnHintButtonClicked();
            // The event is invoked synchronously, so this re-check sees any hint reveal its
            // handlers have just made.
            InitUI();
        }
    }

    public void DisableButton()
    {
        _canvasGroup.alpha = 0.5f;
        _hintButtonDisabled = true;
    }

    public void EnableButton()
    {
        _canvasGroup.alpha = 1.0f;
        _hintButtonDisabled = false;
    }

    private void OnRoundComplete(int noOfRoundsCompleted)
    {
        CheckAndSetHintButtonState();
        GameboardW2eButton.RaiseOnInitW2eButton(true, false);
    }

    public Transform GetWordRevealPromptTransform()
    {
        return _dbhWordRevealTransform;
    }

    private void OnDestroy()
    {
        DbhDataManager.instance.DbhSpGame.OnRoundComplete -= OnRoundComplete;
    }
}
