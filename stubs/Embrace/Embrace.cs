// Stand-in for the Embrace SDK for Unity (EmbraceSDK): logs the session calls it is given.
using UnityEngine;

namespace EmbraceSDK
{
    public class Embrace
    {
        private static Embrace instance;

        public static Embrace Instance
        {
            get { return instance ?? (instance = new Embrace()); }
        }

        public void StartSDK()
        {
            Debug.Log("[Embrace] StartSDK");
        }

        public void EndAppStartup()
        {
            Debug.Log("[Embrace] EndAppStartup");
        }
    }
}
