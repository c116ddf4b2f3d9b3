using UnityEngine;
using Xunit;

[Collection(StartedGame.Name)]
public class WordListTests
{
    // The started game loads the shipped word list in the background: its words are playable, others are not.
    [Fact]
    public void ShippedWordListAcceptsItsWordsAndRefusesOthers()
    {
        Assert.True(Engine.RunUntil(() => WordListManager.CheckIfWordPlayable("HOUSE"), 600));
        Assert.False(WordListManager.CheckIfWordPlayable("HOUSZ"));
    }
}
