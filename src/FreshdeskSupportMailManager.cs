/*
 * Sends support-mail requests to the login server's REST endpoint and shows a toast with the
 * outcome. FetchProgress completes without a request by passing an empty response to the base
 * handler. HandleServerResponse shows a retry toast on failure and returns early; otherwise it
 * dispatches on the action name and then lets the base record the sync.
 */
using UnityEngine;

public class FreshdeskSupportMailManager : BaseGameDataManager
{
    public FreshdeskSupportMailManager(long syncDuration = 0) : base(syncDuration)
    {
    }

    public static FreshdeskSupportMailManager instance { get; private set; }
    public override void Initialize()
    {
        // Set during Initialize, so the static accessor is empty until the manager has been
        // initialized.
        instance = this;
        base.Initialize();
    }

    public override void FetchProgress()
    {
        base.HandleServerResponse(string.Empty);
    }

    public override void SyncToServer(string actionController = Constants.NetworkAction.none, bool forceSync = false)
    {
        base.SyncToServer(actionController, forceSync);
    }

    public void SendFreshDeskEmail(JSONObject jObj)
    {
        // The caller builds the mail body; the response comes back through HandleServerResponse.
        ConnectionWrapper.Conn.SendRequest(PSConstants.LOGIN_SERVER_REST, Constants.ActionController.SupportMailV1.ToString(), Constants.NetworkController.support.ToString(), jObj, true);
    }

    private const string REPORTED_SUCCESSFULLY_TEXT = "Player successfully reported";
    private const string TRY_AGAIN_TEXT = "Please try again";

    override public void HandleServerResponse(string data)
    {
        JSONObject dataJson = new JSONObject(data);
        bool responseSuccess = dataJson.GetField("s").b;
        // The failure path returns before the base handler, so no sync information is recorded for
        // it.
        if (!responseSuccess)
        {
            UIController.instance.ShowToaster(TRY_AGAIN_TEXT, Toaster.Type.REPORT, 2f, null);
            return;
        }

        string action = dataJson.GetField("a").str;

        // If the action name does not parse, actionController keeps the enum's default value and
        // the switch decides from that.
        System.Enum.TryParse(action, out Constants.ActionController actionController);

        switch (actionController)
        {
            case Constants.ActionController.SupportMailV1:
                HandleSupportMailV1Action();
                break;
            default:
                PSGameUtil.LoggerError(nameof(FreshdeskSupportMailManager), nameof(HandleServerResponse), "action not found. Please check the request..");
                break;
        }

        base.HandleServerResponse(data); //update sync info
    }

    private void HandleSupportMailV1Action()
    {
        UIController.instance.ShowToaster(REPORTED_SUCCESSFULLY_TEXT, Toaster.Type.REPORT, 2f, null);
    }
}
