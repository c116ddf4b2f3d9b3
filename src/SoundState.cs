/// <summary>
/// Sound setting values, as SoundController stores them.
/// </summary>
public enum SoundState
{
    Off = SoundController.SOUND_OFF,
    On = SoundController.SOUND_ON
}
