using GoogleARCore;
using UnityEngine;

namespace DorriVia.AR
{
    /// <summary>
    /// Keeps one instance across scene loads; later copies destroy themselves in Awake.
    /// </summary>
    public class ARCoreSetup : MonoBehaviour
    {
        public static ARCoreSetup arcore;
        public static event System.Action<GameObject> planeCreatedEvent;
        public static event System.Action<GameObject> planeUpdatedEvent;

        private void Awake()
        {
            if (arcore != null)
            {
                DestroyImmediate(gameObject);
                return;
            }

            arcore = this;
            DontDestroyOnLoad(gameObject);
        }

        // Use this for initialization
        void Start()
        {
            Debug.Log("ANDROID_ARCORE");
            // Announces AR support on start without any device check.
            ARReferences.root.arEventManager.Trigger("ARSupported");
        }

        public static void StartSession()
        {
        }

        public static void InitPreviewPlane(GameObject obj)
        {
        }
    }
}
