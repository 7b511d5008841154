/*
 * Keeps one persistent app object in the static root field, through which other components reach
 * the controllers, showroom data and view references. Awake destroys any later duplicate before it
 * can overwrite root, keeps the first one alive across scene loads, and then creates a fresh
 * ShowroomData. Scripts that read root must run after this Awake.
 */
using UnityEngine;
using TMPro;

using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DorriVia.Utils;
using WelriRex;
using DorriVia.OBJ;

namespace DorriVia { 
    public class DorriViaApp : MonoBehaviour
    {

        public enum PrefKeys
        {
            welcomeTutorial,
            floorSearchTutorial,
            advancedTutorial,
            loginEmail
        }


        public static DorriViaApp root;

        [Header("Controller")]
        public AppController appController;
        public SessionController sessionController;
        public UIController uiController;
        public WebController webController;
        public CameraController previewCameraController;
        public ShareWrapper shareWrapper;
        public QualityController qualityController;

        [Header("Model")]
        public ShowroomData showroomData;

        [Header("View")]
        public View view;



        void Awake()
        {
            // A second instance is destroyed at once and returns before Setup, so root and its
            // showroomData remain those of the first instance.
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
            showroomData = new ShowroomData();

            // False keeps the text field shown above the on-screen keyboard while the keyboard is
            // open.
            TouchScreenKeyboard.hideInput = false;
        }
    }
}
