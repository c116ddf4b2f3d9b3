/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct MiniStoreScreenRuntime
{
    public int canShowW2eButton;
    public int canShowW2eToPayer;
    public int payerCohort;
    public int canShowW2eToNonPayer;
    public int nonPayerCohort;
}
