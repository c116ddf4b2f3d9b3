/*
 * Implements the adwall callback interface with empty bodies, so store redirects and quest status
 * updates are ignored.
 */
using common_infra.Unity.Sytezo.Interfaces;

public class AdwallCallbacks : IAdwallCallbacks
{
    public void FlutterActionRedirectToStore(string adrAppId, string gameLink, int gameId, string fbId,
        string campaignName, string iOSAppId)
    {
    }

    public void UpdateCrossGameQuestStatus(string questId, int status)
    {
    }
}
