/*
 * Shows tutorial content in reaction to AR and app events: a welcome tutorial when AR support is
 * reported, a floor search tutorial when the view mode is switched on, and an advanced tutorial
 * when advanced mode is turned on. Each handler fills the shared title, text and image through
 * SetupTutorial, passing a popup flag loaded from preferences with a default of true. It then
 * records the tutorial in state and removes its own listener so it fires once. Confirming writes 0
 * under the key named by state.
 */
using UnityEngine;
using UnityEngine.UI;
using DorriVia.AR;
using DorriVia.Utils;
using TMPro;
using System.Collections.Generic;
using UnityEngine.Events;

namespace DorriVia
{
    public class TutorialController : MonoBehaviour
    {
        [Header("Tutorial")]
        public TMP_Text tutorialTitle;
        public TMP_Text tutorialText;
        public GameObject tutorialImageParent;
        public Image tutorialImage;
        public Animator tabletHandsAnimation;
        
        public Sprite welcomeImage;
        public Sprite floorSearchImage;
        public Sprite advancedImage;


        
        public Sprite iosStoreBtn;
        public Sprite androidStoreBtn;

        public GameObject tutorialButtonPrefab;

        private List<GameObject> currentButtons;
        /// <summary>
        /// Names the tutorial shown most recently; OnConfirm uses its name as the preference key.
        /// </summary>
        private DorriViaApp.PrefKeys state;
        
        private void Awake() 
        {
            currentButtons = new List<GameObject>();

            ARModule.arEventManager.AddListener("ARSupported", OnARSupport);
            ARModule.arEventManager.AddListener("AdvancedModeToggle", OnAdvancedMode);
            BasicsApp.root.appEventManager.AddListener("URLStart", OnURLStart);
            BasicsApp.root.appEventManager.AddListener("ViewModeSwitched", OnARModeEnabled);
            BasicsApp.root.uiEventManager.AddListener("TutorialConfirmClicked", OnConfirm);

        }

        private void Start() 
        {
        }

        private void OnViewModeClicked(EventPayload payload)
        {
        }
        
        private void OnARSupport(EventPayload payload)
        {
            ClearButtons();

            // The welcome setup is handed to AppUtility.WaitForSeconds with 3f and run as a
            // coroutine, so the listener removal and the state change happen inside that callback
            // rather than right away.
            StartCoroutine(AppUtility.WaitForSeconds(() => 
            {
                SetupTutorial(StringTable.GetString(StringTableEnum.help_welcomeTitle),
                StringTable.GetString(StringTableEnum.help_welcome),
                welcomeImage, BasicsApp.root.appPreferences.LoadBoolPref(DorriViaApp.PrefKeys.welcomeTutorial.ToString(), true),
                "WELCOME");

                ARModule.arEventManager.RemoveListener("ARSupported", OnARSupport);
                state = DorriViaApp.PrefKeys.welcomeTutorial;

            }, 3f));
        }

        private void OnARModeEnabled(EventPayload payload)
        {
            ClearButtons();
            // A false payload only clears buttons; the tutorial and listener changes need true.
            var enable = payload.GetPayloadData<bool>();

            if (enable)
            {
                SetupTutorial(string.Empty,
                StringTable.GetString(StringTableEnum.help_floorsearchTutorial),
                floorSearchImage, BasicsApp.root.appPreferences.LoadBoolPref(DorriViaApp.PrefKeys.floorSearchTutorial.ToString(), true),
                "FLOORSEARCH");

                // Once the floor search tutorial has shown, the URL start and AR support handlers
                // are dropped as well, so neither of them runs afterwards.
                BasicsApp.root.appEventManager.RemoveListener("ViewModeSwitched", OnARModeEnabled);
                BasicsApp.root.appEventManager.RemoveListener("URLStart", OnURLStart);
                ARModule.arEventManager.RemoveListener("ARSupported", OnARSupport);
                state = DorriViaApp.PrefKeys.floorSearchTutorial;
            }
				
        }

        private void OnURLStart(EventPayload payload)
        {
            ClearButtons();
            // Unsubscribing here keeps a later AR support event from showing the welcome tutorial
            // after a URL start.
            ARModule.arEventManager.RemoveListener("ARSupported", OnARSupport);
        }

        private void OnAdvancedMode(EventPayload payload)
        { 
            ClearButtons();
            var enable = payload.GetPayloadData<bool>();

            if (enable)
            {
                SetupTutorial(StringTable.GetString(StringTableEnum.help_occlusionTitle),
                StringTable.GetString(StringTableEnum.help_occlusionTutorial),
                advancedImage, BasicsApp.root.appPreferences.LoadBoolPref(DorriViaApp.PrefKeys.advancedTutorial.ToString(), true),
                "OCCLUSIONSCAN");

                ARModule.arEventManager.RemoveListener("AdvancedModeToggle", OnAdvancedMode);
                state = DorriViaApp.PrefKeys.advancedTutorial;
            }
        }


        private void OnConfirm(EventPayload payload)
        {
            // Writing 0 under the same key name that the popup flag for SetupTutorial is loaded
            // from records the confirmation for that tutorial.
            PlayerPrefs.SetInt(state.ToString(), 0);
            PlayerPrefs.Save();
        }

        private void SetupTutorial(string title, string text, Sprite image, bool popup, string animationTrigger)
        {
            tutorialTitle.text = title;
            tutorialText.text = text;
            tutorialImage.sprite = image;


            // With the popup flag set, the title panel appears only for a non-empty title. The
            // floor search tutorial passes an empty title, so it shows text and image without that
            // panel. The animation trigger name travels with the TutorialPopup event.
            if (popup)
            {
                if (title.Length > 0)
                    tutorialTitle.transform.parent.gameObject.SetActive(true);
                else
                    tutorialTitle.transform.parent.gameObject.SetActive(false);

                tutorialImageParent.SetActive(true);
                BasicsApp.root.uiEventManager.Trigger("TutorialPopup", animationTrigger);
            }
            else
            {
                // Without the popup, the image area is hidden and TutorialNoPop is raised with no
                // payload.
                tutorialImageParent.SetActive(false);
                BasicsApp.root.uiEventManager.Trigger("TutorialNoPop");
            }
        }

        private void CreateButtons(Dictionary<Sprite, UnityAction> buttons)
        {
            ClearButtons();

            foreach (var button in buttons)
            {
                var newBtn = Instantiate(tutorialButtonPrefab, tutorialImageParent.transform);
                // A prefab without an Image throws here; the exception is logged and the button is
                // still tracked. Its click listener is attached only when a Button component
                // exists.
                try
                {
                    var btn = newBtn.GetComponent<Button>();
                    if (btn != null)
                        btn.onClick.AddListener(button.Value);
                    newBtn.GetComponent<Image>().sprite = button.Key;
                }
                catch (System.NullReferenceException e)
                {
                    Debug.Log(e);
                }

                currentButtons.Add(newBtn);

            }
        }

        private void ClearButtons()
        {
            foreach (var currentButton in currentButtons)
            {
                Destroy(currentButton);
            }
        }
    }
}
