using System;
using UnityEngine;

/// <summary>
/// The first tutorial game board. It plays as GameboardFtueScreenV2 and adds a skip button that
/// the instructions show when the configured step is reached.
/// </summary>
public class GameboardFTUEScreen : GameboardFtueScreenV2
{
    [SerializeField] private GameObject skipButton;

    private static Action onShowSkipButton;

    public static void RaiseOnShowSkipButton()
    {
        onShowSkipButton?.Invoke();
    }

    protected override void Awake()
    {
        base.Awake();
        onShowSkipButton += ShowSkipButton;
    }

    protected override void OnDestroy()
    {
        onShowSkipButton -= ShowSkipButton;
        base.OnDestroy();
    }

    private void ShowSkipButton()
    {
        if (skipButton != null)
        {
            skipButton.SetActive(true);
        }
    }
}
