using System.Reflection;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SignInWithApple;
using Xunit;

[Collection(StartedGame.Name)]
public class SignInTests
{
    static WellaLor.BaseScreen Top => PSScreenManager.GetTopMostBaseScreen();

    // From home to the profile's edit popup (the home's profile picture, the profile's edit button), where the player
    // taps a login button: the multiple-logins popup the login ends on, with the server's account on its server card.
    static MultipleLoginsPopup LoginFromProfile(System.Action<EditProfilePopupV3> tap, int serverCoins)
    {
        UIController.instance.ShowHomeScreen();
        Engine.Run(30);
        Object.FindObjectOfType<TopNavHud>(true).ProfilePictureClicked();
        Engine.Run(30);
        Assert.IsType<ProfileScreen>(Top).EditProfileClicked();
        Engine.Run(30);
        tap(Assert.IsType<EditProfilePopupV3>(Top));
        Assert.True(Engine.RunUntil(() => Top is MultipleLoginsPopup popup && popup.cachedServerData.Cash == serverCoins, 300), "top " + Top?.GetType().Name);
        var shown = (MultipleLoginsPopup)Top;
        var serverCard = World.Field<UserAccountSelectUIModel>(World.Field<UserAccountSelectCard>(shown, "_serverCard"), "_accountSelectUICard");
        Assert.Equal(serverCoins.ToString(), World.Field<WELREREN.WELRERENText>(serverCard._coinsCounter, "coinsCounterText").text);
        return shown;
    }

    // A card chosen and confirmed: the popup's confirmation's yes button.
    static void Confirm(MultipleLoginsPopup popup, System.Action chooseCard)
    {
        chooseCard();
        Engine.Run(30);
        World.Field<UnityEngine.UI.Button>(popup, "confirmYes").onClick.Invoke();
        Engine.Run(60);
    }

    // A Facebook login (the profile popup's Facebook button) to an account the server holds with other progress offers
    // the device's and the server's progress: the device card keeps the device's. An Apple login to another such
    // account: the server card takes the server's progress. Either way the player is back on their screens, with no
    // loading screen left up.
    [Fact]
    public void LoginToAnAccountWithOtherProgressOffersTheDevicesOrTheServers()
    {
        World.LeaveTutorial();
        // The profile's edit popup in its V3 form, whose buttons log in with Facebook and Apple.
        GameServerHost.Server.ExperimentConfig += ";pop_up_ui:1:9:1:1:{0,1}";
        ExperimentWrapper.Instance.SyncToServer("none", true);
        Engine.Run(30);
        string device = UserWrapper.Instance.SyncId;
        int deviceCoins = Economy.instance.Coins;
        World.OtherUser("Sam Reed", "US", new JObject { ["lt"] = "1", ["fbId"] = "fb-sam" }, 4321);
        string ann = World.OtherUser("Ann Lee", "US", new JObject { ["lt"] = "3", ["appleid"] = "apple-ann" }, 1234);

        var popup = LoginFromProfile(p => { FacebookTestHooks.LogInNextAs("fb-sam", "Sam Reed", "sam@example.com"); p.FacebookButtonClicked(); }, 4321);
        Confirm(popup, popup.ChooseDevice);
        Assert.Equal(device, UserWrapper.Instance.SyncId);
        Assert.Equal(deviceCoins, Economy.instance.Coins);
        Assert.IsNotType<LoadingScreen>(Top);
        Assert.IsType<ProfileScreen>(FirstScene.Current);

        popup = LoginFromProfile(p => { SignInWithAppleTestHooks.LogInNextAs("apple-ann", "Ann Lee", "ann@example.com"); p.AppleLogin(); }, 1234);
        Confirm(popup, popup.ChooseServer);
        Assert.Equal(ann, UserWrapper.Instance.SyncId);
        Assert.True(Engine.RunUntil(() => Economy.instance.Coins == 1234, 300), "coins " + Economy.instance.Coins);
        Assert.IsNotType<LoadingScreen>(Top);
        Assert.IsType<HomeScreenV2>(FirstScene.Current);
    }
}
