// Stand-in for Bugsnag for Unity (BugsnagUnity): logs the errors and user it is given.
using System;
using UnityEngine;

namespace BugsnagUnity
{
    public static class Bugsnag
    {
        public static void Notify(Exception exception)
        {
            Debug.Log("[Bugsnag] Notify " + exception);
        }

        public static void SetUser(string id, string email, string name)
        {
            Debug.Log("[Bugsnag] SetUser id=" + id + " email=" + email + " name=" + name);
        }
    }
}
