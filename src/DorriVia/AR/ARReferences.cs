/*
 * Holds one scene-wide instance through which other components reach the AR controllers, cameras,
 * prefabs and event manager assigned in the Inspector. The first instance to wake becomes root and
 * is kept across scene loads. Any later instance destroys its own GameObject at once.
 */
using UnityEngine;

namespace DorriVia.AR
{
    public class ARReferences : MonoBehaviour
    {
        /// <summary>
        /// Set only in the first instance's Awake and null before that, so code that reads it in
        /// its own Awake, as ARSetup does, needs this Awake to have run first.
        /// </summary>
        public static ARReferences root;

        [Header("Controller")]
        public ARModule arModule;
        public ARSetup arSetup;
        public ARKitSetup arKitSetup;
        public ARCoreSetup arCoreSetup;
        public ARWrapper arWrapper;
        public ARManager arManager;
        public ARObjectController playerController;
        public PlaneController planeController;
        public DorriVia.InputController inputController;

        [Header("View")]
        public Camera arCamera;
        public GameObject ringControllerPrefab;
        public GameObject floorPlane;
        public Camera spriteCamera;
        public SelectionBox selectionBox;

        [Header("AREventManager")]
        public global::EventManagerDynamic arEventManager;

        void Awake()
        {
            if (root != null)
            {
                DestroyImmediate(gameObject);
                return;
            }
            else
            {
                root = this;
                DontDestroyOnLoad(gameObject);
                Setup();
            }
        }

        void Setup()
        {
        }
    }
}
