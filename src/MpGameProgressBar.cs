/// <summary>
/// Round-by-round progress bar of a multiplayer game on the game board and its panels; it works
/// as MpGameProgressBarV2.
/// </summary>
public class MpGameProgressBar : MpGameProgressBarV2
{
}
