using System.Collections.Generic;
using System.Linq;
using StateMachine;
using UnityEngine;
using WELREREN;
using Xunit;

public class RulesTests
{
    static MultiPlayerGame NewGame()
    {
        World.Fresh();
        new GameObject("GameManager").AddComponent<StateMachineManager>();
        LetterBag.tileDrawScriptableObject = ScriptableObject.CreateInstance<TileDrawScriptableObject>();
        return new MultiPlayerGame { CurrentPlayer = new MultiPlayerGame.PlayerMetaData(), OpponentPlayer = new MultiPlayerGame.PlayerMetaData() };
    }

    // "CAB" = C3 A1 B3 on row 0: letter values x round (no move yet counts as round 1), DL/TL on the letter, the last DW/TW on the word.
    [Theory]
    [InlineData("000", 0, 7)]
    [InlineData("100", 1, 10)]
    [InlineData("020", 1, 9)]
    [InlineData("003", 1, 14)]
    [InlineData("004", 1, 21)]
    [InlineData("043", 1, 14)]
    public void RowScoreCountsRoundAndBonusSquares(string squares, int round, int expected)
    {
        var game = NewGame();
        game.CurrentPlayer.LastPlayedMove = new MultiPlayerGame.LastPlayedMove("", -1, round);
        game.GridData = new Dictionary<int, List<ScoreMultiplier>> { [0] = squares.Select(c => (ScoreMultiplier)(c - '0')).ToList() };
        Assert.Equal(expected, game.CalculateRowScore("cab", 0, MultiPlayerGame.PlayerType.PLAYER));
    }

    // A new board: rows of 3 to 7 squares, one letter bonus a row (three DL), DW ending rows 3 and 4, TW ending row 5.
    [Fact]
    public void GeneratedBoardPlacesTheBonusSquares()
    {
        var game = NewGame();
        game.GenerateGridData();
        var rows = Enumerable.Range(0, 5).Select(r => game.GridData[r]).ToList();
        Assert.Equal(new[] { 3, 4, 5, 6, 7 }, rows.Select(r => r.Count));
        Assert.All(rows, r => Assert.Equal(1, r.Count(m => m == ScoreMultiplier.DL || m == ScoreMultiplier.TL)));
        Assert.Equal(3, rows.Count(r => r.Contains(ScoreMultiplier.DL)));
        Assert.Equal(new[] { ScoreMultiplier.NONE, ScoreMultiplier.NONE, ScoreMultiplier.DW, ScoreMultiplier.DW, ScoreMultiplier.TW },
            rows.Select(r => r.Last() >= ScoreMultiplier.DW ? r.Last() : ScoreMultiplier.NONE));
        Assert.Equal(3, rows.Sum(r => r.Count(m => m >= ScoreMultiplier.DW)));
    }

    // Five rows each filled to the last square earn the 100-point bingo on the device total (not the server's); one short word loses it.
    [Fact]
    public void FullBoardEarnsTheBingoBonus()
    {
        var game = NewGame();
        var me = game.CurrentPlayer;
        var words = new[] { "CAB", "CABS", "CABIN", "CABINS", "CABINET" };
        for (int row = 0; row < 5; row++)
            me.UpdatePlayerMovesScores(row, words[row], 10, row + 1);
        Assert.Equal(150, game.CalculateOverallScore(me));
        Assert.Equal(50, game.CalculateOverallScore(me, backEndOnly: true));
        me.playerMoves[4] = "CABINS";
        Assert.Equal(50, game.CalculateOverallScore(me));
    }

    // A word is playable only when it is in the loaded list and not an explicit word, whatever its case.
    [Fact]
    public void WordNotInTheListIsRefused()
    {
        World.Fresh();
        var dictionary = ScriptableObject.CreateInstance<DictionaryScriptableObject>();
        dictionary.words = new[] { "cat", "dog", "arse" };
        dictionary.scores = new[] { 5, 3, 1 };
        WordListManager.LoadWordDictionaryNew(dictionary);
        Assert.True(WordListManager.CheckIfWordPlayable("CAT"));
        Assert.False(WordListManager.CheckIfWordPlayable("TAC"));
        Assert.False(WordListManager.CheckIfWordPlayable("ARSE"));
    }

    // Profile edit offers to save only a name that is not empty or blank (the save button turns green only then).
    [Theory]
    [InlineData("", false)]
    [InlineData("   ", false)]
    [InlineData("Max", true)]
    public void EmptyNameIsRefusedInProfileEdit(string typed, bool saveOffered)
    {
        World.Fresh();
        Game.GameInstance.Name = "Sam";
        var popup = new GameObject("EditProfilePopupV3").AddComponent<EditProfilePopupV3>();
        var input = Wire<WELRERENInputField>(popup, "inputField");
        var save = Wire<WELRERENGradient>(popup, "updateProfileButtonGradient");
        save.gameObject.AddComponent<UnityEngine.UI.Image>();
        Wire<WELRERENText>(popup, "feedbackTextForInput");
        Wire<PSTrueShadow>(popup, "_depthShadow");
        input.text = typed;
        popup.OnInputValueChanged();
        Assert.Equal(saveOffered ? WELRERENColorType.Green : WELRERENColorType.Neutrals, save.m_Color1_In_Palette.colorTyping);
    }

    // After the free swaps a swap costs the runtime "swap_pricing_new" price (RuntimeConfigTests), 350 when none was sent.
    [Fact]
    public void SwapPriceAfterTheFreeSwapsIs350WhenTheRuntimeSendsNone()
    {
        World.Fresh();
        RuntimeWrapper.Instance.RestoreContent(new JSONObject("{\"runtime\":{},\"lastUpdate\":\"1\"}"), 0);
        Assert.Equal(350, MultiPlayerGame.MaximumCoinsForSwap);
    }

    // A cross-game record of a user without an advertiser id, read back, keeps their coin wallet, payer flag and social flag.
    [Fact]
    public void CrossGameRecordWithoutAdvertiserIdKeepsItsLastFields()
    {
        var s = new AllGamesDataModel { gameId = 3, refId = "r1", advertiserId = "", coinWallet = 500, payerflag = 1, fbFlag = 1 }.Serialize();
        var back = new AllGamesDataModel().Deserialize(s.Split(':'));
        Assert.Equal((500, 1, 1), (back.coinWallet, back.payerflag, back.fbFlag));
    }

    // A themed inner shadow (as a prefab sets it) shows at twice the table's blur size and offset.
    [Fact]
    public void ThemedInnerShadowDoublesItsSizeAndOffset()
    {
        World.Fresh();
        var shadow = new GameObject("Counter").AddComponent<PSTrueShadow>();
        var level = WELRERENTheme.InnerShadowLevels.Counter_InnerShadow;
        foreach (var (field, value) in new (string, object)[] { ("_useThemes", true), ("_shadowType", WELRERENTheme.WELRERENShadowType.Inner),
            ("_innerShadowLevel", level), ("_themedColor", new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._1)) })
            typeof(PSTrueShadow).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(shadow, value);
        shadow.OnThemedSetup();
        var row = WELRERENTheme.innerShadowPropertyMap[level];
        Assert.Equal((2f * row.blurrSize, 2f * row.offsetDistance), (shadow.Size, shadow.OffsetDistance));
    }

    // A serialized reference as the popup's prefab sets it: a child object holding the component.
    static T Wire<T>(Component owner, string field) where T : Component
    {
        var part = new GameObject(field).AddComponent<T>();
        part.transform.SetParent(owner.transform);
        owner.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(owner, part);
        return part;
    }
}
