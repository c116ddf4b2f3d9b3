using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace common_infra.Unity.Sytezo
{    
    /// <summary>
    /// Serialized as {"callback": name, "exit": flag}. The name must match a handler method on
    /// SytezoFlutterBridge.
    /// </summary>
    public class SytezoQuestCallback {
        readonly bool _exit;
        readonly string _callback;
        public SytezoQuestCallback(string callback, bool exit)
        {
            _callback = callback;
            _exit = exit;
        }

        /// <summary>
        /// A new JObject is built on every call, so callers can change the result without affecting
        /// this instance.
        /// </summary>
        public JObject GetJson() 
        {
            JObject json = new JObject()
            {
                {"callback" , _callback},
                {"exit" , _exit },
            };

            return json;
        }
    }

    /// <summary>
    /// this script has the expected callback/params to sytezo sdk from client side.
    /// 
    /// we need callback implementation for each quests type
    /// </summary>
    public class SytezoQuestTypeParams
    {
        readonly SytezoQuestCallback _callback;
        readonly string _questType = "";

        public SytezoQuestCallback ActionCallback { get; set; } = null;
        public string ProgressKey { get; set; } = "";
        public string Icon { get; set; } = ""; //Material design icons.
        public bool Redirect { get; set; } = false;
        public bool Online { get; set; } = false;
        public List<string> DailyQuestList { get; set; } = null; //for monthly placeholders, sendKeyValuePair: false
        public List<float> QuestColor { get; set; } = null; //4 values RGBA, on platformchannel expect values from 0 to 1
        public List<float> QuestColorGradient { get; set; } = null; //4 values RGBA, on platformchannel expect values from 0 to 1
        public JObject DescriptionSubstitutes { get; set; } = null; //Some questType may have complex description text. 
        public SytezoQuestTypeParams(string questType)
        {
            _questType = questType;
        }

        public string GetQuestType() 
        {
            return _questType;
        }

        /// <summary>
        /// Only questActionCallback, progressKey, icon, redirect, online and dqList are written.
        /// Any other property set on this object never reaches the native side.
        /// </summary>
        public JObject GetJson() 
        {
            JObject json = new JObject();
            // The callback key is left out entirely when ActionCallback is null, rather than being
            // sent as null.
            if(ActionCallback != null)
            {
                json["questActionCallback"] = ActionCallback.GetJson();
            }
            
            json["progressKey"] = ProgressKey;
            json["icon"] = Icon;
            json["redirect"] = Redirect;
            json["online"] = Online;

            // dqList is left out when DailyQuestList is null, while an empty list is sent as [].
            if(DailyQuestList != null)
            {
                json["dqList"] = JArray.FromObject(DailyQuestList);
            }

            return json;
        }
    }
}
