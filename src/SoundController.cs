/*
 * Plays the game's sound effects as one-shots on a single audio source, loading each clip through
 * its asset bundle reference at play time. It keeps the on/off sound setting in PlayerPrefs. Awake
 * stores the static instance and applies the saved setting. Because every effect goes through that
 * one source, muting it silences them all at once. Each play method maps to one clip field, except
 * PlayGratificationStreak, which chooses among four by index.
 */
using UnityEngine;
using ZallaVan;
using Match3;

public class SoundController : MonoBehaviour {

    /// <summary>
    /// Set in Awake; callers reach the controller through this field, so it is null before this
    /// component wakes.
    /// </summary>
    public static SoundController instance;

	/// <summary>
	/// These two values are the only ones ChangeSoundState acts on and the only ones this class
	/// writes under the SOUND key.
	/// </summary>
	public const int SOUND_ON = 1;
	public const int SOUND_OFF = 0;

	//PlayerPref Key(s)
	private const string PLAYERPREF_KEY_SOUND_VALUE = "SOUND";

    [Header("GAMEOBJECT REFERENCES")]
    [Space]
    [SerializeField]
    private AudioSource soundSource;
    [Header("AUDIO CLIP REFERENCES")]
    [Space]
    [SerializeField]
    private AssetBundleReference<AudioClip> _loss;
    [SerializeField]
    private AssetBundleReference<AudioClip> _win;
    [SerializeField]
    private AssetBundleReference<AudioClip> _shuffle;
    [SerializeField]
    private AssetBundleReference<AudioClip> _tap;
    [SerializeField]
    private AssetBundleReference<AudioClip> _tilePick;
    [SerializeField]
    private AssetBundleReference<AudioClip> _gameboardSwipe;
    [SerializeField]
    private AssetBundleReference<AudioClip> _wordSubmit;
    [SerializeField]
    private AssetBundleReference<AudioClip> _scoreSubmit;
    [SerializeField]
    private AssetBundleReference<AudioClip> _gratificationStreaksGood;
    [SerializeField]
    private AssetBundleReference<AudioClip> _gratificationStreaksGreat;
    [SerializeField]
    private AssetBundleReference<AudioClip> _gratificationStreaksFantastic;
    [SerializeField]
    private AssetBundleReference<AudioClip> _gratificationStreaksSpectacular;
    [SerializeField]
    private AssetBundleReference<AudioClip> _bingoCheckPointAcheived;
    [SerializeField]
    private AssetBundleReference<AudioClip> _bingoCheckPointLoss;
    [SerializeField]
    private AssetBundleReference<AudioClip> _bingoPopupAnim;

    [SerializeField]
    private AssetBundleReference<AudioClip> _specialIapPopupSFX;

    [SerializeField]
    private AssetBundleReference<AudioClip> _roundMultiplierAnimSound;

    [SerializeField]
    private AssetBundleReference<AudioClip> _glowSoundForOpponentBingo;

    [SerializeField]
    private AssetBundleReference<AudioClip> _scoreAddSoundForOpponentBingo;

    [SerializeField]
    private AssetBundleReference<AudioClip> _dictionaryTapSound;

    [SerializeField]
    private AssetBundleReference<AudioClip> _gameStartScreen;

    [SerializeField]
    private AssetBundleReference<AudioClip> _dlrStarParticlesSound;
    
    [SerializeField]
    private AssetBundleReference<AudioClip> _dlrClaimedTickSound;
        
    [SerializeField]
    private AssetBundleReference<AudioClip> _dlrRewardPopupSound;
    
    [SerializeField]
    private AssetBundleReference<AudioClip> _dlrCoinGrantSound;
    
    [SerializeField]
    private AssetBundleReference<AudioClip> _dlrMysteryBoxPopupSound;

    [SerializeField]
    private AssetBundleReference<AudioClip> _chatMessageSound;

    [SerializeField]
    private AssetBundleReference<AudioClip> _chatMessageReceiveSound;

    [SerializeField]
    private AssetBundleReference<AudioClip> _chatMessageSendSound;

    [SerializeField]
    private AssetBundleReference<AudioClip> _dbhHintTap;

    [SerializeField]
    private AssetBundleReference<AudioClip> _dbhGameIntro;

    [SerializeField]
    private AssetBundleReference<AudioClip> _dbhOrbCollected;

