using UnityEngine;

/// <summary>
/// Contains metrics on the LD booster button.
/// </summary>
public class BoosterButton : MonoBehaviour
{
    /// <summary>
    /// Triggered if the person clicks the booster button
    /// </summary>
    public static System.Action OnBoosterButtonClicked;

    /// <summary>
    /// Safe to call with no subscribers, because of the null-conditional invoke.
    /// </summary>
    public static void RaiseOnBoosterButtonClicked()
    {
        OnBoosterButtonClicked?.Invoke();
    }
}
