/*
 * Coroutines that download over the web. One loads an image as a Texture2D and hands it to a
 * callback. The other saves a file under persistentDataPath and reports the saved path. Both
 * report their result only through the callback, so callers have to run them with StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using System;

namespace DorriVia.Utils
{
    public class FileUtility
    {
        /// <summary>
        /// Calls back with null on a request error or when the texture cannot be read. The request
        /// is disposed in every case.
        /// </summary>
        public static IEnumerator LoadImageFromWWW(string storageUrl, Action<Texture2D> callback)
        {
            UnityWebRequest www = UnityWebRequestTexture.GetTexture(storageUrl);
            yield return www.SendWebRequest();
            Texture2D wwwTexture = null;

            // A download handler that throws while giving the texture leads to the catch branch,
            // which disposes the request and calls back with null.
            if (www.isDone && www.error == null)
            {
                try
                {
                    wwwTexture = ((DownloadHandlerTexture)www.downloadHandler).texture;
                }
                catch
                {
                    www.Dispose();
                    callback(null);
                    yield break;
                }
            }

            www.Dispose();
            callback(wwwTexture);
            yield break;
        }

        public static IEnumerator SaveFileFromURL(string url, string subDirectoryPath, Action<WWW, string> callback)
        {
            // The target folder is created first, so the write after the download has a folder to
            // write into.
            if (!Directory.Exists(Path.Combine(Application.persistentDataPath, subDirectoryPath)))
            {
                Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, subDirectoryPath));
            }

            WWW www = new WWW(url);
            yield return www;

            string path = string.Empty;

            if (www.error == null)
            {
                path = Path.Combine(Application.persistentDataPath, subDirectoryPath);

                string fileName = Path.GetFileNameWithoutExtension(url);
                // URLs without a file name get a name built from the date and time, with ':', '.'
                // and '/' replaced and spaces removed.
                if (fileName.Equals(string.Empty))
                {
                    fileName = "file_" + DateTime.Today + "_" + DateTime.Now.TimeOfDay;
                    fileName = fileName.Replace(':', '_').Replace('.', '_').Replace('/', '_').Replace(" ", string.Empty);
                }

                // The name comes from the URL and the extension is added after it. An existing
                // file with the same name is overwritten by WriteAllBytes.
                path += "/" + fileName + Path.GetExtension(url);
                File.WriteAllBytes(path, www.bytes);
            }
            // The callback always runs. The path is empty when the download had an error.
            callback(www, path);
        }
    }
}