    [SerializeField]
    private AssetBundleReference<AudioClip> _dbhOrbHittinChest;
    
    [SerializeField]
    private AssetBundleReference<AudioClip> _dbhChestShake;
        
    [SerializeField]
    private AssetBundleReference<AudioClip> _dbhChestOpen;
    
    [SerializeField]
    private AssetBundleReference<AudioClip> _dbhTickProgress;

    
    [SerializeField]
    private AssetBundleReference<AudioClip> _leaderboardGemRewardSound;

    [SerializeField]
    private AssetBundleReference<AudioClip> _ftueGameStartSound1;
        
    [SerializeField]
    private AssetBundleReference<AudioClip> _ftueGameStartSound2;

    [SerializeField]
    private AssetBundleReference<AudioClip> _mysteryBoxSound;



    void Awake () {
        instance = this;
		// Applying the saved state here mutes or unmutes the source before other objects reach it
		// through instance.
		CheckForDefaultSoundState ();
	}

	public void PlayTapSound()
    {
        // PlayOneShot lets overlapping effects play together on the same source without cutting
        // each other off.
        soundSource.PlayOneShot(_tap.GetAsset());
    }

    public void PlayShuffleSound()
    {
        soundSource.PlayOneShot(_shuffle.GetAsset());
    }

    public void PlayLossSound() {
        soundSource.PlayOneShot(_loss.GetAsset());
    }

    public void PlayWinSound()
    {
        soundSource.PlayOneShot(_win.GetAsset());
    }

    public void PlaySwipeSound() {
        soundSource.PlayOneShot(_gameboardSwipe.GetAsset());
    }

    public void PlayTilePickSound() {
        soundSource.PlayOneShot(_tilePick.GetAsset());
    }

    public void PlayWordSubmitSound() {
        soundSource.PlayOneShot(_wordSubmit.GetAsset());
    }

    public void PlayGratificationStreak(int popupIndex) {
        // Indexes above 3 return early and negative indexes match no case, so both play nothing. 0
        // plays Good, 1 Great, 2 Fantastic and 3 Spectacular.
        if (popupIndex > 3)
            return;

        switch (popupIndex) {
            case 0 :
                soundSource.PlayOneShot(_gratificationStreaksGood.GetAsset());
                break;
            case 1:
                soundSource.PlayOneShot(_gratificationStreaksGreat.GetAsset());
                break;
            case 2:
                soundSource.PlayOneShot(_gratificationStreaksFantastic.GetAsset());
                break;
            case 3:
                soundSource.PlayOneShot(_gratificationStreaksSpectacular.GetAsset());
                break;
        }
    }

	void CheckForDefaultSoundState()
	{
		// On first launch no key exists, so sound defaults to on and is saved before being read
		// back.
		if(!PlayerPrefs.HasKey(PLAYERPREF_KEY_SOUND_VALUE))
		{
			PlayerPrefs.SetInt(PLAYERPREF_KEY_SOUND_VALUE, SOUND_ON);
			PlayerPrefs.Save();

		}

		int _currentSoundState = PlayerPrefs.GetInt(PLAYERPREF_KEY_SOUND_VALUE);

		// Routing through ChangeSoundState applies the mute flag and writes the value again.
		this.ChangeSoundState(_currentSoundState);
	}
	
	/// <summary>
	/// The default -1 matches neither branch. Calling with no argument, or with any value other
	/// than 0 or 1, leaves both the mute flag and the stored value unchanged.
	/// </summary>
	public void ChangeSoundState(int value = -1)
	{
		// 1 unmutes the source and 0 mutes it, and the chosen value is stored so the next Awake
		// restores it.
		if(value == SoundController.SOUND_ON)
		{
            soundSource.mute = false;
			PlayerPrefs.SetInt(SoundController.PLAYERPREF_KEY_SOUND_VALUE, SoundController.SOUND_ON);
		}
		else if(value == SoundController.SOUND_OFF)
		{
            soundSource.mute = true;
			PlayerPrefs.SetInt(SoundController.PLAYERPREF_KEY_SOUND_VALUE, SoundController.SOUND_OFF);
		}

		// The save runs on every call, including when the value was neither 0 nor 1.
		PlayerPrefs.Save();
	}
	
	public bool GetSoundsState()
	{
		// Reads the source rather than PlayerPrefs, so it reflects the state last applied in this
		// session.
		return !soundSource.mute;
	}

