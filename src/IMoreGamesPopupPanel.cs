/// <summary>
/// A card in the more-games popup; the popup tells each card its position for tracking.
/// </summary>
public interface IMoreGamesPopupPanel
{
    void SetPanelIndex(int index);
}
