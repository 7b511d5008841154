/*
 * Reacts to login, registration and loading events by updating the shared view. It tints input
 * fields pale red on errors, resets them to white on loading or any input change, fills the
 * account labels after login or registration and switches canvases on URL start. WebController
 * raises these events, so the order in which it triggers them decides which tint remains.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DorriVia
{
    public class UIController : MonoBehaviour
    {
        /// <summary>
        /// GridLayoutScaler writes the computed grid cell size here.
        /// </summary>
        [HideInInspector]
        public Vector2 cellSize;

        private void Awake()
        {
            BasicsApp.root.appEventManager.AddListener("UserLogin", OnUserLogin);
            // Registration completion reuses the login handler, which fills the account labels
            // from the session user.
            BasicsApp.root.appEventManager.AddListener("RegisterComplete", OnUserLogin);
            BasicsApp.root.appEventManager.AddListener("URLStart", OnURLStart);
            BasicsApp.root.appEventManager.AddListener("LoginError", OnLoginError);
            BasicsApp.root.appEventManager.AddListener("Loading", OnLoading);
            BasicsApp.root.appEventManager.AddListener("RegisterError", OnRegisterError);
            // Any input field change clears the error tints the same way a Loading event does.
            BasicsApp.root.uiEventManager.AddListener("InputFieldChanged", OnLoading);
        }

        private void Start()
        {
            // Prefills the login email that WebController saves under the loginEmail key, or an
            // empty string if none is saved.
            DorriViaApp.root.view.loginEmail.text = BasicsApp.root.appPreferences.LoadStringPref(DorriViaApp.PrefKeys.loginEmail.ToString(), string.Empty);
        }

        private void OnUserLogin(EventPayload payload)
        {
            DorriViaApp.root.view.accountEmail.text = DorriViaApp.root.sessionController.User.PrimaryEmail;
            // The registered-since label receives the user's first and last name joined by a
            // space.
            DorriViaApp.root.view.accountRegisteredSince.text = DorriViaApp.root.sessionController.User.FirstName + " " + DorriViaApp.root.sessionController.User.LastName;
        }


        private void OnURLStart(EventPayload payload)
        {
            DorriViaApp.root.view.mainCanvas.GetComponent<Canvas>().enabled = false;
            DorriViaApp.root.view.brararioAPPCanvas.GetComponent<Canvas>().enabled = true;

        }
        
        private void OnLoginError(EventPayload payload)
        {
            // Color(1, 0.78, 0.78) is a pale red. LoginError arrives after Loading(false), which
            // whitens the fields first, so the tint stays.
            DorriViaApp.root.view.loginEmail.GetComponent<Image>().color = new Color(1f, 0.78f, 0.78f);
            DorriViaApp.root.view.loginPassword.GetComponent<Image>().color = new Color(1f, 0.78f, 0.78f);
        }

        private void OnLoading(EventPayload payload)
        {
            // Resets every login and register field whatever the payload, so both Loading(true)
            // and Loading(false) clear the tints.
            DorriViaApp.root.view.loginEmail.GetComponent<Image>().color = Color.white;
            DorriViaApp.root.view.loginPassword.GetComponent<Image>().color = Color.white;

            DorriViaApp.root.view.registerFirstName.GetComponent<Image>().color = Color.white;
            DorriViaApp.root.view.registerLastName.GetComponent<Image>().color = Color.white;
            DorriViaApp.root.view.registerEmail.GetComponent<Image>().color = Color.white;
            DorriViaApp.root.view.registerPassword.GetComponent<Image>().color = Color.white;
            DorriViaApp.root.view.registerPasswordValidation.GetComponent<Image>().color = Color.white;
        }

        private void OnRegisterError(EventPayload payload)
        {
            DorriViaApp.root.view.registerFirstName.GetComponent<Image>().color = new Color(1f, 0.78f, 0.78f);
            DorriViaApp.root.view.registerLastName.GetComponent<Image>().color = new Color(1f, 0.78f, 0.78f);
            DorriViaApp.root.view.registerEmail.GetComponent<Image>().color = new Color(1f, 0.78f, 0.78f);
            DorriViaApp.root.view.registerPassword.GetComponent<Image>().color = new Color(1f, 0.78f, 0.78f);
            DorriViaApp.root.view.registerPasswordValidation.GetComponent<Image>().color = new Color(1f, 0.78f, 0.78f);

        }
        
        private void ShowARModeButton()
        {
            DorriViaApp.root.view.viewModeBtn.GetComponent<OnEventToggleCanvasGroup>().Toggle(true);
        }
    }
}
