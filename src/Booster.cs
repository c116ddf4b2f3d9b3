/*
 * Holds a leaderboard booster, which is its type and a count of boosted games. It is serialized to
 * JSON under the short keys "bType" and "bGames", and its gem count is derived from the type
 * through a lookup table.
 */
using System.Collections.Generic;

public class Booster
{
	public const string BOOSTER_INFO = "boosterInfo";

	private Booster.BoosterType _leaderboardBoosterType;

	private int _boostedGames;

	/// <summary>
	/// Maps a booster type to the number of gems it grants; GemsCount reads this table by indexer
	/// using the current type.
	/// </summary>
	private readonly Dictionary<Booster.BoosterType, int> boosterTypeToGemsCount = new Dictionary<Booster.BoosterType, int>
	{
		{
			Booster.BoosterType.PLUS_1_GEM,
			1
		}
	};

	[Newtonsoft.Json.JsonProperty("bType")]
	public Booster.BoosterType LeaderBoosterType
	{
		get
		{
			return this._leaderboardBoosterType;
		}
		set
		{
			this._leaderboardBoosterType = value;
		}
	}

	[Newtonsoft.Json.JsonProperty("bGames")]
	public int BoostedGames
	{
		get
		{
			return this._boostedGames;
		}
		// A negative value is clamped to 0, so setting -3 stores 0; the constructor writes the
		// field directly and does not pass through this clamp.
		set
		{
			this._boostedGames = value;
			if (this._boostedGames < 0)
			{
				this._boostedGames = 0;
			}
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public int GemsCount
	{
		get
		{
			return this.boosterTypeToGemsCount[this._leaderboardBoosterType];
		}
	}

	public Booster(Booster.BoosterType type, int boostedGames)
	{
		this._boostedGames = boostedGames;
		this._leaderboardBoosterType = type;
	}

	public enum BoosterType
	{
		PLUS_1_GEM,
		PLUS_2_GEM
	}
}
