/// <summary>
/// Variants of the OnboardingOptsV3 experiment (Experiments.OnboardingOptsV3).
/// </summary>
public static class OnboardingOptsVariants
{
    /// <summary>
    /// The first FTUE gameboard shows only the essential options.
    /// </summary>
    public const int ONBOARD3_FOCUS_SINGLE_OPTION = 1;
}
