/*
 * Holds scene references assigned in the Inspector. These cover the camera, the canvases, and the
 * UI elements for the room menu, info, login, register, account and password-reset screens, plus
 * the showroom and exhibit prefabs. It has no logic of its own and is reachable through
 * DorriViaApp.root.view.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DorriVia.OBJ;

namespace DorriVia { 
    public class View : MonoBehaviour
    {
        /// <summary>
        /// Header attributes only group fields under captions in the Unity Inspector and have no
        /// effect at runtime.
        /// </summary>
        [Header("General")]
        public Camera mainCamera;
        public ViewObject welcomeOBJ;

        [Header("UI")]
        public Canvas mainCanvas;
        /// <summary>
        /// Separate canvas for the Brarario web app screens, apart from the main canvas.
        /// </summary>
        public Canvas brararioAPPCanvas;
        public GameObject loadingImage;
        public GameObject viewModeBtn;

        [Header("RoomMenu")]
        public GameObject roomMenu;
        /// <summary>
        /// This is a legacy UnityEngine.UI InputField, while the login and register fields are
        /// TMP_InputField, so code reading them must use the matching type.
        /// </summary>
        public InputField searchInputField;
        public GameObject guestRoomContainer;
        public GameObject userRoomContainer;
        public GameObject userRoomParent;
        public GameObject exhibitContainer;
        public TMP_Text roomName;

        [Header("InfoMenu")]
        public GameObject infoMenu;
        public TMP_Text exhibitName;
        public Image currentLogo;
        public TMP_Text priceTag;
        public TMP_Text objectInfo;
        public TMP_Text objectDescription;
        public GameObject previewCameraHandle;
        public Image previewImage;

        [Header("Login")]
        public TMP_InputField loginEmail;
        public TMP_InputField loginPassword;
        public GameObject loginErrorText;

        [Header("Register")]
        public TMP_InputField registerEmail;
        public TMP_InputField registerPassword;
        public TMP_InputField registerPasswordValidation;
        public TMP_InputField registerFirstName;
        public TMP_InputField registerLastName;
        public GameObject registerErrorText;

        [Header("Account")]
        public TMP_Text accountEmail;
        public TMP_Text accountRegisteredSince;

        [Header("PasswordReset")]
        public TMP_InputField emailPasswordReset;

        [Header("Prefabs")]
        public GameObject showroomViewPrefab;
        public GameObject exhibitViewPrefab;
    }
}
