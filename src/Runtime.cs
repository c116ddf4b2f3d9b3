/*
 * Exposes remotely configured game tuning as static members. Each value is read by key through
 * RuntimeWrapper.GetRuntimeString and parsed from text that separates groups with ':' and values
 * with '#' or '$'. Scalar properties parse again on every read and write the result into a static
 * backing field, so that field starts as the built-in default and afterwards holds whatever the
 * last read that found a value produced. The interstitial cooldown, game-over instant bot count
 * and special IAP members build a cache on first read, and the first two pick entries by the
 * player's days since install from Game.GameInstance. The remaining struct, list and dictionary
 * values are parsed once per LoadRuntimes call, and their getters only return what those Create
 * methods stored, so LoadRuntimes has to run before they are read.
 */
using System;
using Match3;
using System.Collections.Generic;
using Facebook.MiniJSON;
using PelmeRia;
using Obsario;
using Obsario.Ads;
using System.Linq;

/// <summary>
/// All members are static and no instance is created here; RuntimeWrapper.GetRuntimeString, which
/// supplies every raw value, is called through the base class name.
/// </summary>
public class Runtime : RuntimeWrapper {

	/// <summary>
	/// First argument to PSGameUtil.LogException in the Create methods below.
	/// </summary>
	private const string TAG = "Runtime";

	/// <summary>
	/// Defaults for the scalar getters below. Each getter overwrites its field whenever its key has
	/// a value, so after such a read the field no longer holds the default, even if the key is
	/// later emptied.
	/// </summary>
	private static int onlineInterval = 10;
	private static int botOnlinePercentage = 50;
    private static int bm_score_bucket = 5;
    private static int bm_game_score_bucket = 10;
    private static float botBingoMultiplier = 1.5f;
    /// <summary>
    /// Default for EasyRackCount, declared here with the other bot and bucket values but read only
    /// by that getter.
    /// </summary>
    private static int easyRackCount = 12;

