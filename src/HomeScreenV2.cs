/*
 * Builds the home screen each time it is shown. PostShow runs a fixed sequence: it records show
 * counts, sets a first-view flag, turns off vertical scrolling, and fills the promo, carousel,
 * game-modes and active-games sections. It then sends tracking counters that it reads back from
 * the active-games section. The promo area holds one left card and, after any right-card choice,
 * just one of three right-hand cards. Each card is instantiated from its bundle reference only
 * when its field is null, and the other right cards are destroyed. Awake subscribes to purchase
 * events from two right cards, which re-run the right-card choice, and to Motd assignment, which
 * fires tracking; OnDestroy removes all three subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZallaVan;
using WellaLor;
using WELREREN;
using static Tracking;
using UnityEngine;
using UnityEngine.UI;
using ScreenType = ZallaVan.ScreenType;

public class HomeScreenV2 : TweenedScreen
{
    #region Type Definitions

    /// <summary>
    /// Rebuilt from zero by CalculateTrackingParams on every show. YourMoveGames holds the
    /// section's total your-move count, while yourMoveGamesCount counts only your-move games that
    /// are neither auto-started nor pending requests.
    /// </summary>
    private struct TrackingParams
    {
        public int realPlayerGames;
        public int instantBotGames;
        public int shortBotGames;
        public int longBotGames;
        public int newGameRequests;
        public int autoGameStarts;
        public int YourMoveGames;
        public int TheirMoveGamesCount;
        public int ResultsGamesCount;
        public int motdGames;
        public int yourMoveGamesCount;
    }

    #endregion
    
    #region Static Accessors

    /// <summary>
    /// Assigned in Awake, so with several instances it refers to the one awakened last.
    /// </summary>
    public static HomeScreenV2 instance { get; private set; }

    #endregion
    
    #region Serialized Fields
    
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private ActiveGamesSection _activeGamesSection;
    public ActiveGamesSection ActiveGamesSection => _activeGamesSection;
    [SerializeField] private GameModesSection _gameModesSection;
    [SerializeField] private CarouselSection _carouselSection;
    public CarouselSection CarouselSection => _carouselSection;
    [SerializeField] private Transform _promoSectionTransform;
    [SerializeField] private ScrollRect _scrollRect;
    [Space]
    [Header("PREFAB REFERENCES")]
    [SerializeField] private GameObjectBundleReference _leftPromoCardBundleReference;
    [SerializeField] private GameObjectBundleReference _rightPromoCardDlrBundleReference;
    [SerializeField] private GameObjectBundleReference _rightPromoCardIAPDealsBundleReference;
    [SerializeField] private AssetBundleReference<GameObject> _rightPromoCardNoAdsPackBundleReference;
    #endregion

    #region Promo Cards

    private PromoCardLeft _promoCardLeft;
    private PromoCardRightDLR _promoCardRightDlr;
    private PromoCardRightIAPDeals _promoCardRightIAPDeals;
    private PromoCardRightNoAdsPackage _promoCardRightNoAdsPackage;

    #endregion
    
    private TrackingParams _trackingParams;
    
    #region Public APIs - Game Object Lifecycle

    /// <summary>
    /// The handlers are attached to static events, so the matching removals in OnDestroy are what
    /// stop a destroyed screen from still being called.
    /// </summary>
    private void Awake()
    {
        instance = this;
        PromoCardRightIAPDeals.OnCoinPackPurchasedSuccessfully += SetupRightPromoCard;
        PromoCardRightNoAdsPackage.OnNoAdsPackPurchasedSuccessfully += SetupRightPromoCard;
        MotdDataManager.OnNewMotdAssigned += FireNewMotdAssignTracking;
    }

    /// <summary>
    /// Order matters: SetupActiveGamesSection must run before the two tracking calls, which read
    /// its counts and its move-panel list. The base PostShow is not called directly; the coroutine
    /// calls it after WaitForEndOfFrame.
    /// </summary>
    public override void PostShow()
    {
        CheckAndSetHomeScreenFtueKey();
        LastScreenShownTimes.Instance.IncrementTotalShownCountForScreenInDay<HomeScreenV2>();
        SetupScrollMovement();
        SetupPromoSection();
        SetupCarouselSection();
        SetupGameModesSection();
        SetupActiveGamesSection();
        SendViewTracking();
        SendHomeScreenGamesTracking();
        if (EventsManager.Instance != null)
        {
            EventsManager.Instance.CheckEventRequirements();
        }
        CheckAndShowDbhToaster();
        StartCoroutine(TriggerPostShowAutoPopups());
    }

    private IEnumerator TriggerPostShowAutoPopups()
    {
        yield return new WaitForEndOfFrame();
        base.PostShow();
    }
    /// <summary>
    /// Increments the all-time show count; the per-day count is incremented separately in PostShow.
    /// The first-view flag is set only once that count exceeds 1. For example, the first show gives
    /// count 1 and leaves the flag unset, and the second gives 2 and sets it.
    /// </summary>
    private void CheckAndSetHomeScreenFtueKey()
    {
        if (LastScreenShownTimes.Instance != null)
        {
            LastScreenShownTimes.Instance.IncrementTotalShownCountForScreen<HomeScreenV2>(false);
        }
        
        if (!FTUEManager.Instance.isFTUEPlayed("FTUE_HOME_SCREEN_FIRST_VIEW") && LastScreenShownTimes.Instance.GetTotalShownCountForScreen<HomeScreenV2>() > 1L )
        {
            FTUEManager.Instance.SetFTUEPlayed("FTUE_HOME_SCREEN_FIRST_VIEW");
        }
    }

    private void SetupScrollMovement()
    {
        // Vertical scrolling is switched off again on every show, whatever state the ScrollRect
        // was left in.
        _scrollRect.vertical = false;
    }

    private void SetupPromoSection()
    {
        SetupLeftPromoCard();
        SetupRightPromoCard();
    }

    private void SetupCarouselSection()
    {
        _carouselSection.Init();
    }

    /// <summary>
    /// Chooses the right card by priority. A claimable daily bonus comes first, then IAP deals,
    /// then the no-ads pack, and the DLR card is the fallback, where it shows its claimed or locked
    /// state. Purchase events also call this, so a bought pack makes the choice run again.
    /// </summary>
    private void SetupRightPromoCard()
    {
        var dailyBonusEvent =
            (DailyBonusEvent)EventsManager.Instance.GetActiveEvent("DailyBonusEvent");
        
        if (dailyBonusEvent != null && DailyBonusEvent.CanClaimDailyLoginReward())
        {
            ShowRightCardDLR();
            return;
        }

        if (PromoCardRightIAPDeals.CanShowIAPDealsPromo())
        {
            ShowRightCardIAPDeals();
            return;
        }

        if (NoAdsManager.Instance.CanShowNoAdsPackageDeal())
        {
            ShowRightCardNoAdsPack();
            return;
        }
        ShowRightCardDLR();
    }

    /// <summary>
    /// Reuses the existing card or instantiates it under the promo section. The other two right
    /// cards are destroyed and their fields nulled, so the null checks in the other Show methods
    /// rebuild them if they are chosen later.
    /// </summary>
    private void ShowRightCardNoAdsPack()
    {
        if (_promoCardRightNoAdsPackage == null)
        {
            var prefab = Instantiate(_rightPromoCardNoAdsPackBundleReference.GetAsset(), _promoSectionTransform);
            _promoCardRightNoAdsPackage = prefab.GetComponent<PromoCardRightNoAdsPackage>();
        }
        
        if (_promoCardRightDlr != null)
        {
            Destroy(_promoCardRightDlr.gameObject);
            _promoCardRightDlr = null;
        }

        if (_promoCardRightIAPDeals != null)
        {
            Destroy(_promoCardRightIAPDeals.gameObject);
            _promoCardRightIAPDeals = null;
        }
            
        _promoCardRightNoAdsPackage.Init();
    }

    /// <summary>
    /// The IAP deals and no-ads cards are removed here, so only this right-hand card stays under
    /// the promo section.
    /// </summary>
    private void ShowRightCardDLR()
    {
        if (_promoCardRightDlr == null)
        {
            var prefab = Instantiate(_rightPromoCardDlrBundleReference.GetAsset(), _promoSectionTransform);
            _promoCardRightDlr = prefab.GetComponent<PromoCardRightDLR>();
        }
        
        if (_promoCardRightIAPDeals != null)
        {
            Destroy(_promoCardRightIAPDeals.gameObject);
            _promoCardRightIAPDeals = null;
        }
        
        if (_promoCardRightNoAdsPackage != null)
        {
            Destroy(_promoCardRightNoAdsPackage.gameObject);
            _promoCardRightNoAdsPackage = null;
        }

        _promoCardRightDlr.Init();
    }
    
    /// <summary>
    /// Same create-or-reuse and destroy-the-others pattern as ShowRightCardNoAdsPack, this time
    /// keeping the IAP deals card.
    /// </summary>
    private void ShowRightCardIAPDeals()
    {
        if (_promoCardRightIAPDeals == null)
        {
            var prefab = Instantiate(_rightPromoCardIAPDealsBundleReference.GetAsset(), _promoSectionTransform);
            _promoCardRightIAPDeals = prefab.GetComponent<PromoCardRightIAPDeals>();
        }
        
        if (_promoCardRightDlr != null)
        {
            Destroy(_promoCardRightDlr.gameObject);
            _promoCardRightDlr = null;
        }
        
        if (_promoCardRightNoAdsPackage != null)
        {
            Destroy(_promoCardRightNoAdsPackage.gameObject);
            _promoCardRightNoAdsPackage = null;
        }

        _promoCardRightIAPDeals.Init();
    }
    
    /// <summary>
    /// The left card is instantiated once and kept across shows; only Init runs again each time.
    /// </summary>
    private void SetupLeftPromoCard()
    {
        if (_promoCardLeft == null)
        {
            var prefab = Instantiate(_leftPromoCardBundleReference.GetAsset(), _promoSectionTransform);
            _promoCardLeft = prefab.GetComponent<PromoCardLeft>();
        }
        _promoCardLeft.Init();
    }

    private void SetupGameModesSection()
    {
        _gameModesSection.Init();
    }

    private void SetupActiveGamesSection()
    {
        _activeGamesSection.Init();
    }
    
    /// <summary>
    /// Sends the section's your-move, their-move and result counts as strings. It relies on
    /// SetupActiveGamesSection having run earlier in PostShow.
    /// </summary>
    private void SendViewTracking()
    {
        var yourMoveGamesCount = _activeGamesSection.GetYourMoveGamesCount().ToString();
        var theirMoveGamesCount = _activeGamesSection.GetTheirMoveGamesCount().ToString();
        var resultGamesCount = _activeGamesSection.GetResultGamesCount().ToString();
        Track.TrackCounter("main", "footer", "game", yourMoveGamesCount, theirMoveGamesCount, resultGamesCount);
    }
    
    private void SendHomeScreenGamesTracking()
    {
        CalculateTrackingParams();
        // Collapsed to a flag: any positive motdGames value is sent as 1 and zero as 0, so three
        // Motd games still report 1.
        int motdGamesCount = _trackingParams.motdGames > 0 ? 1 : 0;
        
        Track.TrackCounter("main", "footer", "game", "view",
            _trackingParams.YourMoveGames.ToString(),
            _trackingParams.TheirMoveGamesCount.ToString(),
            _trackingParams.ResultsGamesCount.ToString());

        Track.TrackCounter("your_move", "", "games_split",
            _trackingParams.realPlayerGames.ToString(),
            _trackingParams.instantBotGames.ToString(),
            _trackingParams.shortBotGames.ToString(),
            _trackingParams.longBotGames.ToString());

        Track.TrackCounter("your_move", "", "status_split",
            _trackingParams.newGameRequests.ToString(),
            _trackingParams.autoGameStarts.ToString(),
            _trackingParams.yourMoveGamesCount.ToString(),
            motdGamesCount.ToString());
    }
   
    #endregion

    #region Tracking
    
    /// <summary>
    /// Runs for each new Motd assignment. It tracks the friend type of the Motd's SyncId with the
    /// sanitised SyncId, then sends the debug counter.
    /// </summary>
    private void FireNewMotdAssignTracking(Motd motd)
    {
        Track.TrackCounter("game", "motd", "assign", "main",
            FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(motd.SyncId),
            "", Util.SanitizeBotRefIdForTracking(motd.SyncId));
        
        SendMotdDebugTracking();
    }
    
    /// <summary>
    /// A null friends list, a null random-players manager or a null server list each count as 0, so
    /// the debug counter is still sent with partial data.
    /// </summary>
    private void SendMotdDebugTracking()
    {
        int friendsCount = 0;
        if (FriendsDataManager.FriendsDataManagerInstance.PSFriendsList != null)
        {
            friendsCount = FriendsDataManager.FriendsDataManagerInstance.PSFriendsList.Count;
        }

        int randomPlayers = 0;
        if (RandomPlayersDataManager.instance != null && RandomPlayersDataManager.instance.
                GetRandomPlayersFromServer() != null)
        {
            randomPlayers = RandomPlayersDataManager.instance.GetRandomPlayersFromServer().Count;
        }
        
        Track.TrackCounter("debug", "motd", friendsCount.ToString(), "", randomPlayers.ToString());
    }
    
    /// <summary>
    /// Resets every counter, copies the three section totals, then walks each move panel's MpGame
    /// and skips panels whose game is null. One game can add to several counters. For example, a
    /// BOT_INSTANT game the user auto-started in the background that still awaits acceptance
    /// increments instantBotGames, autoGameStarts and newGameRequests. It is left out of
    /// yourMoveGamesCount even on the user's turn.
    /// </summary>
    private void CalculateTrackingParams()
    {
        _trackingParams = new TrackingParams();
        
        _trackingParams.TheirMoveGamesCount = _activeGamesSection.GetTheirMoveGamesCount();
        _trackingParams.ResultsGamesCount = _activeGamesSection.GetResultGamesCount();
        _trackingParams.YourMoveGames = _activeGamesSection.GetYourMoveGamesCount();

        // A null panel list leaves every per-game counter at zero, while the three totals above
        // are still set.
        List<GameObject> movePanelGameObjects = _activeGamesSection.GetMovePanelGameObjectList();
        if (movePanelGameObjects != null)
        {
            var movePanelV2List = new List<MovePanelV2>();
            int length = movePanelGameObjects.Count;
            for (int i = 0; i < length; i++)
            {
                var movePanel = movePanelGameObjects[i].GetComponent<MovePanelV2>();
                movePanelV2List.Add(movePanel);
            }
            
            int count = movePanelV2List.Count;
            for (int i = 0; i < count; i++)
            {
                MovePanelV2 movePanelV2 = movePanelV2List[i];
                MultiPlayerGame multiPlayerGame = movePanelV2.MpGame;
                if (multiPlayerGame == null)
                {
                    continue;
                }

                if (MultiplayerGameDataManager.IsRealPlayerGame(multiPlayerGame.GetGameType))
                {
                    _trackingParams.realPlayerGames++;
                }

                // Three separate ifs test the same bot type, so a game adds to at most one bot
                // counter.
                if (multiPlayerGame.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT )
                {
                    _trackingParams.instantBotGames++;
                }
                if (multiPlayerGame.GetBotGameType == MultiPlayerGame.BotGameType.BOT_SHORT)
                {
                    _trackingParams.shortBotGames++;
                }
                if ( multiPlayerGame.GetBotGameType == MultiPlayerGame.BotGameType.BOT_LONG)
                {
                    _trackingParams.longBotGames++;
                }

                bool autoGameStart = false;
                bool requestGame = false;
                // Counts as an auto start only when the game was created automatically in the
                // background and its creator is the current user's SyncId.
                if (multiPlayerGame.CreationType ==
                    MultiPlayerGame.GameCreationType.SELF_STARTED_AUTOMATIC_IN_BACKGROUND
                    && multiPlayerGame.CreatedBy == UserWrapper.Instance.SyncId)
                {
                    _trackingParams.autoGameStarts++;
                    autoGameStart = true;
                }

                // A game whose current player has not accepted counts as a new request whoever's
                // turn it is.
                if (!multiPlayerGame.CurrentPlayer.AcceptedGame)
                {
                    requestGame = true;
                    _trackingParams.newGameRequests++;
                }

                if (multiPlayerGame.IsMyTurn() && !(autoGameStart || requestGame))
                {
                    _trackingParams.yourMoveGamesCount++;
                }
            }
        }
    }
    
    #endregion

    /// <summary>
    /// Shows the pending text once, with 1f as the duration argument. It then clears the text
    /// through SetToasterString so the next show does not repeat it.
    /// </summary>
    private void CheckAndShowDbhToaster()
    {
        if (!String.IsNullOrEmpty(DbhDataManager.toasterText))
        {
            UIController.instance.ShowToaster(DbhDataManager.toasterText, Toaster.Type.INFO, 1f);
            DbhDataManager.SetToasterString(string.Empty);
        }
    }

    /// <summary>
    /// Removes the three handlers added in Awake.
    /// </summary>
    private void OnDestroy()
    {
        PromoCardRightIAPDeals.OnCoinPackPurchasedSuccessfully -= SetupRightPromoCard;
        PromoCardRightNoAdsPackage.OnNoAdsPackPurchasedSuccessfully -= SetupRightPromoCard;
        MotdDataManager.OnNewMotdAssigned -= FireNewMotdAssignTracking;
    }
}
