/*
 * Scripts a three-round onboarding match with fixed racks, words and scores per round for player
 * and opponent, and decides which step to show from PlayerPrefs flags and the OnBoardingOpts
 * experiment. A static round counter advances as a side effect of several CanShow checks, and the
 * rack, word and score getters index their tables with it. The order and number of those CanShow
 * calls therefore decide what each round uses. OnSequenceComplete writes the step flags and the
 * final coin top-up, but only when the experiment is on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OnboardingFtueManager
{
	/// <summary>
	/// Keyed by round minus one, so only rounds 1 and 2 have player entries. Item1 is the word and
	/// Item2 the score.
	/// </summary>
	public static Dictionary<int, Tuple<string, int, string>> PlayerRoundNumberToWordScoreMapping = new Dictionary<int, Tuple<string, int, string>>{
		{ 0, new Tuple<string, int, string>("WISE", 11, "")},
		{ 1, new Tuple<string, int, string>("THIN", 68, "KFX") }
	};

	/// <summary>
	/// Evaluated once at type initialization, so a later change to OnBoardingOpts does not swap the
	/// third rack.
	/// </summary>
	private static List<string> rackList = Experiments.OnBoardingOpts != 0
		? new List<string> { "WISEVXJ", "THINQUB", "NEWXCVC" }
		: new List<string> { "WISEVXJ", "THINQUB", "OWLTXVN" };

	/// <summary>
	/// Opponent entries cover rounds 1 to 3, keyed 0 to 2.
	/// </summary>
	public static Dictionary<int, Tuple<string, int>> OpponentRoundNumberToWordScoreMapping = new Dictionary<int, Tuple<string, int>>
	{
		{ 0, new Tuple<string, int> ("EASY", 8) },
		{ 1, new Tuple<string, int> ("GREAT", 32) },
		{ 2, new Tuple<string, int> ("NEW", 9) }
	};

	/// <summary>
	/// Row 0 maps to round 3, and rows 1 and 2 map to rounds 1 and 2.
	/// </summary>
	private static Dictionary<int, int> rowToRoundNumberMapping = new Dictionary<int, int>
	{
		{0, 3},
		{1, 1},
		{2, 2}
	};

	public const string STEP1SCREEN2NAME = "Step1Screen2";
	public const string STEP1SCREEN4NAME = "Step1Screen4";
	public const string STEP1SCREEN5NAME = "Step1Screen5";
	public const string STEP2SCREEN6NAME = "Step2Screen6";
	public const string STEP2SCREEN7NAME = "Step2Screen7";
	public const string STEP2SCREEN8NAME = "Step2Screen8";
	public const string STEP2SCREEN9NAME = "Step2Screen9";
	public const string STEP2SCREEN10NAME = "Step2Screen10";
	public const string STEP3SCREEN11NAME = "Step3Screen11";

	private const string ONBOARDING_STEP1_SEQUENCE = "OnboardingFtueStep1MovePlaySubsequence";
	private const string ONBOARDING_STEP2_SEQUENCE = "OnboardingFtueStep2MovePlaySubsequence";
	private const string ONBOARDING_STEP3_SEQUENCE = "OnboardingFtueStep3LastMoveSubsequenceV2";
	public const int ONBOARDING_STEP3_COIN_GRANT_VALUE = 500;

	/// <summary>
	/// Starts at 0 and is only ever incremented here, never reset.
	/// </summary>
	private static int _currentRoundNumber = 0;

	/// <summary>
	/// The experiment-arm checks return fixed values: only Var1 and IsFeatureExperimentOn report
	/// true.
	/// </summary>
	public static bool IsFeatureExperimentInControl()
	{
		return false;
	}

	public static bool IsFeatureExperimentInVar1()
	{
		return true;
	}

	public static bool IsFeatureExperimentInVar2()
	{
		return false;
	}

	private static bool IsFeatureExperimentOn()
	{
		return true;
	}

	public static bool IsOnBoardingOptsExperimentOn()
	{
		return Experiments.OnBoardingOpts != 0;
	}

	public static bool CanShowFtueGameStartScreen()
	{
		return !PlayerPrefs.HasKey("FTUE_GAME_START_SCREEN");
	}

	/// <summary>
	/// Increments the round even when the step was already seen, so each call advances the counter.
	/// </summary>
	public static bool CanShowStep1MovePlay()
	{
		_currentRoundNumber++;
		return !PlayerPrefs.HasKey("STEP1_MOVE_PLAY");
	}

	public static bool CanShowStep1OpponentMovePlay()
	{
		return false;
	}

	/// <summary>
	/// Only one of CanShowStep2Swap and CanShowStep2SwapV2 increments the counter for a given
	/// experiment value, and both read the same STEP2_SWAP flag.
	/// </summary>
	public static bool CanShowStep2Swap()
	{
		if(Experiments.OnBoardingOpts != 0)
        {
			return false;
        }

		_currentRoundNumber++;
		return !PlayerPrefs.HasKey("STEP2_SWAP");
	}

	public static bool CanShowStep2SwapV2()
    {
		if (Experiments.OnBoardingOpts == 0)
        {
			return false;
        }

		_currentRoundNumber++;
		return !PlayerPrefs.HasKey("STEP2_SWAP");
	}

	public static bool CanShowStep2MovePlay()
	{
		return !PlayerPrefs.HasKey("STEP2_MOVE_PLAY");
	}

	public static bool CanShowStep2OpponentMovePlay()
	{
		return false;
	}

	/// <summary>
	/// Requires both named FTUEs unplayed and the OnBoardingOpts experiment off.
	/// </summary>
	public static bool CanShowStep3CoinGrant()
	{
		return !FTUEManager.Instance.isFTUEPlayed("FTUE_Coins_Intro")
			&& !FTUEManager.Instance.isFTUEPlayed("FTUE_Action_Sequence_3")
			&& Experiments.OnBoardingOpts == 0;
	}

	public static bool CanShowStep3LastMove()
	{
		if (Experiments.OnBoardingOpts != 0)
		{
			return false;
		}

		_currentRoundNumber++;
		return !PlayerPrefs.HasKey("STEP3_LAST_MOVE");
	}

	public static bool CanShowStep3LastMoveV2()
	{
        if (Experiments.OnBoardingOpts == 0)
        {
			return false;
        }

		_currentRoundNumber++;
		return !PlayerPrefs.HasKey("STEP3_LAST_MOVE");
	}

	public static bool CanShowStep3OpponentMove()
    {
        return false;
    }

    public static bool CanShowOutroSubsequence()
    {
        return !PlayerPrefs.HasKey("FTUE_GAME_OUTRO");
    }

    public static bool CanCreateFtueGames()
    {
        return !FTUEManager.Instance.isFTUEPlayed("FTUE_Action_Sequence_2");
    }

    public static bool CanStartFirstGame()
    {
        return !FTUEManager.Instance.isFTUEPlayed("FTUE_Start_First_Game");
    }

    /// <summary>
    /// With the experiment on, reads the per-variant prompt config indexed by the experiment value.
    /// Otherwise it falls back to the global swap prompt flag.
    /// </summary>
    public static bool CanShowFtueSwapPromptCTA()
	{
        if (IsOnBoardingOptsExperimentOn())
        {
			return RuntimeWrapper.FtuePrompt[Experiments.OnBoardingOpts].ftueSwap == 1;
		}

		return (RuntimeWrapper.FtueSwapPrompt.value == 1);
	}

	public static bool CanShowFtueLastMovePromptCTA()
	{
		if (IsOnBoardingOptsExperimentOn())
		{
			return RuntimeWrapper.FtuePrompt[Experiments.OnBoardingOpts].ftuePlay == 1;
		}

		return false;
	}

	/// <summary>
	/// Always false with the experiment on. Otherwise counter values 0, 1 and 2 check the flag of
	/// the matching step, and any other value gives false.
	/// </summary>
	public static bool ShouldShowRoundMultiplierForCurrentRound()
	{
		if (IsOnBoardingOptsExperimentOn())
		{
			return false;
		}

		bool showRoundMultiplier = false;
		switch (_currentRoundNumber)
		{
			case 0:
				showRoundMultiplier = !PlayerPrefs.HasKey("STEP1_MOVE_PLAY");
				break;
			case 1:
				showRoundMultiplier = !PlayerPrefs.HasKey("STEP2_SWAP");
				break;
			case 2:
				showRoundMultiplier = !PlayerPrefs.HasKey("STEP3_LAST_MOVE");
				break;
		}

		return showRoundMultiplier;
	}
	
	public static int GetCurrentRoundNumber()
	{
		return _currentRoundNumber;
	}
	
	/// <summary>
	/// Counter values 1 and 2 map to keys 0 and 1, so a counter of 2 yields THIN for 68. Any other
	/// value yields an empty word with score 0.
	/// </summary>
	public static Tuple<string, int, string> GetWordAndScoreToBePlayedInCurrentRoundForPlayer()
	{
		return (_currentRoundNumber < 3 && _currentRoundNumber >= 1) ? PlayerRoundNumberToWordScoreMapping[_currentRoundNumber - 1] : new Tuple<string, int, string>("", 0, "");
	}

	/// <summary>
	/// The round must be 1 or 2, or the dictionary indexer throws KeyNotFoundException.
	/// </summary>
	public static string GetWordToBePlayedInRoundForPlayer(int round)
	{
		return PlayerRoundNumberToWordScoreMapping[round - 1].Item1;
	}

	public static string GetWordToBePlayedInRoundForOpponent(int round)
	{
		return OpponentRoundNumberToWordScoreMapping[round - 1].Item1;
	}

	/// <summary>
	/// No bounds check: a counter of 0 or above 3 throws KeyNotFoundException.
	/// </summary>
	public static Tuple<string, int> GetWordAndScoreToBePlayedInCurrentRoundForOpponent()
	{
		return OpponentRoundNumberToWordScoreMapping[_currentRoundNumber - 1];
	}

	/// <summary>
	/// Counters 0 and 1 both return the first rack, and 3 returns the experiment-dependent third
	/// rack.
	/// </summary>
	public static string GetRackForCurrentRound()
	{
		if (_currentRoundNumber == 0)
		{
			return rackList[_currentRoundNumber];
		}

		return rackList[_currentRoundNumber - 1];
	}
	
	public static int GetRoundNumberForRow(int row)
	{
		return rowToRoundNumberMapping[row];
	}
	
	public static int GetScoreForRoundNumberForPlayer(int round)
	{
		return PlayerRoundNumberToWordScoreMapping[round - 1].Item2;
	}
	
	public static int GetScoreForRoundNumberForOpponent(int round)
	{
		return OpponentRoundNumberToWordScoreMapping[round - 1].Item2;
	}

	/// <summary>
	/// The PlayerPrefs key makes this grant happen once for as long as the key exists.
	/// </summary>
	public static void GrantFreeCoinsOnStep3LastMove()
	{
		if (PlayerPrefs.HasKey("FTUE_STEP3_COIN_GRANT"))
        {
			return;
        }

		Economy.Instance.AddCoins(ONBOARDING_STEP3_COIN_GRANT_VALUE, "earn", "free_coins");
		CoinsCounter.RaiseOnRefreshEconomy(true);
		PlayerPrefs.SetInt("FTUE_STEP3_COIN_GRANT", 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Step 3 adds the configured free coins minus the 500 granted on the last move, so a
	/// configured 1500 adds 1000. Unrecognized names still reach the PlayerPrefs save.
	/// </summary>
	public static void OnSequenceComplete(string seqName)
	{
		if (IsOnBoardingOptsExperimentOn() == false)
        {
			return;
        }

		switch (seqName)
        {
			case ONBOARDING_STEP1_SEQUENCE:
				PlayerPrefs.SetInt("STEP1_MOVE_PLAY", 1);
				PlayerPrefs.SetInt("STEP1_OPPONENT_MOVE_PLAY", 1);
				break;
			case ONBOARDING_STEP2_SEQUENCE:
				PlayerPrefs.SetInt("STEP2_SWAP", 1);
				PlayerPrefs.SetInt("STEP2_MOVE_PLAY", 1);
				PlayerPrefs.SetInt("STEP2_OPPONENT_MOVE_PLAY", 1);
				break;
			case ONBOARDING_STEP3_SEQUENCE:
				PlayerPrefs.SetInt("STEP3_LAST_MOVE", 1);
				PlayerPrefs.SetInt("STEP3_OPPONENT_MOVE", 1);
				Economy.Instance.AddCoins(RuntimeWrapper.FreeCoins[Experiments.IapPricing].coins - ONBOARDING_STEP3_COIN_GRANT_VALUE, "earn", "free_coins");
				PSGameUtil.RequestForceSaveAll();
				break;
		}

		PlayerPrefs.Save();
	}
}