    /// <summary>
    /// Convert.ToInt32 throws FormatException on non-numeric text and OverflowException outside the
    /// int range instead of falling back, so a malformed onlineInterval reaches the caller as an
    /// exception; the same holds for every getter below that uses Convert.ToInt32 or int.Parse.
    /// </summary>
    public static int OnlineInterval {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("onlineInterval");
			if (str != "") {
				onlineInterval = Convert.ToInt32 (str);
			}
			return onlineInterval;
		}
	}	

    /// <summary>
    /// Only the first '#'-separated piece is used, and empty pieces are dropped first, so "1.8#2"
    /// and "#1.8" both yield 1.8. float.TryParse follows the current culture's decimal separator
    /// and writes 0 into the field when the piece is not a number, and that 0 is then returned and
    /// kept.
    /// </summary>
    public static float BotBingoMultiplier
    {
        get
        {
            string str = RuntimeWrapper.GetRuntimeString("botBingoMultiplier");
            if (!string.IsNullOrEmpty(str))
            {
				string[] parts = str.Split(new[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
				float.TryParse(parts[0], out botBingoMultiplier);
            }
            return botBingoMultiplier;
        }
    }

    /// <summary>
    /// The whole value goes through Convert.ToInt32, so "50" works but "50#x" or "50.5" throws; an
    /// out-of-range number throws OverflowException rather than clamping.
    /// </summary>
    public static int BotOnlinePercentage {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("online_bots");
			if (str != "") {
				botOnlinePercentage = Convert.ToInt32 (str);
			}
			return botOnlinePercentage;
		}
	}

	/// <summary>
	/// bm_score_bucket and bm_game_score_bucket are separate keys with separate fields, so
	/// configuring one leaves the other at its own default of 5 or 10.
	/// </summary>
	public static int BmScoreBucket {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bm_score_bucket");
			if (str != "") {
				bm_score_bucket = Convert.ToInt32 (str);
			}
			return bm_score_bucket;
		}
	}

	public static int BmGameScoreBucket {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bm_game_score_bucket");
			if (str != "") {
				bm_game_score_bucket = Convert.ToInt32 (str);
			}
			return bm_game_score_bucket;
		}
	}

	/// <summary>
	/// Two ints per index, keyed 0 and 1; the getter below replaces entries by row position and can
	/// add keys beyond 1.
	/// </summary>
	private static Dictionary<int, int[]> bot_level_change = new Dictionary<int, int[]> {
		{ 0, new int[]{ 2, 2 } },
		{ 1, new int[]{ 2, 2 } },
	};

	/// <summary>
	/// Each ':' row becomes the entry at its position and holds the first two '#' values, so
	/// "3#1:2#4" gives {0:[3,1], 1:[2,4]}. Rows past the first two add new keys, and rows not
	/// supplied keep earlier values. A row with fewer than two values throws
	/// IndexOutOfRangeException after earlier rows were already stored. The same dictionary
	/// instance is returned on every read.
	/// </summary>
	public static Dictionary<int, int[]> Bot_level_change {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bot_level_change");
			if (str != "") {
				string[] parts1 = str.Split (new[]{ ':' } );

				int index = 0;
				foreach (string s in parts1) {
					string[] parts = s.Split (new[]{ '#' });
					bot_level_change [index] = new int[] {
						int.Parse (parts [0]),
						int.Parse (parts [1]) 
					};
					index += 1;
				}
			}
			return bot_level_change;
		}
	}

	/// <summary>
	/// Three ints per level, starting with the same numbers as bot_difficulty_tuning but updated
	/// from a different key.
	/// </summary>
	public static Dictionary<Game.LEVEL, int[]> bot_difficulty_tuning_control = new Dictionary<Game.LEVEL, int[]> {
		{ Game.LEVEL.LEVEL1, new int[]{ 60, 100, 10 } },
		{ Game.LEVEL.LEVEL2, new int[]{ 70, 120, 20 } },
		{ Game.LEVEL.LEVEL3, new int[]{ 70, 150, 40 } },
		{ Game.LEVEL.LEVEL4, new int[]{ 80, 170, 60 } },
		{ Game.LEVEL.LEVEL5, new int[]{ 80, 250, 80 } },
	};

	/// <summary>
	/// Row i is stored under (Game.LEVEL)i, so rows line up with LEVEL1 to LEVEL5 only as far as
	/// the enum's numeric values do; the first row always goes to whichever member has value 0. A
	/// row needs three '#' integers, as in "60#100#10", or int.Parse or the index throws, leaving
	/// the rows before it updated.
	/// </summary>
	public static Dictionary<Game.LEVEL, int[]> BotDifficultyTuningControl {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bot_difficulty_control");
			if (str != "") {
				string[] parts1 = str.Split (new[]{ ':' } );

				int index = 0;
				foreach (string s in parts1) {
					string[] parts = s.Split (new[]{ '#' });
					Game.LEVEL level = (Game.LEVEL)index;
					bot_difficulty_tuning_control [level] = new int[]{ 
						int.Parse (parts [0]), 
						int.Parse (parts [1]),
						int.Parse (parts [2])
					};
					index += 1;
				}
			}
			return bot_difficulty_tuning_control;
		}
	}

	/// <summary>
	/// Separate table from bot_difficulty_tuning_control with identical starting numbers, updated
	/// from bot_difficulty_var1 so the two can diverge.
	/// </summary>
	public static Dictionary<Game.LEVEL, int[]> bot_difficulty_tuning = new Dictionary<Game.LEVEL, int[]> {
		{ Game.LEVEL.LEVEL1, new int[]{ 60, 100, 10 } },
		{ Game.LEVEL.LEVEL2, new int[]{ 70, 120, 20 } },
		{ Game.LEVEL.LEVEL3, new int[]{ 70, 150, 40 } },
		{ Game.LEVEL.LEVEL4, new int[]{ 80, 170, 60 } },
		{ Game.LEVEL.LEVEL5, new int[]{ 80, 250, 80 } },
	};

	/// <summary>
	/// Parsed exactly like BotDifficultyTuningControl; only the key and the target dictionary
	/// differ.
	/// </summary>
	public static Dictionary<Game.LEVEL, int[]> BotDifficultyTuning {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bot_difficulty_var1");
			if (str != "") {
				string[] parts1 = str.Split (new[]{ ':' } );

				int index = 0;
				foreach (string s in parts1) {
					string[] parts = s.Split (new[]{ '#' });
					Game.LEVEL level = (Game.LEVEL)index;
					bot_difficulty_tuning [level] = new int[]{ 
						int.Parse (parts [0]), 
						int.Parse (parts [1]),
						int.Parse (parts [2])
					};
					index += 1;
				}
			}
			return bot_difficulty_tuning;
		}
	}	

	/// <summary>
	/// Two doubles per bot type; BOT_LONG starts at {120, 1440}, since 24 * 60 is 1440.
	/// </summary>
	public static Dictionary<MultiPlayerGame.BotGameType, double[]> botResponseRateControl = new Dictionary<MultiPlayerGame.BotGameType, double[]>{
		{ MultiPlayerGame.BotGameType.BOT_INSTANT, new double[]{ 0, 0 } },
		{ MultiPlayerGame.BotGameType.BOT_SHORT, new double[]{ 2, 5.5 } },
		{ MultiPlayerGame.BotGameType.BOT_LONG, new double[]{ 120, 24 * 60 } },
	};
	/// <summary>
	/// Expects at least three ':' rows in fixed order INSTANT, SHORT, LONG, each with two '#'
	/// doubles, so "0#0:3#6:60#720" sets SHORT to {3, 6} and LONG to {60, 720}. Rows after the
	/// third are ignored. With fewer rows or values the indexing throws, and any types assigned
	/// before that point keep their new arrays.
	/// </summary>
	public static Dictionary<MultiPlayerGame.BotGameType, double[]> BotResponseRateControl {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bot_resp_rate_control");
			if (str != "") {
				string[] parts1 = str.Split(new[] {':'});

				string[] parts = parts1[0].Split(new[] {'#'});
				botResponseRateControl[MultiPlayerGame.BotGameType.BOT_INSTANT] = new double[]{ 
					double.Parse(parts[0]), 
					double.Parse(parts[1])
				};

				parts = parts1[1].Split(new[] {'#'});
				botResponseRateControl[MultiPlayerGame.BotGameType.BOT_SHORT] = new double[]{ 
					double.Parse(parts[0]), 
					double.Parse(parts[1])
				};

				parts = parts1[2].Split(new[] {'#'});
				botResponseRateControl[MultiPlayerGame.BotGameType.BOT_LONG] = new double[]{ 
					double.Parse(parts[0]), 
					double.Parse(parts[1])
				};
			}
			return botResponseRateControl;
		}
	}

	/// <summary>
	/// Same shape and starting values as botResponseRateControl, filled from bot_resp_rate_var1 by
	/// the getter below.
	/// </summary>
	public static Dictionary<MultiPlayerGame.BotGameType, double[]> botResponseRate = new Dictionary<MultiPlayerGame.BotGameType, double[]>{
		{ MultiPlayerGame.BotGameType.BOT_INSTANT, new double[]{ 0, 0 } },
		{ MultiPlayerGame.BotGameType.BOT_SHORT, new double[]{ 2, 5.5 } },
		{ MultiPlayerGame.BotGameType.BOT_LONG, new double[]{ 120, 24 * 60 } },
	};
	public static Dictionary<MultiPlayerGame.BotGameType, double[]> BotResponseRate {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bot_resp_rate_var1");
			if (str != "") {
				string[] parts1 = str.Split(new[] {':'});

				string[] parts = parts1[0].Split(new[] {'#'});
				botResponseRate[MultiPlayerGame.BotGameType.BOT_INSTANT] = new double[]{ 
					double.Parse(parts[0]), 
					double.Parse(parts[1])
				};

				parts = parts1[1].Split(new[] {'#'});
				botResponseRate[MultiPlayerGame.BotGameType.BOT_SHORT] = new double[]{ 
					double.Parse(parts[0]), 
					double.Parse(parts[1])
				};

				parts = parts1[2].Split(new[] {'#'});
				botResponseRate[MultiPlayerGame.BotGameType.BOT_LONG] = new double[]{ 
					double.Parse(parts[0]), 
					double.Parse(parts[1])
				};
			}
			return botResponseRate;
		}
	}	

	/// <summary>
	/// Starting weights 50, 40 and 10 per bot type; the getter below does not check that configured
	/// weights add up to any total.
	/// </summary>
	public static Dictionary<MultiPlayerGame.BotGameType, int> botProbability = new Dictionary<MultiPlayerGame.BotGameType, int>{
		{ MultiPlayerGame.BotGameType.BOT_INSTANT, 50 },
		{ MultiPlayerGame.BotGameType.BOT_SHORT, 40 },
		{ MultiPlayerGame.BotGameType.BOT_LONG, 10 },
	};
	/// <summary>
	/// Rows are "NAME#weight" in any order and name the enum member as text, so
	/// "BOT_INSTANT#60:BOT_LONG#5" changes INSTANT to 60 and LONG to 5 while SHORT stays 40.
	/// Enum.TryParse is case-sensitive here; an unknown name leaves category at the enum's zero
	/// value, and that row's weight is stored under that member. A missing weight makes the index
	/// or int.Parse throw.
	/// </summary>
	public static Dictionary<MultiPlayerGame.BotGameType, int> BotProbability {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("Bot_category_prob");
			if (str != "") {
				string[] parts1 = str.Split(new[] {':'});
				foreach (string pp in parts1) {						
					string[] parts2 = pp.Split (new[]{ '#' });
					MultiPlayerGame.BotGameType category;
					Enum.TryParse<MultiPlayerGame.BotGameType>(parts2[0], out category);
					int prob = int.Parse(parts2[1]);
					if (botProbability.ContainsKey (category)) {
						botProbability [category] = prob;
					} else {
						botProbability.Add (category, prob);
					}
				}
			}
			return botProbability;
		}
	}

	private static int botTimeOutInMinutes = 4320; //3 days
	/// <summary>
	/// Parsed on each read like the other Convert.ToInt32 getters; the minutes value is used as
	/// given, with no range check.
	/// </summary>
	public static int BotTimeOutInMinutes {
		get {
			string str = RuntimeWrapper.GetRuntimeString("bot_timeout_in_minutes");
			if (str != "") {
				botTimeOutInMinutes = Convert.ToInt32(str);
			}
			return botTimeOutInMinutes;
		}
	}

	/// <summary>
	/// Builds a fresh JSON object holding keys sytezo_qc_ab_0 to sytezo_qc_ab_2. Any key missing from
	/// config is written as 0, so all three fields are always present.
	/// </summary>
	public static JSONObject SYTEZOQuestVersion
	{
	    get
	    {
	        JSONObject obj = new JSONObject();
	        for (int i = 0; i <= 2; i++)
	        {
	            string str = RuntimeWrapper.GetRuntimeString("sytezo_qc_ab_" + i);
	            if (str != "")
	            {
	                // int.Parse throws on non-numeric text, so one bad key stops the whole object
	                // from being built and returned.
	                obj.AddField("sytezo_qc_ab_" + i, int.Parse(str));
	            }
	            else
	            {
	                obj.AddField("sytezo_qc_ab_" + i, 0);
	            }
	        }

	        return obj;
	    }
	}


	private static int gameCompleteRewardWon = 15;
	/// <summary>
	/// gc_reward holds "won:loss", for example "20:8"; this getter takes the part before the first
	/// ':' and GameCompleteRewardLoss takes the part after it.
	/// </summary>
	public static int GameCompleteRewardWon {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("gc_reward");
			if (!string.IsNullOrEmpty (str)) {
				string strr = str;
				string[] s = strr.Split (':');
				gameCompleteRewardWon = Convert.ToInt32 (s [0]);
			}
			return gameCompleteRewardWon;
		}
	}

	private static int gameCompleteRewardLoss = 5;
	public static int GameCompleteRewardLoss {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("gc_reward");
			if (!string.IsNullOrEmpty (str)) {
				string strr = str;
				string[] s = strr.Split (':');
				// s[1] exists only when the value contains a ':', so a value like "20" updates the
				// won reward but makes this getter throw IndexOutOfRangeException.
				gameCompleteRewardLoss = Convert.ToInt32 (s [1]);
			}
			return gameCompleteRewardLoss;
		}
	}

	private static int specialIapCooldownInDays = 7;
	/// <summary>
	/// Cooldown read from special_iap_cooldown; IsNullOrEmpty means both null and empty text keep
	/// the current field value.
	/// </summary>
	public static int SpecailIapCooldownInDays {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("special_iap_cooldown");
			if (!string.IsNullOrEmpty(str)) {
				specialIapCooldownInDays = Convert.ToInt32 (str);
			}
			return specialIapCooldownInDays;
		}
	}
    /// <summary>
    /// Bot_game_count_limit and Bot_game_repeat are read independently; each getter replaces only
    /// its own field.
    /// </summary>
    private static int newBotGameRepeatCount = 4;
    public static int NewBotGameRepeatCount
    {
        get
        {
            string str = RuntimeWrapper.GetRuntimeString("Bot_game_count_limit");
            if (str != "")
            {
                newBotGameRepeatCount = Convert.ToInt32(str);
            }
            return newBotGameRepeatCount;
        }
    }    
    private static int newBotGameRepeatInterval = 48;
    public static int NewBotGameRepeatInterval
    {
        get
        {
            string str = RuntimeWrapper.GetRuntimeString("Bot_game_repeat");
            if (str != "")
            {
                newBotGameRepeatInterval = Convert.ToInt32(str);
            }
            return newBotGameRepeatInterval;
        }
    }

 	private static int motdRewardValue = 20;
	public static int MotdRewardValue {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("motd");
			if (!string.IsNullOrEmpty(str)) {
				// Int32.TryParse writes its out field even on failure, so text like "abc" or a
				// number beyond the int range stores 0, and later reads with an empty key return
				// that 0 until a valid number arrives; the same applies to every TryParse getter
				// below.
				Int32.TryParse (str, out motdRewardValue);
			}
			return motdRewardValue;
		}
	}

 	/// <summary>
 	/// Updates easyRackCount, the field declared near the top with the other defaults; non-numeric
 	/// text stores 0.
 	/// </summary>
 	public static int EasyRackCount {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("easy_rack_count");
			if (!string.IsNullOrEmpty(str)) {
				Int32.TryParse (str, out easyRackCount);
			}
			return easyRackCount;
		}
	}

	/// <summary>
	/// ads_unlock is "banner:interstitial", so "10:20" gives 10 here and 20 in
	/// InterstitialAdsUnlock. Empty entries are removed before indexing, so ":20" moves 20 into
	/// position 0 and the interstitial getter then has no second part.
	/// </summary>
	private static int bannerAdsUnlock = 15;
	public static int BannerAdsUnlock {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("ads_unlock");
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (parts [0], out bannerAdsUnlock);
			}
			return bannerAdsUnlock;
		}
	}

	/// <summary>
	/// Shares ads_unlock with BannerAdsUnlock and reads the second part, so a value with a single
	/// part throws IndexOutOfRangeException here.
	/// </summary>
	private static int interstitialAdsUnlock = 15;
	public static int InterstitialAdsUnlock {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("ads_unlock");
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (parts [1], out interstitialAdsUnlock);
			}
			return interstitialAdsUnlock;
		}
	}

	/// <summary>
	/// vsf is "video:static"; "3:1" gives 3 here and 1 in StaticInterstitialFrequency, with the
	/// same removal of empty entries as ads_unlock.
	/// </summary>
	private static int videoInterstitialFrequency = 2;
	public static int VideoInterstitialFrequency {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("vsf");
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (parts [0], out videoInterstitialFrequency);
			}
			return videoInterstitialFrequency;
		}
	}

	/// <summary>
	/// Reads the second part of vsf; a single-part value throws IndexOutOfRangeException here while
	/// VideoInterstitialFrequency still works.
	/// </summary>
	private static int staticInterstitialFrequency = 1;
	public static int StaticInterstitialFrequency {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("vsf");
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (parts [1], out staticInterstitialFrequency);
			}
			return staticInterstitialFrequency;
		}
	}

	/// <summary>
	/// Cohort labels used both as keys in the interstitial cooldown maps and as return values of
	/// GetUserCohortForInterstitialAds, so a label must stay identical in both places; the switch
	/// in FillInterstitialCohortCooldownMap assigns them to config positions 0 to 4 in this order.
	/// </summary>
	private static string INTERSTITIAL_COHORT_1 = "D0D1";
	private static string INTERSTITIAL_COHORT_2 = "D2_D7";
	private static string INTERSTITIAL_COHORT_3 = "D8_D30";
	private static string INTERSTITIAL_COHORT_4 = "D31_D120";
	private static string INTERSTITIAL_COHORT_5 = "D120+";

	/// <summary>
	/// Fallback texts for the two variants: the first ':' group holds five '#' turn counts and the
	/// second five time values, one per cohort in the order of the labels above.
	/// </summary>
	private static string interstitialCooldownVar1 = "1#1#1#1#1:120#120#120#120#120";
	private static string interstitialCooldownVar2 = "3#3#3#3#3:210#210#210#210#210";
	/// <summary>
	/// Empty until the first read of the matching Var property fills it; looked up by cohort label.
	/// </summary>
	private static Dictionary<string, KeyValuePair<int, int>> cohortLevelInterstitialCooldownMapVar1 = new Dictionary<string, KeyValuePair<int, int>>();
	private static Dictionary<string, KeyValuePair<int, int>> cohortLevelInterstitialCooldownMapVar2 = new Dictionary<string, KeyValuePair<int, int>>();

	/// <summary>
	/// A Key of -1 marks the map as not yet filled. After the first read the field holds a
	/// looked-up pair, so later reads skip the fill and config changes are not picked up; a
	/// configured turn count of -1 for the current cohort would make the next read fill again.
	/// </summary>
	private static KeyValuePair<int, int> interstitialCooldownTurnTimeKvpVar1 = new KeyValuePair<int, int>(-1, -1);
	public static KeyValuePair<int, int> InterstitialCooldownTurnTimeKvpVar1 {
		get {
			if (interstitialCooldownTurnTimeKvpVar1.Key == -1) {
				FillInterstitialCohortCooldownMap(1);
			}
			// The cohort is recomputed on every read, so the pair follows the player as days since
			// install grow. With the fallback text a player on day 10 falls in D8_D30 and gets (1,
			// 120); if the map has no entry for the cohort, the indexer throws
			// KeyNotFoundException.
			string cohort = GetUserCohortForInterstitialAds();
			interstitialCooldownTurnTimeKvpVar1 = cohortLevelInterstitialCooldownMapVar1[cohort];
			return interstitialCooldownTurnTimeKvpVar1;
		}
	}

	/// <summary>
	/// Same sentinel scheme as Var1, applied to the second map and inter_cooldown_var2.
	/// </summary>
	private static KeyValuePair<int, int> interstitialCooldownTurnTimeKvpVar2 = new KeyValuePair<int, int>(-1, -1);
	public static KeyValuePair<int, int> InterstitialCooldownTurnTimeKvpVar2 {
		get {
			if (interstitialCooldownTurnTimeKvpVar2.Key == -1) {
				FillInterstitialCohortCooldownMap(2);
			}
			string cohort = GetUserCohortForInterstitialAds();
			interstitialCooldownTurnTimeKvpVar2 = cohortLevelInterstitialCooldownMapVar2[cohort];
			return interstitialCooldownTurnTimeKvpVar2;
		}
	}

	/// <summary>
	/// Maps CalculateDaysSinceInstall onto five closed ranges: 0-1, 2-7, 8-30, 31-120 and 121
	/// upward. Day 7 gives D2_D7 and day 8 gives D8_D30. A negative day count matches no branch and
	/// keeps the initial D0D1.
	/// </summary>
	private static string GetUserCohortForInterstitialAds() {
		string userCohort = INTERSTITIAL_COHORT_1;
		int daysSinceInstall = Game.GameInstance.CalculateDaysSinceInstall();
		if (daysSinceInstall >= 0 && daysSinceInstall <= 1) {
			userCohort = INTERSTITIAL_COHORT_1;
		} else if (daysSinceInstall >= 2 && daysSinceInstall <= 7) {
			userCohort = INTERSTITIAL_COHORT_2;
		} else if (daysSinceInstall >= 8 && daysSinceInstall <= 30) {
			userCohort = INTERSTITIAL_COHORT_3;
		} else if (daysSinceInstall >= 31 && daysSinceInstall <= 120) {
			userCohort = INTERSTITIAL_COHORT_4;
		} else if (daysSinceInstall >= 121) {
			userCohort = INTERSTITIAL_COHORT_5;
		}
		return userCohort;
	}

	/// <summary>
	/// Only 1 and 2 are passed by the Var properties; each selects its own key and its own fallback
	/// text, and an empty key value falls back rather than failing.
	/// </summary>
	private static void FillInterstitialCohortCooldownMap(int expVar) {
		Dictionary<string, KeyValuePair<int, int>> cohortCooldownkvpMap = new Dictionary<string, KeyValuePair<int, int>> ();
		string runtimeStrName = "";
		if (expVar == 1) {
			runtimeStrName = "inter_cooldown_var1";
		} else if (expVar == 2) {
			runtimeStrName = "inter_cooldown_var2";
		}
		string runtimeStr = RuntimeWrapper.GetRuntimeString(runtimeStrName);
		if(string.IsNullOrEmpty(runtimeStr)) {
			if(expVar == 1) {
				runtimeStr = interstitialCooldownVar1;
			} else {
				runtimeStr = interstitialCooldownVar2;
			}
		}
		// The first group supplies turn counts and the second time values, paired by position;
		// "2#2#2#2#2:60#90#120#150#180" maps D2_D7 to (2, 90).
		string[] cooldownValuesStr = runtimeStr.Split(new string[]{":"}, StringSplitOptions.RemoveEmptyEntries);
		string[] turnCountStr = cooldownValuesStr[0].Split(new string[]{"#"}, StringSplitOptions.RemoveEmptyEntries);
		string[] seondsCountStr = cooldownValuesStr[1].Split(new string[]{"#"}, StringSplitOptions.RemoveEmptyEntries);
		// The loop length comes from the time group, so the turn group needs at least as many
		// entries or turnCountStr[i] throws. Unparseable numbers become 0. A sixth entry or later
		// matches no case, keeps the empty cohort string and is stored under that key, which no
		// cohort lookup asks for.
		for (int i = 0; i < seondsCountStr.Length; i++) {
			int index = i;
			int turnCount;
			Int32.TryParse(turnCountStr[i], out turnCount);
			int timeCount;
			Int32.TryParse(seondsCountStr[i], out timeCount);
			string cohort = "";
			switch (index) {
			case 0:
				cohort = INTERSTITIAL_COHORT_1;
				break;
			case 1:
				cohort = INTERSTITIAL_COHORT_2;
				break;
			case 2:
				cohort = INTERSTITIAL_COHORT_3;
				break;
			case 3:
				cohort = INTERSTITIAL_COHORT_4;
				break;
			case 4:
				cohort = INTERSTITIAL_COHORT_5;
				break;
			}
			KeyValuePair<int, int> kvp = new KeyValuePair<int, int>(turnCount, timeCount);
			cohortCooldownkvpMap[cohort] = kvp;
		}
		// The finished map is copied into the static field only at the end, so a throw during
		// parsing leaves the previous map in place.
		if (expVar == 1) {
			cohortLevelInterstitialCooldownMapVar1 = new Dictionary<string, KeyValuePair<int, int>> (cohortCooldownkvpMap);
		} else if (expVar == 2) {
			cohortLevelInterstitialCooldownMapVar2 = new Dictionary<string, KeyValuePair<int, int>> (cohortCooldownkvpMap);
		}
	}

	/// <summary>
	/// store_close_w2e is "flag:minCoins:cooldownHours"; "1:200:2" gives 1 here, 200 for
	/// W2EMinCoins and 2 for W2EPopupCooldownInHours.
	/// </summary>
	private static int w2ePayerFlag = 0;
	public static int W2EPayerFlag {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("store_close_w2e");
			if (!string.IsNullOrEmpty (str)) {
				string[] split = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (split [0], out w2ePayerFlag);
			}
			return w2ePayerFlag;
		}
	}

	private static int w2eMinCoins = 100;
	/// <summary>
	/// Second part of store_close_w2e; fewer than two parts, once empty ones are removed, throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static int W2EMinCoins {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("store_close_w2e");
			if (!string.IsNullOrEmpty (str)) {
				string[] split = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (split [1], out w2eMinCoins);
			}
			return w2eMinCoins;
		}
	}

	private static int w2ePopupCooldownInHours = 1;
	/// <summary>
	/// Third part of store_close_w2e; with only "1:200" configured this getter throws while the
	/// first two still parse.
	/// </summary>
	public static int W2EPopupCooldownInHours {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("store_close_w2e");
			if (!string.IsNullOrEmpty (str)) {
				string[] split = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (split [2], out w2ePopupCooldownInHours);
			}
			return w2ePopupCooldownInHours;
		}
	}

	/// <summary>
	/// w2e_reward is "payer:nonPayer", so "10:5" gives the default pair of 10 and 5.
	/// </summary>
	private static int w2eRewardForPayer = 10;
	public static int W2ERewardForPayer {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("w2e_reward");
			if (!string.IsNullOrEmpty (str)) {
				string[] split = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (split [0], out w2eRewardForPayer);
			}
			return w2eRewardForPayer;
		}
	}

	private static int w2eRewardForNonPayer = 5;
	/// <summary>
	/// Second part of w2e_reward; "10" alone updates the payer reward and makes this getter throw.
	/// </summary>
	public static int W2ERewardForNonPayer {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("w2e_reward");
			if (!string.IsNullOrEmpty (str)) {
				string[] split = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (split [1], out w2eRewardForNonPayer);
			}
			return w2eRewardForNonPayer;
		}
	}

	/// <summary>
	/// w2e_cooldown holds a payer group then a non-payer group, each
	/// "videos#resetHours#cooldownHours". With "1#2#3:4#5#6" this returns 1, the non-payer video
	/// count is 4, the payer reset time is 2 and the payer cooldown is 3.
	/// </summary>
	private static int w2eStoreScreenVideosCountForPayer = 1;
	public static int W2EStoreScreenVideosCountForPayer {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("w2e_cooldown");
			if (!string.IsNullOrEmpty (str)) {
				string[] split = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				string[] splitt = split [0].Split(new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (splitt [0], out w2eStoreScreenVideosCountForPayer);
			}
			return w2eStoreScreenVideosCountForPayer;
		}
	}

	/// <summary>
	/// First value of the non-payer group in w2e_cooldown; a value with no second ':' group throws
	/// here.
	/// </summary>
	private static int w2eStoreScreenVideosCountForNonPayer = 2;
	public static int W2EStoreScreenVideosCountForNonPayer {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("w2e_cooldown");
			if (!string.IsNullOrEmpty (str)) {
				string[] split = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				string[] splitt = split [1].Split(new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (splitt [0], out w2eStoreScreenVideosCountForNonPayer);
			}
			return w2eStoreScreenVideosCountForNonPayer;
		}
	}

	private static int w2eStoreScreenCountResetTimeForPayerInHours = 1;
	/// <summary>
	/// Second value of the payer group; a payer group with one value throws here.
	/// </summary>
	public static int W2EStoreScreenCountResetTimeForPayerInHours {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("w2e_cooldown");
			if (!string.IsNullOrEmpty (str)) {
				string[] split = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				string[] splitt = split [0].Split(new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (splitt [1], out w2eStoreScreenCountResetTimeForPayerInHours);
			}
			return w2eStoreScreenCountResetTimeForPayerInHours;
		}
	}

	private static int w2eStoreScreenCountResetTimeForNonPayerInHours = 1;
	public static int W2EStoreScreenCountResetTimeForNonPayerInHours {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("w2e_cooldown");
			if (!string.IsNullOrEmpty (str)) {
				string[] split = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				string[] splitt = split [1].Split(new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (splitt [1], out w2eStoreScreenCountResetTimeForNonPayerInHours);
			}
			return w2eStoreScreenCountResetTimeForNonPayerInHours;
		}
	}

	private static int w2eStoreScreenCooldownForPayerInHours = 1;
	/// <summary>
	/// Third value of the payer group; each of these getters splits the whole string again on every
	/// read.
	/// </summary>
	public static int W2EStoreScreenCooldownForPayerInHours {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("w2e_cooldown");
			if (!string.IsNullOrEmpty (str)) {
				string[] split = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				string[] splitt = split[0].Split(new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (splitt [2], out w2eStoreScreenCooldownForPayerInHours);
			}
			return w2eStoreScreenCooldownForPayerInHours;
		}
	}

	private static int w2eStoreScreenCooldownForNonPayerInHours = 1;
	public static int W2EStoreScreenCooldownForNonPayerInHours {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("w2e_cooldown");
			if (!string.IsNullOrEmpty (str)) {
				string[] split = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				string[] splitt = split [1].Split(new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (splitt [2], out w2eStoreScreenCooldownForPayerInHours);
			}
			return w2eStoreScreenCooldownForPayerInHours;
		}
	}

	private static int interstitialResetCooldown = 30;
	/// <summary>
	/// Single integer from timegap_inter; an empty key keeps the current value.
	/// </summary>
	public static int InterstitialResetCooldown {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("timegap_inter");
			if (!string.IsNullOrEmpty (str)) {
				Int32.TryParse (str, out interstitialResetCooldown);
			}
			return interstitialResetCooldown;
		}
	}

	private static int motdRefreshCooldownInHours = 6;
	/// <summary>
	/// Single integer from motd_2_assign, parsed with the same TryParse rule.
	/// </summary>
	public static int MotdRefreshCooldownInHours {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("motd_2_assign");
			if (!string.IsNullOrEmpty (str)) {
				Int32.TryParse (str, out motdRefreshCooldownInHours);
			}
			return motdRefreshCooldownInHours;
		}
	}

	/// <summary>
	/// -1 marks the cohort map as not yet filled, as with the interstitial pairs; after the first
	/// read the field holds a looked-up count and the fill is skipped, unless that count is itself
	/// -1.
	/// </summary>
	private static int gameOverScreenInstantBotStartCount = -1;
	public static int GameOverScreenInstantBotStartCount {
		get {
			if (gameOverScreenInstantBotStartCount == -1) {
				FillGameOverInstantBotStartCountMap();
			}
			// Looked up on each read by cohort, so the count changes as the player's install age
			// crosses a bracket; a cohort missing from the map throws KeyNotFoundException.
			string cohort = GetUserCohortForGameOverScreenInstantBotStartGames();
			gameOverScreenInstantBotStartCount = gameOverScreenInstantBotStartCountMap[cohort];
			return gameOverScreenInstantBotStartCount;
		}
	}

	/// <summary>
	/// Fallback for ibsc: five '$'-separated counts, one per cohort from D0D1 to D120+.
	/// </summary>
	private static string gameOverScreenInstantBotStartCountStr = "1$1$1$1$1";
	/// <summary>
	/// Same label texts as the interstitial cohorts, kept in separate fields; this map's keys and
	/// GetUserCohortForGameOverScreenInstantBotStartGames must use the same labels.
	/// </summary>
	private static string GAMEOVER_NEW_GAME_START_COHORT_1 = "D0D1";
	private static string GAMEOVER_NEW_GAME_START_COHORT_2 = "D2_D7";
	private static string GAMEOVER_NEW_GAME_START_COHORT_3 = "D8_D30";
	private static string GAMEOVER_NEW_GAME_START_COHORT_4 = "D31_D120";
	private static string GAMEOVER_NEW_GAME_START_COHORT_5 = "D120+";
	private static Dictionary<string, int> gameOverScreenInstantBotStartCountMap = new Dictionary<string, int>();
	/// <summary>
	/// Same day brackets as GetUserCohortForInterstitialAds: 0-1, 2-7, 8-30, 31-120 and 121 upward,
	/// with negative counts left at D0D1.
	/// </summary>
	private static string GetUserCohortForGameOverScreenInstantBotStartGames() {
		string userCohort = GAMEOVER_NEW_GAME_START_COHORT_1;
		int daysSinceInstall = Game.GameInstance.CalculateDaysSinceInstall();
		if (daysSinceInstall >= 0 && daysSinceInstall <= 1) {
			userCohort = GAMEOVER_NEW_GAME_START_COHORT_1;
		} else if (daysSinceInstall >= 2 && daysSinceInstall <= 7) {
			userCohort = GAMEOVER_NEW_GAME_START_COHORT_2;
		} else if (daysSinceInstall >= 8 && daysSinceInstall <= 30) {
			userCohort = GAMEOVER_NEW_GAME_START_COHORT_3;
		} else if (daysSinceInstall >= 31 && daysSinceInstall <= 120) {
			userCohort = GAMEOVER_NEW_GAME_START_COHORT_4;
		} else if (daysSinceInstall >= 121) {
			userCohort = GAMEOVER_NEW_GAME_START_COHORT_5;
		}
		return userCohort;
	}

	/// <summary>
	/// Clears and refills the shared map in place. With "0$1$2$2$3" a player on day 5 is in D2_D7
	/// and gets 1. Empty pieces are dropped, so "0$$1" puts 1 under D2_D7, and positions past the
	/// fifth go to the empty-string key.
	/// </summary>
	private static void FillGameOverInstantBotStartCountMap() {
		gameOverScreenInstantBotStartCountMap.Clear();
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("ibsc");
		if (string.IsNullOrEmpty (runtimeStr)) {
			runtimeStr = gameOverScreenInstantBotStartCountStr;
		}
		string[] cohortValuesStr = runtimeStr.Split(new string[]{"$"}, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < cohortValuesStr.Length; i++) {
			int index = i;
			int value;
			Int32.TryParse(cohortValuesStr[i], out value);
			string cohort = "";
			switch (index) {
			case 0:
				cohort = GAMEOVER_NEW_GAME_START_COHORT_1;
				break;
			case 1:
				cohort = GAMEOVER_NEW_GAME_START_COHORT_2;
				break;
			case 2:
				cohort = GAMEOVER_NEW_GAME_START_COHORT_3;
				break;
			case 3:
				cohort = GAMEOVER_NEW_GAME_START_COHORT_4;
				break;
			case 4:
				cohort = GAMEOVER_NEW_GAME_START_COHORT_5;
				break;
			}
			gameOverScreenInstantBotStartCountMap[cohort] = value;
		}
	}

	private static int maxGamesStartedInDay = 5;
	private static int maxGamesStartedInSession = 2;

	private static int movesPlayeLimitForEngagementOpt = 30;
	private static int maxRealGamesStartedForEngagementOpt = 1;

	private static int boosterCost = 200;
	/// <summary>
	/// booster_pricing is "cost#games", so "250#4" gives cost 250 and BoostedGamesCount 4; a value
	/// without '#' updates the cost but makes the count getter throw.
	/// </summary>
	public static int BoosterCost {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("booster_pricing");
			if (!string.IsNullOrEmpty (str)) {
				string strr = str;
				string[] s = str.Split(new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				boosterCost = Convert.ToInt32 (s [0]);
			}
			return boosterCost;
		}
	}

	private static int boostedGamesCount = 3;
	public static int BoostedGamesCount {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("booster_pricing");
			if (!string.IsNullOrEmpty (str)) {
				string strr = str;
				string[] s = str.Split(new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				boostedGamesCount = Convert.ToInt32 (s [1]);
			}
			return boostedGamesCount;
		}
	}

	private static int leaderBoardConfigVersion = 1;

	/// <summary>
	/// Only the part before the first ':' is read, so "2:x" gives version 2, and a non-numeric
	/// first part throws.
	/// </summary>
	public static int LeaderBoardConfigVersion
	{
	    get
	    {
	        string str = RuntimeWrapper.GetRuntimeString("leaderboard_config_version");
	        if (!string.IsNullOrEmpty(str))
	        {
	            string strr = str;
	            string[] s = strr.Split(':');
	            leaderBoardConfigVersion = Convert.ToInt32(s[0]);
            }

	        return leaderBoardConfigVersion;
	    }
	}

    private static string leaderboardRewardsTop3Ranks = "150#100#75";
    private static string leaderboardRewardsRemainingRanks = "50#30#20#0";

    private static int dailyQuestUnlockDay = 2;
    /// <summary>
    /// dqud and dqscr are single integers read with Convert.ToInt32, so unlike the TryParse getters
    /// a bad value throws instead of storing 0.
    /// </summary>
    public static int DailyQuestUnlockDay
    {
        get
        {
            string str = RuntimeWrapper.GetRuntimeString("dqud");
            if (!string.IsNullOrEmpty(str))
            {
                dailyQuestUnlockDay = Convert.ToInt32(str);
            }

            return dailyQuestUnlockDay;
        }
    }

    private static int dailyQuestStreakCompletionReward = 150;
    public static int DailyQuestStreakCompletionReward
    {
        get
        {
            string str = RuntimeWrapper.GetRuntimeString("dqscr");
            if (!string.IsNullOrEmpty(str))
            {
                dailyQuestStreakCompletionReward = Convert.ToInt32(str);
            }

            return dailyQuestStreakCompletionReward;
        }
    }

    private static int lbCoinRewardTier1 = 150;

	/// <summary>
	/// bingolb_rewardtop3 lists the rewards for tiers 1 to 3 as "t1#t2#t3", for example
	/// "150#100#75"; each tier getter takes its own position and throws if the list is shorter.
	/// </summary>
	public static int LbCoinRewardTier1 {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bingolb_rewardtop3");
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (parts [0], out lbCoinRewardTier1);
			}
			return lbCoinRewardTier1;
		}
	}

	private static int lbCoinRewardTier2 = 100;

	public static int LbCoinRewardTier2 {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bingolb_rewardtop3");
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (parts [1], out lbCoinRewardTier2);
			}
			return lbCoinRewardTier2;
		}
	}

    private static int lbCoinRewardTier3 = 75;

	public static int LbCoinRewardTier3 {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bingolb_rewardtop3");
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (parts [2], out lbCoinRewardTier3);
			}
			return lbCoinRewardTier3;
		}
	}

	private static int lbCoinRewardTier4 = 50;

	/// <summary>
	/// bingolb_reward lists tiers 4 to 7 as four '#' values, for example "50#30#20#0"; this getter
	/// reads position 0 and LbCoinRewardTier7 position 3.
	/// </summary>
	public static int LbCoinRewardTier4 {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bingolb_reward");
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (parts [0], out lbCoinRewardTier4);
			}
			return lbCoinRewardTier4;
		}
	}

	private static int lbCoinRewardTier5 = 30;

	public static int LbCoinRewardTier5 {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bingolb_reward");
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (parts [1], out lbCoinRewardTier5);
			}
			return lbCoinRewardTier5;
		}
	}

	private static int lbCoinRewardTier6 = 20;

	public static int LbCoinRewardTier6 {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bingolb_reward");
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (parts [2], out lbCoinRewardTier6);
			}
			return lbCoinRewardTier6;
		}
	}

    private static int lbCoinRewardTier7 = 0;

	public static int LbCoinRewardTier7 {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bingolb_reward");
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (parts [3], out lbCoinRewardTier7);
			}
			return lbCoinRewardTier7;
		}
	}

	private static int leaderboardUnlockGamesCount = 5;
	/// <summary>
	/// lb_unlockgc is "games#days"; "5#1" gives the defaults, with the days value read by
	/// LeaderboardUnlockDays.
	/// </summary>
	public static int LeaderboardUnlockGamesCount {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("lb_unlockgc");
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (parts [0], out leaderboardUnlockGamesCount);
			}
			return leaderboardUnlockGamesCount;
		}
	}

	private static int leaderboardUnlockDays = 1;
	/// <summary>
	/// Second value of lb_unlockgc; a value with one number throws here.
	/// </summary>
	public static int LeaderboardUnlockDays {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("lb_unlockgc");
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
				Int32.TryParse (parts [1], out leaderboardUnlockDays);
			}
			return leaderboardUnlockDays;
		}
	}

	private static bool showLbPopupsOnGameboard = true;
	/// <summary>
	/// Only 1 and 0 change the flag. Text that is not a number also parses to 0 and turns it off,
	/// while any other number such as 2 leaves the previous value.
	/// </summary>
	public static bool ShowLeaderboardPopupsOnGameboard {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("lb_gb_popcontrol");
			if (!string.IsNullOrEmpty (str)) {
				int val = 0;
				Int32.TryParse (str, out val);
				if (val == 1) {
					showLbPopupsOnGameboard = true;
				} else if (val == 0) {
					showLbPopupsOnGameboard = false;
				}
			}
			return showLbPopupsOnGameboard;
		}
	}

	/// <summary>
	/// Four (lower, upper) pairs stored flat: 0-10, 11-30, 31-60, and 60 paired with -1.
	/// </summary>
	private static int[] bmAssignBuckets = new int[] { 0, 10, 11, 30, 31, 60, 60, -1 };
	/// <summary>
	/// Each ':' group with at least two '#' values overwrites the next pair, so "0#5:6#20" yields
	/// [0,5,6,20,31,60,60,-1]. Groups with fewer values are skipped without using a slot, and more
	/// than four usable groups run past the eight slots and throw IndexOutOfRangeException. The
	/// shared array is returned, so changes a caller makes to it persist.
	/// </summary>
	public static int[] BmAssignBuckets {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bm_assign_buckets");
			int counter = 0;
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string s in parts) {
					string[] values = s.Split (new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
					int lowerBound = 0;
					int upperBound = 0;
					if (values.Length > 1) {
						Int32.TryParse (values [0], out lowerBound);
						Int32.TryParse (values [1], out upperBound);
						bmAssignBuckets [counter] = lowerBound;
						bmAssignBuckets [counter + 1] = upperBound;
						counter += 2;
					}
				}	
			}
			return bmAssignBuckets;
		}
	}

	/// <summary>
	/// Four (bestMatch, restMatch) pairs in the same flat layout as bmAssignBuckets.
	/// </summary>
	private static int[] bmAssignPerc = new int[] { 70, 30, 50, 50, 30, 70, 10, 90 };
	/// <summary>
	/// Filled like BmAssignBuckets, so "80#20" changes only the first pair, giving
	/// [80,20,50,50,30,70,10,90].
	/// </summary>
	public static int[] BmAssignPercentage {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bm_assign_perc");
			int counter = 0;
			if (!string.IsNullOrEmpty (str)) {
				string[] parts = str.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string s in parts) {
					string[] values = s.Split (new string[]{ "#" }, StringSplitOptions.RemoveEmptyEntries);
					int bestMatch = 0;
					int restMatch = 0;
					if (values.Length > 1) {
						Int32.TryParse (values [0], out bestMatch);
						Int32.TryParse (values [1], out restMatch);
						bmAssignPerc [counter] = bestMatch;
						bmAssignPerc [counter + 1] = restMatch;
						counter += 2;
					}
				}
			}
			return bmAssignPerc;
		}
	}

	private static bool shouldHitDummyEndPoint = true;
	/// <summary>
	/// Any value other than 1, including text that is not a number, turns this off; only an empty
	/// key keeps the current value.
	/// </summary>
	public static bool ShouldHitDummyEndPoint {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("dummyEndPointEnabled");
			if (!string.IsNullOrEmpty (str)) {
				int val = 0;
				Int32.TryParse (str, out val);
				if (val == 1) {
					shouldHitDummyEndPoint = true;
				} else {
					shouldHitDummyEndPoint = false;
				}
			}
			return shouldHitDummyEndPoint;
		}
	}

	/// <summary>
	/// Fallback for iap_opt_1, in the ':' group layout that FillIAPSpecialPackageRuntimes reads.
	/// </summary>
	private static string iapOptV1 = "2#7#7:24#24#24:7#7#7:3:1#2#3";
	/// <summary>
	/// Per-tier details filled on demand by the two getters below; an empty map is treated as not
	/// yet loaded.
	/// </summary>
	private static Dictionary<SpecialIAPPackageTiers, SpecialIAPPackageDetails> specialIAPPackRuntimesMap = new Dictionary<SpecialIAPPackageTiers, SpecialIAPPackageDetails>();
	public static Dictionary<SpecialIAPPackageTiers, SpecialIAPPackageDetails> SpecialIAPPackageDetails {
		get {
			// While the map stays empty, every read of this or
			// SpecialIAPPackageOverallCooldownDays parses the config again.
			if (specialIAPPackRuntimesMap.Count == 0) {
					FillIAPSpecialPackageRuntimes();
			}
			return specialIAPPackRuntimesMap;
		}
	}

	private static int bestMatchLifetimeMoves = 100;
	/// <summary>
	/// Convert.ToInt32 on each read of bm_lifetime_moves; the != "" test lets any non-empty text
	/// through to the conversion.
	/// </summary>
	public static int BestMatchLifetimeMoves {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("bm_lifetime_moves");
			if (str != "") {
				bestMatchLifetimeMoves = Convert.ToInt32 (str);
			}
			return bestMatchLifetimeMoves;
		}
	}

	private static int overallSpecialIAPPackageCooldownDays = 3;
	public static int SpecialIAPPackageOverallCooldownDays {
		get {
			// Reading this also triggers the tier fill, because the overall cooldown is parsed by
			// the same method, from group 3.
			if (specialIAPPackRuntimesMap.Count == 0) {
				FillIAPSpecialPackageRuntimes();
			}
			return overallSpecialIAPPackageCooldownDays;
		}
	}

	/// <summary>
	/// Group 3 is read as the overall cooldown before any checks, so at least four groups are
	/// needed. The tier map is filled only when at least six groups exist and groups 0, 1, 2, 4 and
	/// 5 are non-empty. Groups 0, 1, 2 and 4 are '#' lists read by position; group 5 is one number
	/// shared by every tier.
	/// </summary>
	private static void FillIAPSpecialPackageRuntimes() {
		string iapOptRuntime = RuntimeWrapper.GetRuntimeString("iap_opt_1");
		if (string.IsNullOrEmpty(iapOptRuntime)) {
			iapOptRuntime = iapOptV1;
		}
		string[] runtimeArray = iapOptRuntime.Split(new string[]{":"}, StringSplitOptions.RemoveEmptyEntries);
		Int32.TryParse(runtimeArray[3], out overallSpecialIAPPackageCooldownDays);
		if (runtimeArray.Length >= 6
			&& !string.IsNullOrEmpty(runtimeArray[0])
			&& !string.IsNullOrEmpty(runtimeArray[1])
			&& !string.IsNullOrEmpty(runtimeArray[2])
			&& !string.IsNullOrEmpty(runtimeArray[4])
			&& !string.IsNullOrEmpty(runtimeArray[5])) {

			string[] iapTimerCountsStr = runtimeArray[0].Split(new string[]{"#"}, StringSplitOptions.RemoveEmptyEntries);
			string[] offerValuesStr = runtimeArray[1].Split(new string[]{"#"}, StringSplitOptions.RemoveEmptyEntries);
			string[] coolDownDaysStr = runtimeArray[2].Split(new string[]{"#"}, StringSplitOptions.RemoveEmptyEntries);
			string[] coinsStr = runtimeArray[4].Split(new string[]{"#"}, StringSplitOptions.RemoveEmptyEntries);
			string minimumDaysToShowIAPStr = runtimeArray[5];
			Array SIAPTArray = Enum.GetValues(typeof(SpecialIAPPackageTiers));
			int tierCount = SIAPTArray.Length;
			// Tier i+1 receives element i of each list, so "2#7:24#48:7#7:3:100#200:1" gives tier
			// 1 (2, 24, 7, 100, 1) and tier 2 (7, 48, 7, 200, 1), with overall cooldown 3. The
			// timer list sets the count, so shorter lists in the other groups throw. Entries
			// beyond the number of enum members are logged and dropped.
			for (int i = 0; i < iapTimerCountsStr.Length; i++) {
				if (i >= tierCount) {
					PSGameUtil.LoggerError ("Runtime", "FillIAPSpecialPackageRuntimes", "More runtimes provided for special IAP packages than the number of defined special IAP packages!");
					break;
				}
				int iapTimerCount;
				Int32.TryParse(iapTimerCountsStr[i], out iapTimerCount);
				int offerValue;
				Int32.TryParse(offerValuesStr[i], out offerValue);
				int coolDownDays;
				Int32.TryParse(coolDownDaysStr[i], out coolDownDays);
				int coins;
				Int32.TryParse(coinsStr[i], out coins);
				int minimumDaysToShowIAP;
				Int32.TryParse(minimumDaysToShowIAPStr, out minimumDaysToShowIAP);
				// Casting i + 1 means the first list entry goes to the enum member with value 1.
				SpecialIAPPackageTiers tier = (SpecialIAPPackageTiers)(i + 1);
				SpecialIAPPackageDetails speicalPackageDetails = new SpecialIAPPackageDetails(tier, iapTimerCount, offerValue, coolDownDays, coins, minimumDaysToShowIAP);
				// Add would throw on a repeated tier; within one fill each i gives a distinct
				// tier, and the method only runs while the map is empty.
				specialIAPPackRuntimesMap.Add(tier, speicalPackageDetails);
			}
		}
	}

	private static int opponentWordFormedAnimationCooldownInMinutes = 30;
	/// <summary>
	/// Minutes value from Opp_turn_anim_cd; non-numeric text stores 0.
	/// </summary>
	public static int OpponentWordPlayedAnimationCooldownInMinutes {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("Opp_turn_anim_cd");
			if (!string.IsNullOrEmpty (str)) {
				Int32.TryParse (str, out opponentWordFormedAnimationCooldownInMinutes);
			}
			return opponentWordFormedAnimationCooldownInMinutes;
		}
	}

	private static int carouselScreenSwitches = 3;
	/// <summary>
	/// Count from Carousel_screen_switch, with the same TryParse rule.
	/// </summary>
	public static int CarouselScreenSwitches {
		get {
			string str = RuntimeWrapper.GetRuntimeString("Carousel_screen_switch");
			if (!string.IsNullOrEmpty(str)) {
				Int32.TryParse(str, out carouselScreenSwitches);
			}
			return carouselScreenSwitches;
		}
	}

	/// <summary>
	/// Backing fields for the values LoadRuntimes builds; until it runs each holds its initial
	/// state, and the getters below return these fields without parsing anything.
	/// </summary>
	private static ATTFrameworkRuntime _attFrameworkRuntime;
	private static FacebookAudienceNetworkATERuntime _facebookAudienceNetworkAteRuntime;
	private static MotdBucketCountRuntime _motdBucketCountRuntime;
	private static MotdRealPlayerFetchRuntime _motdRealPlayerFetchRuntime;
	private static SoloSeriesLevelByMovesBucketRuntime _soloSeriesLevelByMovesBucketRuntime;
	private static SoloSeriesRuntime _soloSeriesRuntime;
	/// <summary>
	/// Updated entry by entry on success but replaced by a new dictionary when defaults apply, so a
	/// reference obtained earlier stops seeing later updates after a fallback.
	/// </summary>
	private static Dictionary<Game.LEVEL, SoloSeriesDifficulty> _soloSeriesDifficultyTuning = new Dictionary<Game.LEVEL, SoloSeriesDifficulty>();
	private static BoosterOptimisation _boosterOptimisationRuntime;
	private static W2EOptimisation _w2EOptimisationRuntime;
	private static W2EBoosters _w2EBoostersRuntime;
	private static RetentionNotifsIntervals _retentionNotifsIntervals;
	private static MiniStoreScreenRuntime _miniStoreScreenRuntime;
	/// <summary>
	/// Keyed by row position from swap_pricing, with the same replace-on-default behaviour as
	/// _soloSeriesDifficultyTuning.
	/// </summary>
	private static Dictionary<int, SwapPricing> _swapPricing = new Dictionary<int, SwapPricing>();
	private static ScorePromptsTimingsNew _scorePromptsTimingsNew;
	private static BotTuningRuntimeData _botTuningData;
	private static ForceUpgrade _forceUpgrade;
	private static BotResponseRate _retentionBotResponseRate;
	private static BotResponseThreshold _botResponseThreshold;
	private static RetentionBotInstantResponse _retentionBotInstantResponse;
	private static MotdRefreshTime _motdRefreshTime;
	private static MotdMoves _motdMoves;
	private static MotdBucketCountNew _motdBucketCountNew;
	private static PlayYourMoveTracking _playYourMoveTracking;
	private static FriendsTracking _friendsTracking;
	private static ChatPushNotifInterval _chatPushNotifInterval;
	private static ChatPresetPromptAutoDismissInterval _chatPresetPromptAutoDismissInterval;
	/// <summary>
	/// Keyed 0 and 1; replaced by CreateYourMoveGameAutoStartRuntime when ym_auto has a value,
	/// otherwise filled in place.
	/// </summary>
	private static Dictionary<int, YourMoveAutoStartGameOptimisation> _yourMoveAutoStart = new Dictionary<int, YourMoveAutoStartGameOptimisation>();
	private static TurnNotifCooldown _turnNotifCooldown;
	private static UnlimitedSwapsTimer _unlimitedSwapsTimer;
	private static UnlimitedSwapsUnlockDays _unlimitedSwapsUnlockDays;
	private static DailyBonusUnlockSeconds _dailyBonusUnlockSeconds;
	private static UnlimitedSwapsUnlockMoves _unlimitedSwapsUnlockMoves;
	private static DlrW2EToggleV1 _dlrW2EToggleV1;
	private static DlrW2EToggleV2 _dlrW2EToggleV2;
	private static IronSourceSegmentNames _ironSourceSegmentNames;

	/// <summary>
	/// These getters do not parse; they expose what LoadRuntimes last stored.
	/// </summary>
	public static SoloSeriesLevelByMovesBucketRuntime SoloSeriesLevelByMovesBucketRuntime {
		get {
			return _soloSeriesLevelByMovesBucketRuntime;
		}
	}

	public static SoloSeriesRuntime SoloSeriesRuntime {
		get {
			return _soloSeriesRuntime;
		}
	}

	public static Dictionary<Game.LEVEL, SoloSeriesDifficulty> SoloSeriesDifficultyTuning {
		get {
			return _soloSeriesDifficultyTuning;
		}
	}	

	private static int gamesToPlayBeforeW2EShown = 2;
	/// <summary>
	/// Parsed from gamesToPlayBeforeW2EShown on every access through Convert.ToInt32, unlike the
	/// W2E runtimes that LoadRuntimes builds once.
	/// </summary>
	public static int GamesToPlayBeforeW2EShown {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("gamesToPlayBeforeW2EShown");
			if (str != "") {
				gamesToPlayBeforeW2EShown = Convert.ToInt32 (str);
			}
			return gamesToPlayBeforeW2EShown;
		}
	}	

	private static int gameDataSyncTracking = 1;
	/// <summary>
	/// game_data_sync_tracking parsed as an integer on each read; the default is 1.
	/// </summary>
	public static int GameDataSyncTracking {
		get {
			string str = RuntimeWrapper.GetRuntimeString ("game_data_sync_tracking");
			if (str != "") {
				gameDataSyncTracking = Convert.ToInt32 (str);
			}
			return gameDataSyncTracking;
		}
	}

	public static BoosterOptimisation BoosterOptimisationRuntime {
		get { 
			return _boosterOptimisationRuntime;
		}
	}

	public static W2EBoosters W2EBoostersRuntime {
		get { 
			return _w2EBoostersRuntime;
		}
	}

	public static W2EOptimisation W2EOptimisationRuntime {
		get { 
			return _w2EOptimisationRuntime;
		}
	}

	public static BotTuningRuntimeData BotTuningRuntime {
		get {
			return _botTuningData;
		}
	}

	/// <summary>
	/// Lists filled by CreateCompetitiveMultiPlayerGameTuningRuntime, which adds rows through these
	/// getters, so they must return the live fields.
	/// </summary>
	public static List<MultiPlayerGameTuning> WinObjects {
		get	{
			return _winObjects;
		}
	}

	public static List<MultiPlayerGameTuning> LoseObjects {
		get	{
			return _loseObjects;
		}
	}

	/// <summary>
	/// Stays null until CreateGhostTilesNewRuntime runs with a non-empty ghost_letter_prompt_new;
	/// with an empty key callers receive null.
	/// </summary>
	public static List<float> GhostLetterDurationNew {
		get {
			return _ghostLetterDurationsNew;
		}
	}
	 
	public static ATTFrameworkRuntime AttFrameworkRuntime {
		get {
			return _attFrameworkRuntime;
		}
	}

	public static FacebookAudienceNetworkATERuntime FacebookAudienceNetworkAteRuntime {
		get {
			return _facebookAudienceNetworkAteRuntime;
		}
	}

	public static MotdBucketCountRuntime MotdBucketCountRuntime {
		get {
			return _motdBucketCountRuntime;
		}
	}

	public static RetentionNotifsIntervals RetentionNotifsIntervals {
		get {
			return _retentionNotifsIntervals;
		}
	}

	public static MiniStoreScreenRuntime MiniStoreScreenRuntime {
		get {
			return _miniStoreScreenRuntime;
		}
	}

	/// <summary>
	/// Keyed by the row position of swap_pricing; after a fallback this returns a different
	/// dictionary instance than before.
	/// </summary>
	public static Dictionary<int, SwapPricing> SwapPricing {
		get {
			return _swapPricing;
		}
	}

	public static ScorePromptsTimingsNew ScorePromptsTimingsNew {
		get {
			return _scorePromptsTimingsNew;
		}
	}

	public static ForceUpgrade ForceUpgrade {
		get {
			return _forceUpgrade;
		}
	}

	public static BotResponseRate RetentionBotResponseRate {
		get {
			return _retentionBotResponseRate;
		}
	}

	/// <summary>
	/// Keys 2 and 3, each a two-element list updated in place by
	/// CreateBotCategoryProbablityRuntime.
	/// </summary>
	public static Dictionary<int, List<int>> BotCategoryProbablity {
		get {
			return _botCategoryProbablity;
		}
	}

	public static BotResponseThreshold BotResponseThreshold {
		get {
			return _botResponseThreshold;
		}
	}

	public static RetentionBotInstantResponse RetentionBotInstantResponse {
		get {
			return _retentionBotInstantResponse;
		}
	}

	public static MotdRefreshTime MotdRefreshTime {
		get {
			return _motdRefreshTime;
		}
	}

	public static MotdMoves MotdMoves {
		get {
			return _motdMoves;
		}
	}

	public static MotdBucketCountNew MotdBucketCountNew {
		get {
			return _motdBucketCountNew;
		}
	}

	public static MotdRealPlayerFetchRuntime MotdRealPlayerFetchRuntime {
		get { 
			return _motdRealPlayerFetchRuntime;
		}
	}

	public static PlayYourMoveTracking PlayYourMoveTracking {
		get {
			return _playYourMoveTracking;
		}
	}

	public static FriendsTracking FriendsTracking {
		get {
			return _friendsTracking;
		}
	}

	public static ChatPushNotifInterval ChatPushNotifInterval {
		get {
			return _chatPushNotifInterval;
		}
	}

	public static ChatPresetPromptAutoDismissInterval ChatPresetPromptAutoDismissInterval {
		get {
			return _chatPresetPromptAutoDismissInterval;
		}
	}

	/// <summary>
	/// Empty until CreateSoloUnlockConditions runs; afterwards keyed by row position.
	/// </summary>
	private static Dictionary<int, SoloUnlockConditions> _soloUnlockCondition = new Dictionary<int, SoloUnlockConditions>{};
	public static Dictionary<int, SoloUnlockConditions> SoloUnlockCondition {
		get {
			return _soloUnlockCondition;
		}
	}

	public static Dictionary<int, YourMoveAutoStartGameOptimisation> YourMoveAutoStartGameOptimisationsRuntimes {
		get {
			return _yourMoveAutoStart;
		}
	}

	public static TurnNotifCooldown TurnNotifCooldown {
		get {
			return _turnNotifCooldown;
		}
	}

	/// <summary>
	/// Keys 1 and 2, rebuilt by CreateDailyBonusRuntimes from dailyBonus_default_coins and
	/// dailyBonus_coins respectively.
	/// </summary>
	private static Dictionary<int, DailyBonusOverrideValues> _dailyBonusRuntimeValues = new Dictionary<int,DailyBonusOverrideValues>();
	public static Dictionary<int, DailyBonusOverrideValues> DailyBonusRuntimeValues {
		get {
			return _dailyBonusRuntimeValues;
		}
	}

	public static UnlimitedSwapsTimer UnlimitedSwapsTimer {
		get {
			return _unlimitedSwapsTimer;
		}
	}

	public static UnlimitedSwapsUnlockDays UnlimitedSwapsUnlockDays {
		get {
			return _unlimitedSwapsUnlockDays;
		}
	}

	public static DailyBonusUnlockSeconds DailyBonusUnlockSeconds {
		get {
			return _dailyBonusUnlockSeconds;
		}
	}

	public static UnlimitedSwapsUnlockMoves UnlimitedSwapsUnlockMoves {
		get {
			return _unlimitedSwapsUnlockMoves;
		}
	}

	public static DlrW2EToggleV1 DlrW2EToggleV1 {
		get {
			return _dlrW2EToggleV1;
		}
	}

	public static DlrW2EToggleV2 DlrW2EToggleV2 {
		get {
			return _dlrW2EToggleV2;
		}
	}

	public static IronSourceSegmentNames IronSourceSegmentNames {
		get {
			return _ironSourceSegmentNames;
		}
	}

	/// <summary>
	/// Runs every Create method once; each reads its own key and writes only its own fields, so no
	/// call feeds its result into another. An exception escaping a Create method stops the ones
	/// after it, and CreateYourMoveGameAutoStartRuntime rethrows its parse errors.
	/// </summary>
	public static void LoadRuntimes() {
		CreateATTFrameworkRuntime ();
		CreateFacebookAudienceNetworkATERuntime ();
		CreateMotdBucketCountRuntime ();
		CreateMotdRealPlayerFetchRuntime();
		CreateSoloSeriesLevelByMovesBucket ();
		CreateSoloSeriesRuntime ();
		CreateSoloSeriesBotDifficultyTuningRuntime ();
		CreateBoosterOptimisationRuntime();
		CreateW2EBoostersRuntime();
		CreateW2EOptimisationRuntime();
		CreateRetentionNotifRuntime ();
		CreateSwapOptimizationRuntime();
		CreateMiniStoreScreenRuntime();
		CreateScorePromptsTiminigsNewRuntime();
		CreateBotTuningRuntime ();
		CreateCompetitiveMultiPlayerGameTuningRuntime ();
		CreateGhostTilesNewRuntime ();
		CreateSoloUnlockConditions ();
		CreateForceUpgradeRuntime ();
		CreateBotResponseRateRuntime ();
		CreateBotCategoryProbablityRuntime ();
		CreateBotResponseThresholdRuntime ();
		CreateRetentionBotInstantResponseRuntime ();
		CreateMotdNewRuntimes ();
		CreateYourMoveGameAutoStartRuntime ();
		CreateDailyBonusRuntimes ();
		CreateDBUnlockNotifRutime ();
		CreateDlrW2EToggleV1Runtime();
		CreateDlrW2EToggleV2Runtime();
		CreateIronSourceSegmentNamesRuntime();
		CreateUnlimitedSwapsTimerRuntime ();
		CreateUnlimitedSwapsUnlockRuntime ();
		CreateUnlimitedSwapsUnlockMovesRuntime();
		CreatePlayYourMoveTrackingRuntime ();
		CreateFriendsTrackingRuntime();
		CreateTurnNotifRuntime ();
		CreateChatPushNotifIntervalRuntime();
		CreateChatPresetPromptAutoDismissRuntime();
	}

	/// <summary>
	/// Expects "daily#list:milestone#list:multiplier:bonusAward"; "10#20#30:100#200:2:50" gives
	/// rewards [10,20,30], milestones [100,200], multiplier 2 and bonusAward 50. Empty text returns
	/// a new object with its fields untouched, and any malformed part throws to the caller.
	/// </summary>
	private static DailyBonusOverrideValues FetchDailyBonusOverrideValues(string runtimeStr) {
		DailyBonusOverrideValues result = new DailyBonusOverrideValues();
		if (!String.IsNullOrEmpty(runtimeStr)) {
			string[] parts = runtimeStr.Split(new[]{':'});
			result.dailyBonusRewards = Array.ConvertAll (parts [0].Split (new[]{ '#' }), s => int.Parse (s));
			result.monthlyMileStoneRewards = Array.ConvertAll (parts [1].Split (new[]{ '#' }), s => int.Parse (s));
			result.multiplier = int.Parse (parts [2]);
			result.bonusAward = int.Parse (parts [3]);
		}
		return result;
	}

	/// <summary>
	/// A new dictionary is built on each call. If parsing for key 1 throws, key 2 is never
	/// attempted, and a failure on key 2 keeps key 1; the method logs and returns with whatever was
	/// added.
	/// </summary>
	private static void CreateDailyBonusRuntimes() {
		_dailyBonusRuntimeValues = new Dictionary<int, DailyBonusOverrideValues> ();
		try {
			_dailyBonusRuntimeValues.Add 
			(
			 	1,
				FetchDailyBonusOverrideValues (RuntimeWrapper.GetRuntimeString ("dailyBonus_default_coins"))
			);
			_dailyBonusRuntimeValues.Add
			(
				2,
				FetchDailyBonusOverrideValues (RuntimeWrapper.GetRuntimeString ("dailyBonus_coins"))
			);
		} catch (System.Exception ex) {
			PSGameUtil.LogException (TAG, "CreateDailyBonusRuntimes", "Exception while parsing daily bonus runtime : ", ex);
			return;
		}
	}

	/// <summary>
	/// Rows "a#b#c" go to keys 0, 1 and so on by position into the existing dictionary, so keys
	/// from an earlier load beyond the current row count remain. A parse error discards everything
	/// by swapping in a new two-entry default map.
	/// </summary>
	private static void CreateSoloUnlockConditions() {
        string strVal = RuntimeWrapper.GetRuntimeString("solo_unlock_conditions");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty(strVal)) {
			mustPopulateDefault = true;
		} else {
			try {
				string[] parts1 = strVal.Split(new[] {':'});

				int index = 0;
				foreach (string s in parts1)
				{
					string[] parts = s.Split(new[] {'#'});
		            _soloUnlockCondition[index] = new SoloUnlockConditions(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
		            index += 1;
		        }
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateSoloUnlockConditions", "Exception while parsing Solo unlock conditions : " + strVal, ex);
				mustPopulateDefault = true;
			}
		}
		if (mustPopulateDefault) {
	        Dictionary<int, SoloUnlockConditions> tempSoloUnlockMap = new Dictionary<int, SoloUnlockConditions>();
	        tempSoloUnlockMap.Add(0, new SoloUnlockConditions(50, 12, 0));
	        tempSoloUnlockMap.Add(1, new SoloUnlockConditions(10, 3, 0));
	        _soloUnlockCondition = tempSoloUnlockMap;	
		}
    }

    private static List<float> _ghostLetterDurationsNew = null;
    /// <summary>
    /// Only the first ':' group is used, as '#' floats, so "1.5#3#4.5:9" gives [1.5, 3, 4.5]. An
    /// empty key changes nothing, a parse error replaces the list with 2, 4, 6, 6, and a value made
    /// only of ':' leaves an empty list.
    /// </summary>
    private static void CreateGhostTilesNewRuntime()
    {
        string strVal = RuntimeWrapper.GetRuntimeString("ghost_letter_prompt_new");
        if (!string.IsNullOrEmpty(strVal)) {
			bool mustPopulateDefault = false;
			try {
				_ghostLetterDurationsNew = new List<float>();
	            string[] parts1 = strVal.Split(new[] {':'},
	                StringSplitOptions.RemoveEmptyEntries);
	            if (parts1.Length != 0)
	            {
	                string[] parts = parts1[0].Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);
	                foreach (string val in parts) {
						_ghostLetterDurationsNew.Add(float.Parse(val));
					}
	            }
			} catch (System.Exception ex) {
				mustPopulateDefault = true;
				PSGameUtil.LogException (TAG, "CreateGhostTilesNewRuntime", "Exception while parsing ghost tile runtime : " + strVal, ex);
			}   
			if (mustPopulateDefault) {
				_ghostLetterDurationsNew = new List<float>();
				_ghostLetterDurationsNew.Add(2f);
				_ghostLetterDurationsNew.Add(4f);
				_ghostLetterDurationsNew.Add(6f);
				_ghostLetterDurationsNew.Add(6f);
			}
        }
    }

    private static List<MultiPlayerGameTuning> _winObjects = new List<MultiPlayerGameTuning>();
    private static List<MultiPlayerGameTuning> _loseObjects = new List<MultiPlayerGameTuning>();
    /// <summary>
    /// Each ':' row is passed whole, label included, to
    /// MultiPlayerGameTuning.ParseMultiPlayerGameTuning with '^' as its inner separator. A first
    /// field equal to "Win", ignoring case, files the row under WinObjects; any other label files
    /// it under LoseObjects. Both lists are replaced before parsing, so a failing row leaves only
    /// the rows before it.
    /// </summary>
    private static void CreateCompetitiveMultiPlayerGameTuningRuntime()
    {
        string strVal = RuntimeWrapper.GetRuntimeString("new_bot_response_tuning");
        if (!string.IsNullOrEmpty(strVal))
        {
            try
            {
                string[] parts1 = strVal.Split(new[] {':'},
                StringSplitOptions.RemoveEmptyEntries);
                _winObjects = new List<MultiPlayerGameTuning>();
                _loseObjects = new List<MultiPlayerGameTuning>();
                if (parts1.Length != 0)
                {
                    foreach (string s in parts1)
                    {
                        string[] parts = s.Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);
                        bool isWinRow = string.Equals(parts[0], "Win", StringComparison.OrdinalIgnoreCase);
                        MultiPlayerGameTuning mpTuningOptimisation =
                            MultiPlayerGameTuning.ParseMultiPlayerGameTuning(parts, '^');
                        if (isWinRow)
                        {
                            WinObjects.Add(mpTuningOptimisation);
                        }
                        else
                        {
                            LoseObjects.Add(mpTuningOptimisation);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PSGameUtil.LogException(TAG, "CreateCompetitiveMultiPlayerGameTuningRuntime", "Error parsing comp mp tuning runtime", ex);
            }
        }
    }

    /// <summary>
    /// Reads six ':' groups: a bool, two ints, then three '#' float lists stored under probability
    /// keys 0, 1 and 2. "true:3:250:1#0.5:0.2#0.9:0.5" gives botOnlyDictionary true, paid_swaps 3,
    /// total_game_score 250 and lists [1,0.5], [0.2,0.9], [0.5]. Fewer groups throw inside the try
    /// and fall back to the defaults.
    /// </summary>
    private static void CreateBotTuningRuntime () {
		string strVal = RuntimeWrapper.GetRuntimeString("new_bot_tuning");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty(strVal)) {
			mustPopulateDefault = true;
		} else {
			try {
				string[] parts1 = strVal.Split(new[] {':'},
				StringSplitOptions.RemoveEmptyEntries);
				if (parts1.Length != 0) {
					// bool.TryParse accepts only "true" or "false" in any letter case, so "1"
					// stores false.
					bool.TryParse(parts1[0], out _botTuningData.botOnlyDictionary);
					int.TryParse(parts1[1], out _botTuningData.paid_swaps);
					int.TryParse(parts1[2], out _botTuningData.total_game_score);
					string[] three = parts1[3].Split(new[] {'#'});
					_botTuningData.probabilities = new Dictionary<int, float[]>();
					_botTuningData.probabilities.Add(0, Array.ConvertAll (three, input => float.Parse(input)));
					three = parts1[4].Split(new[] {'#'});
					_botTuningData.probabilities.Add(1, Array.ConvertAll (three, input => float.Parse(input)));
					three = parts1[5].Split(new[] {'#'});
					_botTuningData.probabilities.Add(2, Array.ConvertAll (three, input => float.Parse(input)));
				} else {
					mustPopulateDefault = true;
				}
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateBotTuningRuntime", "Error parsing new bot logic tuning runtime", ex );
				mustPopulateDefault = true;
			}
		}
		if (mustPopulateDefault) {
			_botTuningData.botOnlyDictionary = false;
			_botTuningData.paid_swaps = 2;
			_botTuningData.total_game_score = 300;
			_botTuningData.probabilities = new Dictionary<int, float[]> {
				{ 0, new float[]{ 1, 0.8f, 0.4f, 0.8f, 0.8f, 0.5f }},
				{ 1, new float[]{ 1, 0.5f, 0.1f, 1, 0.3f, 0.8f }},
				{ 2, new float[]{ 0.5f, 0.5f, 0.7f, 0.5f, 0.5f, 0.5f }},
			};
		}
	}

	/// <summary>
	/// Needs exactly five ':' groups in the order min cohort, max cohort, game-complete count,
	/// minimum OS version as a float, and max popup count; "0:14:1:14.5:1" reproduces the defaults.
	/// Any other count uses the defaults, and a group that fails to parse stores 0.
	/// </summary>
	private static void CreateATTFrameworkRuntime () {
		string strVal = RuntimeWrapper.GetRuntimeString("idfa_att");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty(strVal)) {
			mustPopulateDefault = true;
		} else {
			string[] parts1 = strVal.Split(new[] {':'},
			StringSplitOptions.RemoveEmptyEntries);
			if (parts1.Length != 0 && parts1.Length == 5) {
				int.TryParse(parts1[0], out _attFrameworkRuntime.minCohortEligibility);
				int.TryParse(parts1[1], out _attFrameworkRuntime.maxCohortEligibility);
				int.TryParse(parts1[2], out _attFrameworkRuntime.gameCompleteCount);
				float.TryParse(parts1[3], out _attFrameworkRuntime.minOsVersion);
				int.TryParse(parts1[4], out _attFrameworkRuntime.maxPopupCount);
			} else {
				mustPopulateDefault = true;
			}
		}
		if (mustPopulateDefault) {
			_attFrameworkRuntime.minCohortEligibility = 0;
			_attFrameworkRuntime.maxCohortEligibility = 14;
			_attFrameworkRuntime.gameCompleteCount = 1;
			_attFrameworkRuntime.minOsVersion = 14.5f;
			_attFrameworkRuntime.maxPopupCount = 1;
		}
	}

	/// <summary>
	/// Five booleans in the order undefined, notDetermined, restricted, authorized, denied, written
	/// as "true" or "false"; "true:true:false:true:false" matches the defaults. Any other group
	/// count uses the defaults, and text that bool.TryParse rejects stores false.
	/// </summary>
	private static void CreateFacebookAudienceNetworkATERuntime () {
		string strVal = RuntimeWrapper.GetRuntimeString("fan_advertiser_tracking_map");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty(strVal)) {
			mustPopulateDefault = true;
		} else {
			string[] parts1 = strVal.Split(new[] {':'},
			StringSplitOptions.RemoveEmptyEntries);
			if (parts1.Length != 0 && parts1.Length == 5) {
				bool.TryParse(parts1[0], out _facebookAudienceNetworkAteRuntime.undefined);
				bool.TryParse(parts1[1], out _facebookAudienceNetworkAteRuntime.notDetermined);
				bool.TryParse(parts1[2], out _facebookAudienceNetworkAteRuntime.restricted);
				bool.TryParse(parts1[3], out _facebookAudienceNetworkAteRuntime.authorized);
				bool.TryParse(parts1[4], out _facebookAudienceNetworkAteRuntime.denied);
			} else {
				mustPopulateDefault = true;
			}
		}
		if (mustPopulateDefault) {
			_facebookAudienceNetworkAteRuntime.undefined = true;
			_facebookAudienceNetworkAteRuntime.notDetermined = true;
			_facebookAudienceNetworkAteRuntime.restricted = false;
			_facebookAudienceNetworkAteRuntime.authorized = true;
			_facebookAudienceNetworkAteRuntime.denied = false;
		}
	}

	/// <summary>
	/// Single integer; an empty key falls back to 5, while non-numeric text stores 0.
	/// </summary>
	private static void CreateMotdBucketCountRuntime () {
		string strVal = RuntimeWrapper.GetRuntimeString("motd_bucket_count");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty(strVal)) {
			mustPopulateDefault = true;
		} else {
			int.TryParse(strVal, out _motdBucketCountRuntime.motdBucketCount);
		}
		if (mustPopulateDefault) {
			_motdBucketCountRuntime.motdBucketCount = 5;
		}
	}

	/// <summary>
	/// Exactly three ':' integers, first to third interval; any other group count falls back to
	/// 3600, 14400 and 43200.
	/// </summary>
	public static void CreateRetentionNotifRuntime() {
		string strVal = RuntimeWrapper.GetRuntimeString("notif_interval_in_secs");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty(strVal)) {
			mustPopulateDefault = true;
		} else {
			string[] parts1 = strVal.Split (new[] {':'},
				StringSplitOptions.RemoveEmptyEntries);
			if (parts1.Length != 0 && parts1.Length == 3) {
				int.TryParse(parts1[0], out _retentionNotifsIntervals.firstNotifInterval);
				int.TryParse(parts1[1], out _retentionNotifsIntervals.secondNotifInterval);
				int.TryParse(parts1[2], out _retentionNotifsIntervals.thirdNotifInterval);
			} else {
				mustPopulateDefault = true;
			}
		}
		if (mustPopulateDefault) {
			_retentionNotifsIntervals.firstNotifInterval = 3600;
			_retentionNotifsIntervals.secondNotifInterval = 14400;
			_retentionNotifsIntervals.thirdNotifInterval = 43200;
		}
	}

	/// <summary>
	/// Rows "a#b" fill the existing dictionary by position, so "2#35:2#25" reproduces the defaults
	/// at keys 0 and 1. A row missing its second value throws, and the fallback then replaces the
	/// dictionary.
	/// </summary>
	private static void CreateSwapOptimizationRuntime() {
		string strVal = RuntimeWrapper.GetRuntimeString ("swap_pricing");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty (strVal)) {
			mustPopulateDefault = true;
		} else {
			try {
				string[] parts1 = strVal.Split(new[] {':'});

				int index = 0;
				foreach (string s in parts1) {
					string[] parts = s.Split(new[] {'#'});
					_swapPricing[index] = new SwapPricing(
						int.Parse(parts[0]),
						int.Parse(parts[1])
					);
					index += 1;
				}
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateSwapOptimizationRuntime", "Exception while parsing Swap optimization runtime : " + strVal, ex);
				mustPopulateDefault = true;
			}
		}
		if (mustPopulateDefault) {
			Dictionary<int, SwapPricing> tempSwapPriceMap = new Dictionary<int, SwapPricing>();
			tempSwapPriceMap.Add(0, new SwapPricing(2,35));
			tempSwapPriceMap.Add(1, new SwapPricing(2,25));
			_swapPricing = tempSwapPriceMap;
		}
	}

	/// <summary>
	/// retryAttempt from a single integer; the default of 2 applies only when the key is empty.
	/// </summary>
	private static void CreateMotdRealPlayerFetchRuntime() {
		string strVal = RuntimeWrapper.GetRuntimeString ("motd_profile_fetch_trial");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty(strVal)) {
			mustPopulateDefault = true;
		} else {
			int.TryParse(strVal, out _motdRealPlayerFetchRuntime.retryAttempt);
		}
		if (mustPopulateDefault) {
			_motdRealPlayerFetchRuntime.retryAttempt = 2;
		}
	}

	/// <summary>
	/// Expects "min$median$max:count$count$count" with exactly three values in each group;
	/// "0$16$31:3$4$5" reproduces the defaults. Insert at position i into a new list appends, so
	/// gameLevelsCount keeps the configured order.
	/// </summary>
	private static void CreateSoloSeriesLevelByMovesBucket() {
		string strVal = RuntimeWrapper.GetRuntimeString("level_by_moves_bucket");
		bool mustPopulateDefault = false;
		
		if (string.IsNullOrEmpty(strVal)) {
			mustPopulateDefault = true;
		} else {
			try {
				string[] array = strVal.Split(new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				if (array.Length != 0 && array.Length == 2) {
					string[] moveArray = array[0].Split(new string[]{ "$" }, StringSplitOptions.RemoveEmptyEntries);
					string[] levelArray = array[1].Split(new string[]{ "$" }, StringSplitOptions.RemoveEmptyEntries);
					if (moveArray.Length != 0 && moveArray.Length == 3 && levelArray.Length != 0 && levelArray.Length == 3) {
						int.TryParse (moveArray [0], out _soloSeriesLevelByMovesBucketRuntime.minMoveCount);
						int.TryParse (moveArray [1], out _soloSeriesLevelByMovesBucketRuntime.medianMoveCount);
						int.TryParse (moveArray [2], out _soloSeriesLevelByMovesBucketRuntime.maxMoveCount);
						_soloSeriesLevelByMovesBucketRuntime.gameLevelsCount = new List<int>();
						for (int i = 0; i < levelArray.Length; i++) {
							int gameLevelCount = 0;
							int.TryParse (levelArray[i], out gameLevelCount);
							_soloSeriesLevelByMovesBucketRuntime.gameLevelsCount.Insert (i, gameLevelCount);
						}	
					}
				}
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateSoloSeriesLevelByMovesBucket", "Exception while parsing solo series runtime : " + strVal, ex);
				mustPopulateDefault = true;
			}
		}
		if (mustPopulateDefault) {
			_soloSeriesLevelByMovesBucketRuntime.minMoveCount = 0;
			_soloSeriesLevelByMovesBucketRuntime.medianMoveCount = 16;
			_soloSeriesLevelByMovesBucketRuntime.maxMoveCount = 31;
			_soloSeriesLevelByMovesBucketRuntime.gameLevelsCount = new List<int>();
			_soloSeriesLevelByMovesBucketRuntime.gameLevelsCount.Add(3);
			_soloSeriesLevelByMovesBucketRuntime.gameLevelsCount.Add(4);
			_soloSeriesLevelByMovesBucketRuntime.gameLevelsCount.Add(5);
		}
	}

	/// <summary>
	/// Seven ':' integers in field order from difficultyChangeLoss to paidMatchCoinsCount;
	/// "2:75:2:50:200:3:10" reproduces the defaults.
	/// </summary>
	private static void CreateSoloSeriesRuntime() {
		string strVal = RuntimeWrapper.GetRuntimeString("solo_series");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty(strVal)) {
			mustPopulateDefault = true;
		} else {
			string[] array = strVal.Split(new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
			if (array.Length != 0 && array.Length == 7) {
				int.TryParse(array [0], out _soloSeriesRuntime.difficultyChangeLoss);
				int.TryParse(array [1], out _soloSeriesRuntime.unlockMoves);
				int.TryParse(array [2], out _soloSeriesRuntime.unlockDays);
				int.TryParse(array [3], out _soloSeriesRuntime.completionRewardCoins);
				int.TryParse(array [4], out _soloSeriesRuntime.rematchCoinCount);
				int.TryParse(array [5], out _soloSeriesRuntime.mainScreenViewCount);
				int.TryParse(array [6], out _soloSeriesRuntime.paidMatchCoinsCount);
			}
		}
		if (mustPopulateDefault) {
			_soloSeriesRuntime.difficultyChangeLoss = 2;
			_soloSeriesRuntime.unlockMoves = 75;
			_soloSeriesRuntime.unlockDays = 2;
			_soloSeriesRuntime.completionRewardCoins = 50;
			_soloSeriesRuntime.rematchCoinCount = 200;
			_soloSeriesRuntime.mainScreenViewCount = 3;
			_soloSeriesRuntime.paidMatchCoinsCount = 10;
		}
	}

	/// <summary>
	/// Successful rows are written into the existing dictionary, so levels not covered by the rows
	/// keep earlier values; the fallback replaces the dictionary with five new entries.
	/// </summary>
	private static void CreateSoloSeriesBotDifficultyTuningRuntime() {
		string strVal = RuntimeWrapper.GetRuntimeString("Solo_series_difficulty");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty(strVal)) {
			mustPopulateDefault = true;
		} else {
			// Rows map to levels by index. A malformed row falls back to the defaults below.
			try {
				string[] array = strVal.Split(new[] {':'});
				int index = 0;
				foreach (string value in array) {
					string[] array2 = value.Split(new[] {'#'});
					Game.LEVEL level = (Game.LEVEL)index;
					// Each row needs three '#' integers, as in "50#100#5"; a shorter row throws
					// IndexOutOfRangeException and triggers the fallback after earlier rows were
					// already written.
					_soloSeriesDifficultyTuning[level] = new SoloSeriesDifficulty (int.Parse (array2 [0]), int.Parse (array2 [1]), int.Parse (array2 [2]));
					index = index + 1;
				}
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateSoloSeriesBotDifficultyTuningRuntime", "Exception while parsing solo series difficulty runtime : " + strVal, ex);
				mustPopulateDefault = true;
			}
		}
		if (mustPopulateDefault) {
			_soloSeriesDifficultyTuning = new Dictionary<Game.LEVEL, SoloSeriesDifficulty> {
				{ Game.LEVEL.LEVEL1, new SoloSeriesDifficulty(50, 100, 5)},
				{ Game.LEVEL.LEVEL2, new SoloSeriesDifficulty(70, 110, 15)},
				{ Game.LEVEL.LEVEL3, new SoloSeriesDifficulty(80, 120, 25)},
				{ Game.LEVEL.LEVEL4, new SoloSeriesDifficulty(90, 120, 35)},
				{ Game.LEVEL.LEVEL5, new SoloSeriesDifficulty(90, 130, 50)}
			};
		}
	}

	/// <summary>
	/// Two ':' groups of "price#games", for PLUS_1_GEM then PLUS_2_GEM; "100#3:200#3" reproduces
	/// the defaults, and any other shape falls back.
	/// </summary>
	private static void CreateBoosterOptimisationRuntime() {
		string strVal = RuntimeWrapper.GetRuntimeString("booster_pricing_var1");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty (strVal)) {
			mustPopulateDefault = true;
		} else {
			string[] parts1 = strVal.Split(new[] {':'},
				StringSplitOptions.RemoveEmptyEntries);
			if (parts1.Length == 2) {
				string[] oneGemParts = parts1[0].Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);
				string[] twoGemParts = parts1[1].Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);
				if (oneGemParts.Length == 2 && twoGemParts.Length == 2) {
					// The dictionary is created once and cleared on later loads, so the two Add
					// calls never meet an existing key.
					if (_boosterOptimisationRuntime.boosterDetails == null) {
						_boosterOptimisationRuntime.boosterDetails = new Dictionary<Booster.BoosterType, BoosterOptimisation.BoosterDetails> ();
					} else {
						_boosterOptimisationRuntime.boosterDetails.Clear ();
					}
					BoosterOptimisation.BoosterDetails oneGemBoosterDetails = new BoosterOptimisation.BoosterDetails ();
					Int32.TryParse (oneGemParts [0], out oneGemBoosterDetails.price);
					Int32.TryParse (oneGemParts [1], out oneGemBoosterDetails.games);
					BoosterOptimisation.BoosterDetails twoGemBoosterDetails = new BoosterOptimisation.BoosterDetails ();
					Int32.TryParse (twoGemParts [0], out twoGemBoosterDetails.price);
					Int32.TryParse (twoGemParts [1], out twoGemBoosterDetails.games);
					_boosterOptimisationRuntime.boosterDetails.Add (Booster.BoosterType.PLUS_1_GEM, oneGemBoosterDetails);
					_boosterOptimisationRuntime.boosterDetails.Add (Booster.BoosterType.PLUS_2_GEM, twoGemBoosterDetails);
				} else {
					mustPopulateDefault = true;
				}
			} else {
				mustPopulateDefault = true;
			}
		}
		if (mustPopulateDefault) {
			if (_boosterOptimisationRuntime.boosterDetails == null) {
				_boosterOptimisationRuntime.boosterDetails = new Dictionary<Booster.BoosterType, BoosterOptimisation.BoosterDetails> ();
			} else {
				_boosterOptimisationRuntime.boosterDetails.Clear ();
			}
			BoosterOptimisation.BoosterDetails oneGemBoosterDetails = new BoosterOptimisation.BoosterDetails ();
			oneGemBoosterDetails.price = 100;
			oneGemBoosterDetails.games = 3;
			BoosterOptimisation.BoosterDetails twoGemBoosterDetails = new BoosterOptimisation.BoosterDetails ();
			twoGemBoosterDetails.price = 200;
			twoGemBoosterDetails.games = 3;
			_boosterOptimisationRuntime.boosterDetails.Add (Booster.BoosterType.PLUS_1_GEM, oneGemBoosterDetails);
			_boosterOptimisationRuntime.boosterDetails.Add (Booster.BoosterType.PLUS_2_GEM, twoGemBoosterDetails);
		}
	}

	/// <summary>
	/// Any non-empty value counts as configured; a non-numeric one stores 0 through TryParse
	/// instead of the default 3.
	/// </summary>
	private static void CreateW2EBoostersRuntime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("w2e_booster_cd");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			Int32.TryParse (runtimeStr, out _w2EBoostersRuntime.maxW2EBoostersInOneDay);
			hasBeenPopulatedSuccessfully = true;
		}

		if (!hasBeenPopulatedSuccessfully) {
			_w2EBoostersRuntime.maxW2EBoostersInOneDay = 3;
		}
	}

	/// <summary>
	/// Same rule as CreateW2EBoostersRuntime: a non-empty value is used as parsed, non-numeric text
	/// gives 0, and only an empty key gives 1000.
	/// </summary>
	private static void CreateW2EOptimisationRuntime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("w2e_gameover_cd");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			Int32.TryParse (runtimeStr, out _w2EOptimisationRuntime.coinBalanceLimitForW2EOpt);
			hasBeenPopulatedSuccessfully = true;
		}

		if (!hasBeenPopulatedSuccessfully) {
			_w2EOptimisationRuntime.coinBalanceLimitForW2EOpt = 1000;
		}
	}

	/// <summary>
	/// Three ':' groups of '#' delays, for up to move 10, move 10 and above, and move 20 and above,
	/// each as button delay then hand icon delay; "2#1.5:3#2:10#2" reproduces the defaults.
	/// </summary>
	public static void CreateScorePromptsTiminigsNewRuntime() {
		string strVal = RuntimeWrapper.GetRuntimeString("score_prompt_new");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty(strVal)) {
			mustPopulateDefault = true;
		} else {
			string[] parts1 = strVal.Split (new[] {':'},
				StringSplitOptions.RemoveEmptyEntries);
			if (parts1.Length != 0 && parts1.Length == 3) {
				string[] timeParts1 = parts1[0].Split (new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);
				string[] timeParts2 = parts1[1].Split (new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);
				string[] timeParts3 = parts1[2].Split (new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);
				// The first two groups need exactly two values and the third at least two;
				// otherwise the defaults apply.
				if (timeParts1.Length == 2 && timeParts2.Length == 2 && timeParts3.Length >= 2) {
					float.TryParse (timeParts1[0], out _scorePromptsTimingsNew.buttonDelayTillMove10);
					float.TryParse (timeParts1[1], out _scorePromptsTimingsNew.handIconDelayTillMove10);
					float.TryParse (timeParts2[0], out _scorePromptsTimingsNew.buttonDelayMove10Above);
					float.TryParse (timeParts2[1], out _scorePromptsTimingsNew.handIconDelayMove10Above);
					float.TryParse (timeParts3[0], out _scorePromptsTimingsNew.buttonDelayMove20Above);
					float.TryParse (timeParts3[1], out _scorePromptsTimingsNew.handIconDelayMove20Above);
				} else {
					mustPopulateDefault = true;
				}
			} else {
				mustPopulateDefault = true;
			}
		}
		if (mustPopulateDefault) {
			_scorePromptsTimingsNew.buttonDelayTillMove10 = 2;
			_scorePromptsTimingsNew.buttonDelayMove10Above = 3;
			_scorePromptsTimingsNew.handIconDelayTillMove10 = 1.5f;
			_scorePromptsTimingsNew.handIconDelayMove10Above = 2;
			_scorePromptsTimingsNew.buttonDelayMove20Above = 10;
			_scorePromptsTimingsNew.handIconDelayMove20Above = 2;
		}
	}

	/// <summary>
	/// Expects "payerFlag#payerCohort:nonPayerFlag#nonPayerCohort:buttonFlag"; "0#30:1#30:1"
	/// reproduces the defaults. A group missing its '#' value throws and falls back.
	/// </summary>
	private static void CreateMiniStoreScreenRuntime() {
		string strVal = RuntimeWrapper.GetRuntimeString ("w2e_mini_store");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty (strVal)) {
			mustPopulateDefault = true;
		} else {
			try {
				string[] parts1 = strVal.Split(new[] {':'});
				if (parts1.Length == 3) {
					Int32.TryParse(parts1[2], out _miniStoreScreenRuntime.canShowW2eButton);
					string[] payerParts = parts1[0].Split(new[] {'#'});
					Int32.TryParse(payerParts[0], out _miniStoreScreenRuntime.canShowW2eToPayer);
					Int32.TryParse(payerParts[1], out _miniStoreScreenRuntime.payerCohort);
					string[] nonPayerParts = parts1[1].Split(new[] {'#'});
					Int32.TryParse(nonPayerParts[0], out _miniStoreScreenRuntime.canShowW2eToNonPayer);
					Int32.TryParse(nonPayerParts[1], out _miniStoreScreenRuntime.nonPayerCohort);
				}
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateMiniStoreScreenRuntime", "Exception while parsing MiniStoreScreen runtime : " + strVal, ex);
				mustPopulateDefault = true;
			}
		}
		if (mustPopulateDefault) {
			_miniStoreScreenRuntime.canShowW2eButton = 1;
			_miniStoreScreenRuntime.canShowW2eToPayer = 0;
			_miniStoreScreenRuntime.payerCohort = 30;
			_miniStoreScreenRuntime.canShowW2eToNonPayer = 1;
			_miniStoreScreenRuntime.nonPayerCohort = 30;
		}
	}

	/// <summary>
	/// Two ':' groups: "lower#upper" ints for the instant bot, then three '#' floats for the
	/// dynamic bot's open-games multiplier, moves multiplier and time, as in "0#0:0.2#0.8#30".
	/// Missing values throw and fall back.
	/// </summary>
	private static void CreateBotResponseRateRuntime() {
		string strVal = RuntimeWrapper.GetRuntimeString("bot_resp_rate");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty (strVal)) {
			mustPopulateDefault = true;
		} else {
			try {
				string[] parts1 = strVal.Split(new[] {':'});
				if (parts1.Length == 2) {
					string[] instantBotParts = parts1[0].Split(new[] {'#'});
					int.TryParse(instantBotParts[0], out _retentionBotResponseRate.instantBotResponseLowerLimit);
					int.TryParse(instantBotParts[1], out _retentionBotResponseRate.instantBotResponseUpperLimit);
					string[] dynamicBotParts = parts1[1].Split(new[] {'#'});
					float.TryParse(dynamicBotParts[0], out _retentionBotResponseRate.dynamicBotOpenGamesMultiplier);
					float.TryParse(dynamicBotParts[1], out _retentionBotResponseRate.dynamicBotMovesMultiplier);
					float.TryParse(dynamicBotParts[2], out _retentionBotResponseRate.dynamicBotTimeInSeconds);
				}
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateRetentionBotRuntimes", "Exception while parsing Retention Bot runtime : " + strVal, ex);
				mustPopulateDefault = true;
			}
		}	
		if (mustPopulateDefault) {
			_retentionBotResponseRate.instantBotResponseLowerLimit = 0;
			_retentionBotResponseRate.instantBotResponseUpperLimit = 0;
			_retentionBotResponseRate.dynamicBotOpenGamesMultiplier = 0.2f;
			_retentionBotResponseRate.dynamicBotMovesMultiplier = 0.8f;
		}
	}

	/// <summary>
	/// Keys 2 and 3 each hold two numbers, the average-player weight then the professional-player
	/// weight; the lists are updated in place, so they must exist with two elements before
	/// CreateBotCategoryProbablityRuntime runs.
	/// </summary>
	private static Dictionary<int, List<int>> _botCategoryProbablity = new Dictionary<int, List<int>> {
		{ 2, new List<int>{ 70, 30 } },
		{ 3, new List<int>{ 70, 30 } }
	};

	/// <summary>
	/// "60#40:80#20" sets key 2 to [60, 40] and key 3 to [80, 20]; a group missing its second value
	/// throws and falls back to 70 and 30 for both.
	/// </summary>
	private static void CreateBotCategoryProbablityRuntime() {
		string strVal = RuntimeWrapper.GetRuntimeString("bot_category_prob_exp");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty (strVal)) {
			mustPopulateDefault = true;
		} else {
			try {
				string[] parts1 = strVal.Split(new[] {':'});
				if (parts1.Length == 2) {
					string[] botCharacterOne = parts1[0].Split(new[] {'#'});
					int averagePlayerProb;
					int.TryParse(botCharacterOne[0], out averagePlayerProb);
					int professionalPlayerProb;
					int.TryParse(botCharacterOne[1], out professionalPlayerProb);
					_botCategoryProbablity[2][0] = averagePlayerProb;
					_botCategoryProbablity[2][1] = professionalPlayerProb;
					string[] botCharacterTwo = parts1[1].Split(new[] {'#'});
					int.TryParse(botCharacterTwo[0], out averagePlayerProb);
					int.TryParse(botCharacterTwo[1], out professionalPlayerProb);
					_botCategoryProbablity[3][0] = averagePlayerProb;
					_botCategoryProbablity[3][1] = professionalPlayerProb;
				}
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateBotCategoryProbablityRuntime", "Exception while parsing Retention Bot runtime : " + strVal, ex);
				mustPopulateDefault = true;
			}
		}
		if (mustPopulateDefault) {
			_botCategoryProbablity[2][0] = 70;
			_botCategoryProbablity[2][1] = 30;
			_botCategoryProbablity[3][0] = 70;
			_botCategoryProbablity[3][1] = 30;
		}
	}

	/// <summary>
	/// "mult#lower#upper", as in "0.2#10#40", which reproduces the defaults; fewer than three
	/// values throw and fall back.
	/// </summary>
	private static void CreateBotResponseThresholdRuntime() {
		string strVal = RuntimeWrapper.GetRuntimeString("bot_ret_threshold");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty (strVal)) {
			mustPopulateDefault = true;
		} else {
			try {
				string[] parts1 = strVal.Split(new[] {'#'});
				float.TryParse(parts1[0], out _botResponseThreshold.multiplier);
				int.TryParse(parts1[1], out _botResponseThreshold.lowerLimit);
				int.TryParse(parts1[2], out _botResponseThreshold.upperLimit);
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateBotResponseThresholdRuntime", "Exception while parsing Retention Bot runtime : " + strVal, ex);
				mustPopulateDefault = true;
			}
		}
		if (mustPopulateDefault) {
			_botResponseThreshold.multiplier = 0.2f;
			_botResponseThreshold.lowerLimit = 10;
			_botResponseThreshold.upperLimit = 40;
		}
	}

	/// <summary>
	/// "openGames#responseTime", as in "3#3", which reproduces the defaults; a single value throws
	/// and falls back.
	/// </summary>
	private static void CreateRetentionBotInstantResponseRuntime() {
		string strVal = RuntimeWrapper.GetRuntimeString("bot_inst_resp");
		bool mustPopulateDefault = false;
		if (string.IsNullOrEmpty (strVal)) {
			mustPopulateDefault = true;
		} else {
			try {
				string[] parts1 = strVal.Split(new[] {'#'});
				int.TryParse(parts1[0], out _retentionBotInstantResponse.openGamesCount);
				int.TryParse(parts1[1], out _retentionBotInstantResponse.botResponseTime);
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateBotResponseThresholdRuntime", "Exception while parsing Retention Bot runtime : " + strVal, ex);
				mustPopulateDefault = true;
			}
		}
		if (mustPopulateDefault) {
			_retentionBotInstantResponse.openGamesCount = 3;
			_retentionBotInstantResponse.botResponseTime = 3;
		}
	}

	/// <summary>
	/// minBuildVersion from afun; -1 when the key is empty, and 0 when the text is not a number.
	/// </summary>
	private static void CreateForceUpgradeRuntime () {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = "";

		runtimeStr = RuntimeWrapper.GetRuntimeString("afun");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				int.TryParse(runtimeStr, out _forceUpgrade.minBuildVersion);
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateForceUpgradeRuntime", "Exception while parsing force update runtime : " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}

		if (!hasBeenPopulatedSuccessfully) {
			_forceUpgrade.minBuildVersion = -1;
		}
	}

	/// <summary>
	/// Groups the three motd experiment values, each parsed from its own key as
	/// "var1:var2:control".
	/// </summary>
	private static void CreateMotdNewRuntimes() {
		CreateMotdRefreshRuntime ();
		CreateMotdMovesRuntime ();
		CreateMotdBucketCountNewRuntime ();
	}

	/// <summary>
	/// "60:60:360" reproduces the defaults; each group fills the field of the same name in order.
	/// </summary>
	private static void CreateMotdRefreshRuntime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("motd_refresh_time");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				string[] split = runtimeStr.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				if (split.Length != 0 && split.Length == 3) {
					Int32.TryParse(split [0], out _motdRefreshTime.var1);
					Int32.TryParse(split [1], out _motdRefreshTime.var2);
					Int32.TryParse(split [2], out _motdRefreshTime.control);
				}
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateSoloSeriesLevelByMovesBucket", "Exception while parsing solo series runtime : " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}

		if (!hasBeenPopulatedSuccessfully) {
			_motdRefreshTime.var1 = 60;
			_motdRefreshTime.var2 = 60;
			_motdRefreshTime.control = 360;
		}
	}

	private static void CreateMotdMovesRuntime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("motd_moves");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				string[] split = runtimeStr.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				if (split.Length != 0 && split.Length == 3) {
					Int32.TryParse(split [0], out _motdMoves.var1);
					Int32.TryParse(split [1], out _motdMoves.var2);
					Int32.TryParse(split [2], out _motdMoves.control);
				}
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateSoloSeriesLevelByMovesBucket", "Exception while parsing solo series runtime : " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}

		if (!hasBeenPopulatedSuccessfully) {
			_motdMoves.var1 = 0;
			_motdMoves.var2 = 100;
			_motdMoves.control = 100;
		}
	}

	/// <summary>
	/// "3:3:1" reproduces the defaults for var1, var2 and control.
	/// </summary>
	private static void CreateMotdBucketCountNewRuntime () {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("motd_bucket_count_new");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				string[] split = runtimeStr.Split (new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
				if (split.Length != 0 && split.Length == 3) {
					Int32.TryParse(split [0], out _motdBucketCountNew.var1);
					Int32.TryParse(split [1], out _motdBucketCountNew.var2);
					Int32.TryParse(split [2], out _motdBucketCountNew.control);
				}
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateSoloSeriesLevelByMovesBucket", "Exception while parsing solo series runtime : " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}

		if (!hasBeenPopulatedSuccessfully) {
			_motdBucketCountNew.var1 = 3;
			_motdBucketCountNew.var2 = 3;
			_motdBucketCountNew.control = 1;
		}
	}

	/// <summary>
	/// Only the value 1 turns tracking on; any other number or text turns it off, and an empty key
	/// also gives off.
	/// </summary>
	private static void CreatePlayYourMoveTrackingRuntime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("play_your_move_tracking");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				int hasBeenTurnedON = 0;
				Int32.TryParse(runtimeStr, out hasBeenTurnedON);
				_playYourMoveTracking.sendTracking = (hasBeenTurnedON == 1) ? true : false;
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreatePlayYourMoveTrackingRuntime", "Exception while parsing play your move runtime : " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}

		if (!hasBeenPopulatedSuccessfully) {
			_playYourMoveTracking.sendTracking = false;
		}
	}

	private static void CreateFriendsTrackingRuntime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("fb_tracking");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				int hasBeenTurnedON = 0;
				Int32.TryParse(runtimeStr, out hasBeenTurnedON);
				_friendsTracking.sendTracking = (hasBeenTurnedON == 1) ? true : false;
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateFriendsTrackingRuntime", "Exception while parsing friends tracking : " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}

		if (!hasBeenPopulatedSuccessfully) {
			_friendsTracking.sendTracking = false;
		}
	}

	/// <summary>
	/// cooldown from turn_notif_cd; the default of 180 applies only when the key is empty.
	/// </summary>
	private static void CreateTurnNotifRuntime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("turn_notif_cd");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				Int32.TryParse(runtimeStr, out _turnNotifCooldown.cooldown);
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateTurnNotifRuntime", "Exception while parsing turn notif runtime : " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}

		if (!hasBeenPopulatedSuccessfully) {
			_turnNotifCooldown.cooldown = 180;
		}
	}

	private static void CreateUnlimitedSwapsTimerRuntime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("unlimited_swap_timer");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				Int32.TryParse(runtimeStr, out _unlimitedSwapsTimer.time);
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateUnlimitedSwapsTimerRuntime", "Exception while parsing unlimited swaps runtime : " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}

		if (!hasBeenPopulatedSuccessfully) {
			_unlimitedSwapsTimer.time = 20;
		}
	}

	/// <summary>
	/// "variant2#variant3" values; "0#2" reproduces the defaults, and a value without '#' throws
	/// and falls back to both defaults.
	/// </summary>
	private static void CreateUnlimitedSwapsUnlockRuntime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("unlimited_swap_unlock");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				string[] parts = runtimeStr.Split(new[] {'#'});
				Int32.TryParse(parts[0], out _unlimitedSwapsUnlockDays.variant2);
				Int32.TryParse(parts[1], out _unlimitedSwapsUnlockDays.variant3);
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateUnlimitedSwapsUnlockRuntime", "Exception while parsing unlimited swaps runtime : " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}

		if (!hasBeenPopulatedSuccessfully) {
			_unlimitedSwapsUnlockDays.variant2 = 0;
			_unlimitedSwapsUnlockDays.variant3 = 2;
		}
	}

	/// <summary>
	/// Same "variant2#variant3" layout; "7#7" reproduces the defaults.
	/// </summary>
	private static void CreateUnlimitedSwapsUnlockMovesRuntime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("unlimited_swap_unlock_moves");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				string[] parts = runtimeStr.Split(new[] {'#'});
				Int32.TryParse(parts[0], out _unlimitedSwapsUnlockMoves.variant2);
				Int32.TryParse(parts[1], out _unlimitedSwapsUnlockMoves.variant3);
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateUnlimitedSwapsUnlockRuntime", "Exception while parsing unlimited swaps runtime : " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}

		if (!hasBeenPopulatedSuccessfully) {
			_unlimitedSwapsUnlockMoves.variant2 = 7;
			_unlimitedSwapsUnlockMoves.variant3 = 7;
		}
	}

	/// <summary>
	/// Value from db_unlock_notif stored in dbUnlockSeconds; the default of 3600 applies only when
	/// the key is empty.
	/// </summary>
	private static void CreateDBUnlockNotifRutime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("db_unlock_notif");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				int unlockInSec = 0;
				Int32.TryParse(runtimeStr, out unlockInSec);
				_dailyBonusUnlockSeconds.dbUnlockSeconds = unlockInSec;
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateFriendsTrackingRuntime", "Exception while parsing friends tracking : " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}

		if (!hasBeenPopulatedSuccessfully) {
			_dailyBonusUnlockSeconds.dbUnlockSeconds = 3600;
		}
	}

	/// <summary>
	/// Two ':' groups of "session#day#movesPlayed#realGamesCount" for keys 0 and 1;
	/// "2#4#50#1:3#5#60#2" sets the second entry to session 3, day 5, 60 moves and 2 real games.
	/// Any other group count uses the defaults. The dictionary is replaced before parsing, and on
	/// the default path entries are added to it, so keys 0 and 1 must not be present yet.
	/// </summary>
	private static void CreateYourMoveGameAutoStartRuntime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("ym_auto");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				_yourMoveAutoStart = new Dictionary<int, YourMoveAutoStartGameOptimisation>();
				string[] parts1 = runtimeStr.Split(new[] {':'}, StringSplitOptions.RemoveEmptyEntries);
				if (parts1.Length == 2) {
					string[] parts = parts1[0].Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);
					YourMoveAutoStartGameOptimisation gameOne = new YourMoveAutoStartGameOptimisation();
					gameOne.session = int.Parse(parts[0]);
					gameOne.day = int.Parse(parts[1]);
					gameOne.movesPlayed = int.Parse(parts[2]);
					gameOne.realGamesCount = int.Parse(parts[3]);

					_yourMoveAutoStart.Add(0, gameOne);

					parts = parts1[1].Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);
					YourMoveAutoStartGameOptimisation gameTwo = new YourMoveAutoStartGameOptimisation();
					gameTwo.session = int.Parse(parts[0]);
					gameTwo.day = int.Parse(parts[1]);
					gameTwo.movesPlayed = int.Parse(parts[2]);
					gameTwo.realGamesCount = int.Parse(parts[3]);
					_yourMoveAutoStart.Add(1, gameTwo);
					hasBeenPopulatedSuccessfully = true;
				} else {
					hasBeenPopulatedSuccessfully = false;
				}
			} catch (Exception e) {
				// Parse errors here are printed and rethrown instead of falling back, so they
				// leave LoadRuntimes and skip the Create calls that follow.
				Console.WriteLine(e);
				throw;
			}
		}

		if (!hasBeenPopulatedSuccessfully) {
			YourMoveAutoStartGameOptimisation gameOne = new YourMoveAutoStartGameOptimisation();
			gameOne.session = 2;
			gameOne.day = 4;
			gameOne.movesPlayed = 50;
			gameOne.realGamesCount = 1;

			YourMoveAutoStartGameOptimisation gameTwo = new YourMoveAutoStartGameOptimisation();
			gameTwo.session = 2;
			gameTwo.day = 4;
			gameTwo.movesPlayed = 50;
			gameTwo.realGamesCount = 1;

			_yourMoveAutoStart.Add(0, gameOne);
			_yourMoveAutoStart.Add(1, gameTwo);
		}
	}

	/// <summary>
	/// Only the value 1 turns the toggle on; the V2 method applies the same rule to its own key.
	/// </summary>
	private static void CreateDlrW2EToggleV1Runtime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("DLR_w2e_toggle_v1");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				int hasBeenTurnedON = 0;
				Int32.TryParse(runtimeStr, out hasBeenTurnedON);
				_dlrW2EToggleV1.toggleW2E = (hasBeenTurnedON == 1) ? true : false;
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateDlrW2EToggleV1Runtime", "Exception while parsing friends tracking : " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}

		if (!hasBeenPopulatedSuccessfully) {
			_dlrW2EToggleV1.toggleW2E = false;
		}
	}

	private static void CreateDlrW2EToggleV2Runtime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("DLR_w2e_toggle_v2");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				int hasBeenTurnedON = 0;
				Int32.TryParse(runtimeStr, out hasBeenTurnedON);
				_dlrW2EToggleV2.toggleW2E = (hasBeenTurnedON == 1) ? true : false;
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateDlrW2EToggleV2Runtime", "Exception while parsing friends tracking : " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}

		if (!hasBeenPopulatedSuccessfully) {
			_dlrW2EToggleV2.toggleW2E = false;
		}
	}

	/// <summary>
	/// Builds ten slots, keys 0 to 9, each starting as an empty list. Non-blank ':' groups fill
	/// slots by position after empty groups are removed, so "x$y::z" puts the list from "x$y" in
	/// slot 0 and the one from "z" in slot 1. Groups past the tenth add keys 10 and up.
	/// </summary>
	private static void CreateIronSourceSegmentNamesRuntime() {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = "";

		runtimeStr = "admon_is_android";
		string runtimeStrVal = RuntimeWrapper.GetRuntimeString(runtimeStr);
		if(string.IsNullOrEmpty(runtimeStrVal)) {			
		} else {
			try {
				int noOfExpVars = 10;
				_ironSourceSegmentNames.expVarToSegmentNamesMap = new Dictionary<int, List<string>>(noOfExpVars);
				for (int i = 0; i < noOfExpVars; i++) {
					_ironSourceSegmentNames.expVarToSegmentNamesMap[i] = new List<string>();
				}
				string[] parts1 = runtimeStrVal.Split(new[] {':'}, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < parts1.Length; i++) {
					if (!string.IsNullOrWhiteSpace(parts1[i])) {
						_ironSourceSegmentNames.expVarToSegmentNamesMap[i] = PSUtil.ConvertStringToStringList(parts1[i], "$").ToList();	
					}
				}
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateIronSourceSegmentNamesRuntime", "Exception while parsing ironsource segments : " + runtimeStrVal, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}

		// Without a value, or after an error, every slot is reset to an empty list so lookups for
		// 0 to 9 still find a key.
		if (!hasBeenPopulatedSuccessfully) {
			int noOfExpVars = 10;
			_ironSourceSegmentNames.expVarToSegmentNamesMap = new Dictionary<int, List<string>>(noOfExpVars);
			for (int i = 0; i < noOfExpVars; i++) {
				_ironSourceSegmentNames.expVarToSegmentNamesMap[i] = new List<string>();
			}
		}
	}

	/// <summary>
	/// notifInterval from chat_push_notif_interval; the default of 10 applies only when the key is
	/// empty.
	/// </summary>
	private static void CreateChatPushNotifIntervalRuntime () {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("chat_push_notif_interval");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				Int32.TryParse (runtimeStr, out _chatPushNotifInterval.notifInterval);
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateChatPushNotifIntervalRuntime", "Exception while parsing chat push notif interval runtime : " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}
		if (!hasBeenPopulatedSuccessfully) {
			_chatPushNotifInterval.notifInterval = 10;
		}
	}

	/// <summary>
	/// dismissInterval from its key; the default of 7 applies only when the key is empty, and
	/// non-numeric text stores 0.
	/// </summary>
	private static void CreateChatPresetPromptAutoDismissRuntime () {
		bool hasBeenPopulatedSuccessfully = false;
		string runtimeStr = RuntimeWrapper.GetRuntimeString ("chat_preset_prompt_message_dismiss_time");
		if(string.IsNullOrEmpty(runtimeStr)) {			
		} else {
			try {
				Int32.TryParse (runtimeStr, out _chatPresetPromptAutoDismissInterval.dismissInterval);
				hasBeenPopulatedSuccessfully = true;
			} catch (System.Exception ex) {
				PSGameUtil.LogException (TAG, "CreateChatPresetPromptAutoDismissRuntime", "Exception while parsing chat preset prompt message dismiss time: " + runtimeStr, ex);
				hasBeenPopulatedSuccessfully = false;
			}
		}
		if (!hasBeenPopulatedSuccessfully) {
			_chatPresetPromptAutoDismissInterval.dismissInterval = 7;
		}
	}
}
