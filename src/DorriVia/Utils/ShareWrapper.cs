using System;
using UnityEngine;

namespace DorriVia.Utils {
    public class ShareWrapper : MonoBehaviour {

        string persistentDataPath;

        void Awake() {
            // The scheme prefix and trailing slash let the captured file name be appended
            // directly, giving a URI that NativeShare can parse.
            persistentDataPath = "file://" + Application.persistentDataPath + "/";
        }

        public void ShareScreenshot(Action callback, string screenshotName = "screenshot") {
            AppUtility.CaptureLocalScreenshot(screenshotName, (finalPath) => {
                // The callback runs before sharing starts, not after the chooser closes.
                callback.Invoke();
                Debug.Log("DATA PATH: " + persistentDataPath + finalPath);
                this.ShareImage(persistentDataPath + finalPath);
            });
        }

        public void ShareImage(string imagePath, string message = "", string subject = "", string url = "") {
            try {
                // Only the path reaches NativeShare, with an empty message. Errors from the Java
                // calls are logged instead of reaching the caller.
                NativeShare.CallSocialShare(imagePath, string.Empty);
            } catch (Exception e) {
                Debug.LogError(e);
            }
        }
    }
}
