/*
 * Minimal game-data manager that saves and restores one integer under the key "dint".
 */
using UnityEngine;

public class PSDummyManager : BaseMonoGameDataManager
{
    private int _dummyInteger;

    public override void RestoreContent(JSONObject jObj, int index)
    {
        base.RestoreContent(jObj, index);
        JSONObject field = jObj.GetField("dint");
        // Reset first so a missing field leaves 0. A number is cast and a string is parsed, and a
        // failed parse also gives 0.
        _dummyInteger = 0;
        if (field != null && field.type == JSONObject.Type.NUMBER)
            _dummyInteger = (int)field.n;
        else if (field != null)
            int.TryParse(field.str, out _dummyInteger);
    }

    public override JSONObject ResetContent()
    {
        base.ResetContent();
        return new JSONObject();
    }

    public override JSONObject SaveContent(int index)
    {
        JSONObject obj = base.SaveContent(index);
        obj.AddField("dint", _dummyInteger);
        return obj;
    }

    private void TriggerDummyManagerSave()
    {
        PSGameUtil.RequestSaveContent(this, false);
    }

    public override void FetchProgress()
    {
        // Answers with an empty response right away.
        HandleServerResponse(string.Empty);
    }
}
