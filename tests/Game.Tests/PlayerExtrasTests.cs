using Firebase.Messaging;
using UnityEngine;
using Xunit;

[Collection(StartedGame.Name)]
public class PlayerExtrasTests
{
    // The started game's new player goes on as a guest and leaves the tutorial, as the Player does.
    public PlayerExtrasTests()
    {
        Assert.True(Engine.RunUntil(() => { NewPlayer.Act(); return !string.IsNullOrEmpty(Game.GameInstance.RefId) && FTUEManager.Instance.isFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_ONBOARDING); }, 3000));
        Engine.Run(30);
    }

    // The push token reaches the server with the player's save; a push telling of a refused photo removes it.
    [Fact]
    public void PushTokenReachesTheServerAndARefusedPhotoPushRemovesThePicture()
    {
        string token = FirebaseMessaging.GetTokenAsync().Result;
        string syncId = UserWrapper.Instance.SyncId;
        Assert.True(Engine.RunUntil(() => GameServerHost.Server.GameSaves.TryGetValue(syncId, out var save) && (string)save["pushid"] == token, 300));

        Game.GameInstance.OnPhotoUploaded(Game.GameInstance.GetProfilePicName(), Game.ProfilePicType.CUSTOM, true);
        FirebaseMessaging.Deliver(token, new System.Collections.Generic.Dictionary<string, string>
        {
            ["infoNotifData"] = "{\"message\":\"refused\",\"displayType\":\"profileimage_upload_error\"}"
        });
        Engine.Run(10);
        Assert.Equal(Game.ProfilePicType.NONE, Game.GameInstance.ProfilePicTypeSet);
    }

    // The notification permission prompt, as the popup queue's alternate callback shows it: the device's refusal
    // is kept with the prompt's count, and a refused prompt is not shown again.
    [Fact]
    public void RefusedNotificationPermissionIsKeptAndNotAskedAgain()
    {
        var handler = NotificationPermissionHandler.Instance;
        int shown = handler.GetPopupShownCount();
        NativeNotificationPermissionPopup.TriggerAlternateCallback();

        Assert.False(handler.CheckNotifPermission());
        Assert.Equal(shown + 1, PlayerPrefs.GetInt("permission_popup_show_count"));
        Assert.Equal(1, PlayerPrefs.GetInt("notification_permission_status"));
        Assert.False(handler.CanShowNativePopup());
        NativeNotificationPermissionPopup.TriggerAlternateCallback();
        Assert.Equal(shown + 1, handler.GetPopupShownCount());
    }
}
