// Stand-in for the game's own Android plugin (the Java class unityutilities.Util, reached by static calls): answers
// what the installed package says about itself. GetVersionCode is the package's versionCode from its manifest
// (the build installed; 1 for the first build of Application.version); other calls keep the device's default.
using UnityEngine;

public static class UnityUtilitiesPlugin
{
    public const string JavaClass = "unityutilities.Util";

    // The installed package's versionCode (a test may install another build).
    public static int VersionCode = 1;

    // The plugin answers the Java class from now on.
    public static void Install()
    {
        AndroidJavaObject.RegisterStaticValueHandler(JavaClass, (method, args) => method == "GetVersionCode" ? (object)VersionCode : null);
    }
}
