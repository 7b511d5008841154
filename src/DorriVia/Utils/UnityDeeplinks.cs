using UnityEngine;
using System;
using System.IO;

namespace DorriVia.Utils
{
    public class UnityDeeplinks : MonoBehaviour
    {
        public EventManagerTrigger eventTrigger;

    void Start()
        {

        }

        /// <summary>
        /// On resume, files shared through the intent are imported; if none are found,
        /// "URLStartFinished" is raised instead.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                var foundList = GetIntentObjPath();

                if (foundList.Count > 0)
                {
                    eventTrigger.TriggerEvent(foundList);
                }
                else
                {
                    BasicsApp.root.appEventManager.Trigger("URLStartFinished");
                }
            }
        }

        /// <summary>
        /// Copies each Uri in the intent's "files" extra into persistentDataPath/AldeTraImport and
        /// returns the local paths. The extra is removed once read, so a later resume does not
        /// import the same files again. Files with the same name overwrite each other. Android only.
        /// </summary>
        public static System.Collections.Generic.List<string> GetIntentObjPath()
        {
            System.Collections.Generic.List<String> foundFiles = new System.Collections.Generic.List<String>();

            AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");      
            AndroidJavaObject contentResolver = activity.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaObject intent = activity.Call<AndroidJavaObject>("getIntent");

            var parcelableArray = intent.Call<AndroidJavaObject[]>("getParcelableArrayExtra", "files");
            intent.Call("removeExtra", "files");

            //get Java class for cast()
            AndroidJavaClass clsClass = new AndroidJavaClass("java.lang.Class");

            if (parcelableArray != null)
            {
                foreach (var currentParcel in parcelableArray)
                {
                    // Parcelables are cast to android.net.Uri through reflection, since a typed
                    // array cannot be requested.
                    AndroidJavaObject uri = clsClass.CallStatic<AndroidJavaObject>("forName", "android.net.Uri").Call<AndroidJavaObject>("cast", currentParcel);
                    // Decoded, so a name with a space or an umlaut is stored under that name.
                    string uriPath = Uri.UnescapeDataString(uri.Call<string>("toString"));
                    AndroidJavaObject parc = contentResolver.Call<AndroidJavaObject>("openFileDescriptor", uri, "r");

                    if (parc == null)
                    {
                        Debug.Log("Cant open File.");
                    }
                    else
                    {
                        long size = parc.Call<long>("getStatSize");

                        string extension = Path.GetExtension(uriPath);
                        string fileName = Path.GetFileNameWithoutExtension(uriPath);

                        if (!Directory.Exists(Path.Combine(Application.persistentDataPath, "AldeTraImport")))
                        {
                            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "AldeTraImport"));
                        }

                        string path = Path.Combine(Application.persistentDataPath, "AldeTraImport");

                        path += "/" + fileName + extension;

                        AndroidJavaObject iStream = null;
                        AndroidJavaObject outStream = null;
                        try
                        {
                            iStream = contentResolver.Call<AndroidJavaObject>("openInputStream", uri);
                            AndroidJavaObject outFile = new AndroidJavaObject("java.io.File", path);
                            outStream = new AndroidJavaObject("java.io.FileOutputStream", outFile);
                            // A stream channel also reads a provider whose file is not a regular file (a pipe).
                            AndroidJavaObject inChann = new AndroidJavaClass("java.nio.channels.Channels").CallStatic<AndroidJavaObject>("newChannel", iStream);
                            AndroidJavaObject outChann = outStream.Call<AndroidJavaObject>("getChannel");
                            // Copies getStatSize bytes in one call; an unknown size (-1) copies up to the end of the stream.
                            outChann.Call<long>("transferFrom", inChann, 0L, size < 0 ? long.MaxValue : size);

                            inChann.Call("close");
                            outChann.Call("close");
                            foundFiles.Add(path);
                        }
                        finally
                        {
                            // Also closed when opening or copying throws.
                            if (iStream != null) iStream.Call("close");
                            if (outStream != null) outStream.Call("close");
                            parc.Call("close");
                        }
                    }
                }
            }

            return foundFiles;
        }
    }
}
