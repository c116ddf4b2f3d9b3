namespace common_infra.Unity.Sytezo.Interfaces
{
    /// <summary>
    /// What the offer wall asks of the game.
    /// </summary>
    public interface IAdwallCallbacks
    {
        void FlutterActionRedirectToStore(string adrAppId, string gameLink, int gameId, string fbId,
            string campaignName, string iOSAppId);
        void UpdateCrossGameQuestStatus(string questId, int status);
    }
}
