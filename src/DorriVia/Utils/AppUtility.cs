/*
 * Static helpers for Unity apps: a centred 4:3 screenshot returned as PNG bytes, a scene lookup
 * for a component type, a delayed screenshot written to a file, a timed callback coroutine, and
 * removal of an object together with its renderer and UI image textures. The delayed capture runs
 * its coroutines on BasicsApp.root, so the root has to exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.IO;
using System;

namespace DorriVia.Utils
{
    public class AppUtility
    {
        public static IEnumerator TakeScreenshot4By3(Action<byte[]> callback, int textureWidth = 400, int textureHeight = 300)
        {
            // ReadPixels is called only after the frame has finished rendering, so it captures the
            // complete frame.
            yield return new WaitForEndOfFrame();

            int screenWidth = Screen.width;
            int screenHeight = Screen.height;

            // Screens wider than 4:3 keep their height and have their width cut. For example,
            // 1920x1080 gives 1440x1080 with the crop starting at x = 240, since the rectangle is
            // centred.
            if (screenWidth * 3 > screenHeight * 4)
            {
                screenWidth = (int)(screenHeight * 4f / 3f);
            }
            else
            {
                // Screens no wider than 4:3 (portrait, square, 5:4) keep the width and cut the
                // height, so 1080x1920 crops to 1080x810 and 1280x1024 to 1280x960.
                screenHeight = (int)(screenWidth * 3f / 4f);
            }

            Texture2D screenImage = new Texture2D(screenWidth, screenHeight);
            Vector2 screenShotStart = new Vector2((Screen.width - screenWidth) / 2f, (Screen.height - screenHeight) / 2f);
            screenImage.ReadPixels(new Rect(screenShotStart.x, screenShotStart.y, screenWidth, screenHeight), 0, 0);
            screenImage.Apply();

            // The cropped texture is passed to TextureScale.Bilinear with the target size, 400x300
            // by default, before PNG encoding.
            TextureScale.Bilinear(screenImage, textureWidth, textureHeight);
            byte[] imageBytes = screenImage.EncodeToPNG();
            GameObject.Destroy(screenImage);
            yield return null;

            // The callback runs one frame after encoding, and the texture has already been
            // destroyed by then.
            callback(imageBytes);
        }

        /// <summary>
        /// Returns the first object of type T found in the scene. If there is none, it either
        /// throws or logs and returns null, depending on throwException.
        /// </summary>
        public static T GetComponentFromSceneObject<T>(bool throwException = false) where T : UnityEngine.Object
        {
            T component = GameObject.FindObjectOfType<T>();
            if (component != null)
            {
                return component;
            }

            if (throwException)
            {
                throw new System.Exception("No Component of type " + typeof(T).AssemblyQualifiedName + " found.");
            }

            Debug.Log("No Component of type " + typeof(T).AssemblyQualifiedName + " found.");
            return default;
        }

        public static void CaptureLocalScreenshot(string filename, Action<string> callback, string path = "")
        {
            string finalPath = Path.Combine(path, filename + ".png");
            var oldAA = QualitySettings.antiAliasing;
            // Anti-aliasing is set to 1 for the capture. It is restored only in the second delayed
            // step, together with the callback.
            QualitySettings.antiAliasing = 1;

            // The capture waits 0.1 s. The callback then waits a further second before it receives
            // the path, so it runs about 1.1 s after this call.
            BasicsApp.root.StartCoroutine(WaitForSeconds(() =>
            {
                ScreenCapture.CaptureScreenshot(finalPath);

                BasicsApp.root.StartCoroutine(WaitForSeconds(() =>
                {
                    QualitySettings.antiAliasing = oldAA;
                    callback(finalPath);
                }, 1.0f));

            }, 0.1f));

        }

        public static IEnumerator WaitForSeconds(Action callback, float seconds = 1f)
        {
            yield return new WaitForSeconds(seconds);
            callback();
        }

        public static void DestroyObjectWithTextures(GameObject obj)
        {
            // Both arrays are collected before anything is destroyed. Each renderer's material
            // texture and material are destroyed, then each UI image's texture, and finally the
            // object itself.
            Renderer[] meshRenderers = obj.GetComponentsInChildren<Renderer>();
            UnityEngine.UI.Image[] meshImages = obj.GetComponentsInChildren<Image>();

            foreach (Renderer renderer in meshRenderers)
            {
                GameObject.Destroy(renderer.material.mainTexture);
                GameObject.Destroy(renderer.material);
                GameObject.Destroy(renderer);
            }

            foreach (UnityEngine.UI.Image image in meshImages)
            {
                GameObject.Destroy(image.mainTexture);
                GameObject.Destroy(image);
            }

            GameObject.Destroy(obj);
        }
    }
}
