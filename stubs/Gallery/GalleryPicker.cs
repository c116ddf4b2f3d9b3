// Stand-in for the device's photo gallery, which the game opens through its Android plugin's
// unityutilities.ImagePickService (static call OpenGalleryToChooseImage): the photo the player picks there is the
// image file named by the environment variable WORDGAME_GALLERY_IMAGE, read at each opening. When it names a file,
// the gallery, on a later frame, writes that image as mypic.jpeg in the game's data folder
// (Application.persistentDataPath), the file the game reads and uploads, and answers
// OnImageSelectionSuccess("mypic.jpeg") on the game's "GameNativeCallbackHandler" object, then the bridge message
// ProfilePicChosen (HandleBridgeCall), which shows the photo in the open profile popup, as the native side does;
// when it is not set (or names no file), nothing was picked and the answer is OnImageSelectionFailure.
using System;
using System.IO;
using UnityEngine;

public static class GalleryPicker
{
    const string JavaClass = "unityutilities.ImagePickService";
    const string Receiver = "GameNativeCallbackHandler";
    const string Saved = "mypic.jpeg";

    // The gallery answers the Java class from now on.
    public static void Install()
    {
        AndroidJavaObject.UnregisterStaticHandler(JavaClass, OnStaticCall);
        AndroidJavaObject.RegisterStaticHandler(JavaClass, OnStaticCall);
    }

    static void OnStaticCall(string method, object[] args)
    {
        if (method != "OpenGalleryToChooseImage") return;
        string picked = Environment.GetEnvironmentVariable("WORDGAME_GALLERY_IMAGE");
        bool chosen = !string.IsNullOrEmpty(picked) && File.Exists(picked);
        Engine.AddPoller(() =>
        {
            var bridge = GameObject.Find(Receiver);
            if (bridge == null) Debug.Log("GalleryPicker: no " + Receiver + " object");
            else if (chosen)
            {
                File.WriteAllBytes(Path.Combine(Application.persistentDataPath, Saved), File.ReadAllBytes(picked));
                bridge.SendMessage("OnImageSelectionSuccess", Saved);
                FlutterBridgeCall.Answer("GalleryPicker", "ProfilePicChosen", Saved);
            }
            else bridge.SendMessage("OnImageSelectionFailure", "");
            return true;
        });
    }
}
