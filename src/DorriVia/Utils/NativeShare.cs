/*
 * Opens Android's share chooser for an image given as a URI string plus optional text, using JNI
 * calls into Intent, Uri and the current Unity activity. In the editor it returns at once.
 */
using UnityEngine;
using System;

namespace DorriVia.Utils {
    public class NativeShare {
        public static void CallSocialShare(string path, string message = "") {
            if (Application.isEditor) {
                return;
            }

            int sdkInt = 0;

            using (var version = new AndroidJavaClass("android.os.Build$VERSION")) {
                sdkInt = version.GetStatic<int>("SDK_INT");
            }

            if (sdkInt >= 24) {
                try {
                    AndroidJavaClass strictMode = new AndroidJavaClass("android.os.StrictMode");
                    strictMode.CallStatic("disableDeathOnFileUriExposure");
                } catch (Exception e) {
                    Debug.LogError(e);
                }
            }

            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");

            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", path);

            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            // The MIME type is always image/png, whatever file the path names.
            intentObject.Call<AndroidJavaObject>("setType", "image/png");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            // The chooser title is a fixed string and does not come from StringTable.
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Screenshot teilen");
            currentActivity.Call("startActivity", chooser);
        }
    }

}