    public void PlayBingoCheckPointAcheivedSound() {
        soundSource.PlayOneShot(_bingoCheckPointAcheived.GetAsset());
    }

    public void PlayBingoCheckPointLossSound() {
        soundSource.PlayOneShot(_bingoCheckPointLoss.GetAsset());
    }

    public void PlayBingoPopupAnimationSound() {
        soundSource.PlayOneShot(_bingoPopupAnim.GetAsset());
    }

    public void PlaySpecialIAPPopupSound() {
        soundSource.PlayOneShot(_specialIapPopupSFX.GetAsset());
    }

    public void PlayMysteryBoxSound() {
        soundSource.PlayOneShot(_mysteryBoxSound.GetAsset());
    }

    public void PlayRoundMultiplierSound() {
        soundSource.PlayOneShot(_roundMultiplierAnimSound.GetAsset());
    }

    public void PlayTilesGlowingSound() {
        soundSource.PlayOneShot(_glowSoundForOpponentBingo.GetAsset());
    }

    public void PlayScoreAddSound() {
        soundSource.PlayOneShot(_scoreAddSoundForOpponentBingo.GetAsset());
    }

    public void PlayDictionaryTapSound() {
        soundSource.PlayOneShot(_dictionaryTapSound.GetAsset());
    }

    public void PlayScoreSubmitSound() {
        soundSource.PlayOneShot(_scoreSubmit.GetAsset());
    }

    public void PlayGameStartScreenSound() {
        soundSource.PlayOneShot(_gameStartScreen.GetAsset());
    }

    /// <summary>
    /// Each DLR method below plays one clip; no order between them is enforced here, so callers
    /// must sequence them.
    /// </summary>
    public void PlayDLRStarParticlesSound() {
        soundSource.PlayOneShot(_dlrStarParticlesSound.GetAsset());
    }

    public void PlayDLRClaimedTickSound() {
        soundSource.PlayOneShot(_dlrClaimedTickSound.GetAsset());
    }

    public void PlayDLRRewardPopupSound() {
        soundSource.PlayOneShot(_dlrRewardPopupSound.GetAsset());
    }

    public void PlayDLRCoinGrantSound() {
        soundSource.PlayOneShot(_dlrCoinGrantSound.GetAsset());
    }

    public void PlayDLRMysteryBoxPopupSound() {
        soundSource.PlayOneShot(_dlrMysteryBoxPopupSound.GetAsset());
    }

    public void PlayChatMessageSound() {
        soundSource.PlayOneShot(_chatMessageSound.GetAsset());
    }

    public void PlayChatMessageSendSound() {
        soundSource.PlayOneShot(_chatMessageSendSound.GetAsset());
    }

    public void PlayChatMessageRecieveSound() {
        soundSource.PlayOneShot(_chatMessageReceiveSound.GetAsset());
    }

    /// <summary>
    /// The Dbh methods likewise fire independently, and calling one while another is still sounding
    /// layers both clips.
    /// </summary>
    public void PlayDbhHintSound()
    {
        soundSource.PlayOneShot(_dbhHintTap.GetAsset());
    }

    public void PlayDbhIntroSound()
    {
        soundSource.PlayOneShot(_dbhGameIntro.GetAsset());
    }

    public void PlayDbhOrbCollectedSound()
    {
        soundSource.PlayOneShot(_dbhOrbCollected.GetAsset());
    }

    public void PlayDbhOrbHittingChestSound()
    {
        soundSource.PlayOneShot(_dbhOrbHittinChest.GetAsset());
    }

    public void PlayDbhChestBoxShakeSound()
    {
        soundSource.PlayOneShot(_dbhChestShake.GetAsset());
    }
    
    public void PlayDbhChestBoxOpenSound()
    {
        soundSource.PlayOneShot(_dbhChestOpen.GetAsset());
    }

    public void PlayDbhLevelIndicatorTickSound()
    {
        soundSource.PlayOneShot(_dbhTickProgress.GetAsset());
    }

    public void PLayLbGemGrantSound()
    {
        soundSource.PlayOneShot(_leaderboardGemRewardSound.GetAsset());
    }

    public void PlayFtueGameStartSound1()
    {
        soundSource.PlayOneShot(_ftueGameStartSound1.GetAsset());
    }
    
    public void PlayFtueGameStartSound2()
    {
        soundSource.PlayOneShot(_ftueGameStartSound2.GetAsset());
    }

}
