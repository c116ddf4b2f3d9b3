/// <summary>
/// Sound settings as SoundController stores them: NONE mutes the game, SFX plays its sound effects.
/// </summary>
public static class TypeSounds
{
    public const int NONE = SoundController.SOUND_OFF;
    public const int SFX = SoundController.SOUND_ON;
}
