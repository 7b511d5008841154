/*
 * Decides at startup whether ARCore can be used and, if it can, activates the ARCore objects and
 * destroys the ARKit ones. Awake starts two coroutines that share the private arCoreSetup flag.
 * CheckCompatibility queries APK availability, may request an install, and ends by calling
 * SetARCore. WaitForArCore and CheckARSupport wait for that flag before reading arSupport. Awake
 * writes into ARReferences.root, so the root instance must already exist.
 */
using UnityEngine;
using GoogleARCore;

namespace DorriVia.AR
{
    public class ARSetup : MonoBehaviour
    {
        public bool arSupport;
        public GameObject[] arKitObjects;
        public GameObject[] arCoreObjects;
        public GameObject[] markerObjects;

        public Camera arcoreCamera;
        public Camera arkitCamera;
        private bool arCoreSetup;

        void Awake()
        {
            // The ARCore camera is registered as the shared AR camera but left disabled; nothing
            // in this component enables it again.
            ARReferences.root.arCamera = arcoreCamera;
            arcoreCamera.enabled = false;

            StartCoroutine(WaitForArCore());
            StartCoroutine(CheckCompatibility());
        }

        void ActivateObjects(GameObject[] objects)
        {
            foreach(GameObject obj in objects)
            {
                obj.SetActive(true);
            }
        }

        /// <summary>
        /// Waits at least one frame, then until SetARCore has run, and reports whether AR is
        /// supported.
        /// </summary>
        public System.Collections.IEnumerator CheckARSupport(System.Action<bool> callback)
        {
            // The one-frame yield means the callback is never invoked in the same frame as the
            // call, even when the check finished long ago.
            yield return null;
            yield return new WaitUntil (() => arCoreSetup == (true));

            callback(arSupport);
        }

        /// <summary>
        /// Finishes the check with SetARCore. After a successful install request the check runs
        /// again.
        /// </summary>
        System.Collections.IEnumerator CheckCompatibility()
        {
            var checkTask = Session.CheckApkAvailability();
            yield return checkTask.WaitForCompletion();
            // Stays null unless the APK is missing or too old, which are the only cases that lead
            // to the install wait below.
            AsyncTask<ApkInstallationStatus> installTask = null;

            switch (checkTask.Result)
            {
                case ApkAvailabilityStatus.SupportedInstalled:
                    {
                        Debug.Log("Supported and installed");
                        SetARCore(ApkAvailabilityStatus.SupportedInstalled);
                    }
                    break;
                case ApkAvailabilityStatus.SupportedNotInstalled:
                    {
                        Debug.Log("Supported, not installed, requesting installation");
                        installTask = Session.RequestApkInstallation(false);
                    }
                    break;
                case ApkAvailabilityStatus.SupportedApkTooOld:
                    {
                        Debug.Log("Supported apk too old");
                        installTask = Session.RequestApkInstallation(false);
                    }
                    break;
                case ApkAvailabilityStatus.UnknownTimedOut:
                    {
                        Debug.Log("Unknown Timed out");
                    }
                    break;
                case ApkAvailabilityStatus.UnknownError:
                    {
                        Debug.Log("Unknown Error");
                    }
                    break;
                case ApkAvailabilityStatus.UnknownChecking:
                    {
                        Debug.Log("Unknown Checking");
                    }
                    break;
                case ApkAvailabilityStatus.UnsupportedDeviceNotCapable:
                    {
                        Debug.Log("Unsupported Device Not Capable");
                    }
                    break;
            }

            if (installTask != null)
            {
                yield return installTask.WaitForCompletion();
                // A successful install starts a nested check, and that nested run always ends with
                // arCoreSetup set, so the fallback below then does nothing. For example,
                // SupportedNotInstalled, then Success, then a recheck returning SupportedInstalled
                // ends with arSupport true.
                if (installTask.Result == ApkInstallationStatus.Success)
                    yield return CheckCompatibility();
            }

            // Any status that did not end in support finishes the check without it.
            if (!arCoreSetup)
                SetARCore(checkTask.Result);

            yield break;
        }

        System.Collections.IEnumerator WaitForArCore()
        {
            yield return new WaitUntil (() => arCoreSetup == (true));  
            
            #region ARCORE/ARKIT Setup Success only
            // When AR is unsupported neither array is touched, so the ARCore objects keep their
            // initial active state and the ARKit objects remain.
            if(arSupport)
            {
                ActivateObjects (arCoreObjects);

                foreach(var obj in arKitObjects)
                {
                    // Destroying leaves null entries in arKitObjects; the unload afterwards lets
                    // assets that only these objects used be released.
                    DestroyImmediate (obj);
                }

                Resources.UnloadUnusedAssets ();
            }
            #endregion
        }

        void SetARCore(ApkAvailabilityStatus status)
        {
            // The flag is raised for every status so that waiters are released even on failure;
            // only SupportedInstalled also sets arSupport.
            arCoreSetup = true;
            if (status.Equals(ApkAvailabilityStatus.SupportedInstalled))
            {
                arSupport = true;
                Debug.Log(status.ToString());
            } 
        }

    }
}
