/*
 * Holds the player's coin balance in a static field behind a lazily created singleton, caps it at
 * the IAP default maximum, and requests a game save after each add or subtract. Add and subtract
 * also log a cash counter when a tracking value is given, and a wallet balance is tracked every
 * time entities are read. The balance is written into the game JSON as a string by
 * AddEconomyFields and read back by RestoreContent.
 */
using UnityEngine;


public class Economy
{
	public const string COINS = "csh";
	private const string COINS_INCREMENT = "cshi";
	private const string COINS_INCREMENT_TEMP = "cshit";
	private const string COINS_DECREMENT = "cshd";
	private const string COINS_DECREMENT_TEMP = "cshdt";

	public const int NEW_ECONOMY_MULTIPLIER = 10;
	// The factor EconomyChangesPopup scales the coins held from before the change by.
	public const int OLD_COINS = NEW_ECONOMY_MULTIPLIER;

	// Tracking values for coins earned.
	public const string EARN = "earn";
	public const string W2E = "w2e";

	public static Economy instance;

    /// <summary>
    /// Static, so every Economy instance shares this one balance, including instances created
    /// outside Instance.
    /// </summary>
    private static int coins = 0;
	
	/// <summary>
	/// Creating the singleton subscribes wallet tracking, so it must be created before entities are
	/// read for that tracking to fire.
	/// </summary>
	public static Economy Instance
	{
		get {
			if (instance == null) {
				instance = new Economy();
			}
			return instance;
		}
	}
  
	public Economy ()
	{
        PSEngineEvents.onAllEntititesRead += SendWalletBalanceTracking;
    }

	~Economy()
	{
        PSEngineEvents.onAllEntititesRead -= SendWalletBalanceTracking;
    }

    /// <summary>
    /// Coin values are those of the new economy (NEW_ECONOMY_MULTIPLIER times the old ones).
    /// </summary>
    public bool IsNewEconomyEnabled => true;

    /// <summary>
    /// Looks up the free coin grant for the current pricing experiment.
    /// </summary>
    public static int INITIAL_COIN_GRANT {
        get => RuntimeWrapper.FreeCoins[Experiments.IapPricing].coins;
    }

    public int Coins
    {
        get {
            return coins;
        }
        // Only the upper bound is enforced; subtracting more than is held leaves a negative
        // balance.
        set {
            coins = value;

			if (coins > IAPScriptableObject.DEFAULT_COIN_MAX_VALUE)
				coins = IAPScriptableObject.DEFAULT_COIN_MAX_VALUE;
        }
    }

    public int TotalCoins
    {
        get
        {
            return coins;
        }
    }

    /// <summary>
    /// Inventory is credited with the full amount even when the cap clips Coins; the tracked total
    /// is the capped balance.
    /// </summary>
    public void AddCoins(int coinsToAdd, string trackP = "", string trackC = "",string trackO="")
	{
        InventoryManager.Instance.AddItemToInventoryList("Coins", coinsToAdd);
		Coins += coinsToAdd;
		
		PSGameUtil.RequestSaveContent(Game.GameInstance, true);

		if(!string.IsNullOrEmpty(trackP))
			Track.TrackCounter("cash", trackP, trackC, trackO, TotalCoins.ToString(), coinsToAdd.ToString());
	}

	/// <summary>
	/// The tracked amount carries a leading minus, e.g. 50 is tracked as "-50".
	/// </summary>
	public void SubtractCoins(int coinsToSubtract, string trackP = "", string trackC = "", string trackO = "",string trackS="")
	{
		Coins -= coinsToSubtract;

		PSGameUtil.RequestSaveContent(Game.GameInstance, true);

		if (!string.IsNullOrEmpty(trackP))
			Track.TrackCounter("cash", trackP, trackC, trackO, TotalCoins.ToString(),"-"+ coinsToSubtract.ToString(),trackS);
	}

    /// <summary>
    /// E.g. a reward of 25 becomes 250.
    /// </summary>
    public int GetValueForNewEconomy (int reward)
	{
		return reward * NEW_ECONOMY_MULTIPLIER;
	}

    public JSONObject AddEconomyFields(JSONObject jobj)
    {
        jobj.AddField(COINS, Coins.ToString());
        return jobj;
    }
    
	/// <summary>
	/// Writes the static field directly, bypassing the cap; an unparsable value sets coins to 0,
	/// and a missing field keeps the current balance.
	/// </summary>
	public void RestoreContent (JSONObject obj)
	{
		if (obj.HasField(COINS))
			int.TryParse (obj.GetField (COINS).str, out coins);
    }

    private void SendWalletBalanceTracking(params object[] args)
	{
		Track.TrackCounter("wallet", "", "", TotalCoins.ToString());
	}

    /// <summary>
    /// Goes through the Coins setter, so the maximum cap still applies.
    /// </summary>
    public void SetCashValueFromDebugMenu(int coins)
    {
        Coins = coins;
    }
}
