/// <summary>
/// Variants of the daily quest feedback experiment (Experiments.DQFeedback).
/// </summary>
public static class DQFeedbackVariant
{
    public const int V1 = 1;
}
