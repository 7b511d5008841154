/*
 * Keeps a single app root that survives scene loads and holds the shared controllers, event
 * managers, preferences and string table, so other scripts can reach them through BasicsApp.root.
 * Its Awake has to run before any script that reads root in its own Awake.
 */
using UnityEngine;
using DorriVia.Utils;

#pragma warning disable 618
namespace DorriVia
{
    public class BasicsApp : MonoBehaviour
    {
        public static BasicsApp root;

        [Header("Controller")]
        public CameraController cameraController;
        public InputController inputController;
        public EventManagerDynamic appEventManager;
        public EventManagerDynamic uiEventManager;

        public AppPreferences appPreferences;
        public StringTable stringTable;
        [Header("Model")]

        [Header("View")]
        public Canvas mainCanvas;
        public GameObject cameraHandle;

        void Awake()
        {
            // A second instance, for example one in a scene loaded later, destroys itself before
            // setup, so the first root stays in place.
            if (root != null)
            {
                DestroyImmediate(gameObject);
                return;
            }
            root = this;
            DontDestroyOnLoad(gameObject);
            Setup();
        }

        void Setup()
        {
            Application.targetFrameRate = 60;

            if(stringTable == null) { }
            else { stringTable.Init();  }
        }
    }
}
#pragma warning restore 618
