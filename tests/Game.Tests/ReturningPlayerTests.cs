using System.Reflection;
using UnityEngine;
using Xunit;

[Collection(ReturningGame.Name)]
public class ReturningPlayerTests
{
    static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

    // A new player's first start reads its content before it has a sync id, so it asks for no hunt config; the next
    // start asks for it once its content is read, keeps the config the server serves (newer than the game's own,
    // version 0 with no racks) and takes the day's rack from it.
    [Fact]
    public void NextStartTakesTheHuntsDayRackFromTheServedConfig()
    {
        Assert.True(Engine.RunUntil(() => FirstScene.Current is HomeScreenV2, 600));
        Engine.Run(30);
        var config = Field<DbhDataManager.DbhConfigData>(DbhDataManager.instance, "_dbhConfigData");
        string today = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp()).ToString("dd-MM-yyyy");
        Assert.True(config.version > 0);
        Assert.Equal(config.rackList[today], Field<string>(DbhDataManager.instance, "_rackToPlay"));
    }
}
