/// <summary>
/// Variants of the solo options experiment (Experiments.SoloOpts).
/// </summary>
public static class SoloOptsVariant
{
    public const int Control = 0;
}
