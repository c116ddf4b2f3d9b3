/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct W2ESwapCohort
{
    public int cohortVariant1;
    public int cohortVariant2;
}
