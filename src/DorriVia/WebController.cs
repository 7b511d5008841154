/*
 * Runs the WelriRex session for the app and loads showrooms through it. InitSession starts a guest
 * login and, without waiting for its result, either consumes a voucher or restores a saved user
 * login. Success raises GuestLogin, GuestLoginRestored or UserLogin; listeners here then load
 * guest or user showrooms into ShowroomData and announce GuestShowroomsLoaded or
 * UserShowroomsLoaded. Login, registration, password reset and logout read their inputs from the
 * view and report through app events, with Loading or WebRequestLoading raised around the work.
 * Several failed requests are retried through AppUtility.WaitForSeconds coroutines.
 */
using UnityEngine;
using WelriRex;
using UnityEngine.Networking;
using WelriRex.Models;
using WelriRex.Requests;
using System.Collections.Generic;
using UnityEngine.Events;
using DorriVia.Utils;

namespace DorriVia
{
    public class WebController : MonoBehaviour
    {
        /// <summary>
        /// Cached from DorriViaApp in Awake for the session calls below.
        /// </summary>
        private SessionController sessionController;

        /// <summary>
        /// The realm sent with sign-in, sign-up, password reset and guest creation. It is also used
        /// to list showrooms when no customer is set.
        /// </summary>
        private string realmID = "default";
        /// <summary>
        /// Empty means showrooms are read by realm; InitSession replaces it only with a non-empty
        /// argument.
        /// </summary>
        private string customerID = string.Empty;


        private void Awake()
        {
            sessionController = DorriViaApp.root.sessionController;

            // start new session
            BasicsApp.root.appEventManager.AddListener("UserLogout", (payload) =>
                {
                    // Stopping coroutines first cancels any pending retry on this component, such
                    // as a scheduled user showroom reload, before a fresh guest session starts.
                    StopAllCoroutines();
                    GuestLogin();
                }
            );
            // guest login restored, load showrooms
            BasicsApp.root.appEventManager.AddListener("GuestLoginRestored", (payload) =>
                {
                    // A restored guest and a newly created guest both lead to the same guest
                    // showroom load.
                    LoadGuestShowrooms();
                }
            );
            BasicsApp.root.appEventManager.AddListener("GuestLogin", (payload) =>
                {
                    LoadGuestShowrooms();
                }
            );
            BasicsApp.root.appEventManager.AddListener("UserLogin", (payload) =>
                {
                    LoadUserShowrooms();
                }
            );
        }

        /// <summary>
        /// Initialize session according to customerID and optionally register user for voucher
        /// </summary>
        /// <param name="customerID">specifies the customer and imprints the braching options, if empty default</param>
        /// <param name="voucher">user voucher</param>
        public void InitSession(string customerID = "", string voucher = "")
        {
            // An empty argument keeps the stored customer ID. This matters when GuestLogin retries
            // by calling InitSession() with no arguments.
            if (!customerID.Equals(string.Empty))
                this.customerID = customerID;

            // WebRequestLoading true is matched by a false from whichever guest or user path
            // succeeds.
            BasicsApp.root.appEventManager.Trigger("WebRequestLoading", true);

            // start with a guest login - if nothing went wrong redirect to showroom restoration
            GuestLogin();

            // if user got voucher, transfer tokens and wallet to exisiting account
            if (!voucher.Equals(string.Empty))
            {
                Debug.Log("Got voucher: " + voucher);

                WelriRex.Requests.ConsumeTokenTransferVoucher consumeVoucher = new WelriRex.Requests.ConsumeTokenTransferVoucher();
                consumeVoucher.VoucherId = voucher;

                // A successful transfer counts as a user login. On failure the saved user login is
                // restored instead, and a failed restore raises nothing, leaving only the guest
                // session.
                sessionController.PerformUserTokenTransfer(consumeVoucher, (Result result) =>
               {
                   // if transfer of tokens was not successful, maybe there is already a user login
                   if (result.Success)
                   {
                       BasicsApp.root.appEventManager.Trigger("UserLogin");
                       BasicsApp.root.appEventManager.Trigger("WebRequestLoading", false);
                   }
                   else
                   {
                       sessionController.RestoreUserLogin((Result userResult) =>
                     {
                         if (userResult.Success)
                         {
                             BasicsApp.root.appEventManager.Trigger("UserLogin");
                             BasicsApp.root.appEventManager.Trigger("WebRequestLoading", false);
                         }
                     });
                   }
               });


            }
            else // just try to restore user login
            {
                // Without a voucher only a restore is tried; success raises UserLogin, which loads
                // the user's showrooms.
                sessionController.RestoreUserLogin((Result result) =>
                {
                    if (result.Success)
                    {
                        BasicsApp.root.appEventManager.Trigger("UserLogin");
                        BasicsApp.root.appEventManager.Trigger("WebRequestLoading", false);
                    }
                });
            }

        }

        public void LoginUser()
        {
            CreateSignIn request = new CreateSignIn();

            request.RealmId = realmID;
            request.Email = DorriViaApp.root.view.loginEmail.text;
            request.Password = DorriViaApp.root.view.loginPassword.text;
            
            // Loading(true) also whitens the form fields through UIController before the request
            // goes out.
            BasicsApp.root.appEventManager.Trigger("Loading", new EventPayload(true));

            DorriViaApp.root.sessionController.PerformUserLogin(request,
                (Result result) =>
                {
                    if (result.Success)
                    {
                        // The email is saved only after a successful sign-in, under the key that
                        // UIController reads at start to prefill the field.
                        BasicsApp.root.appEventManager.Trigger("UserLogin");
                        PlayerPrefs.SetString(DorriViaApp.PrefKeys.loginEmail.ToString(), DorriViaApp.root.view.loginEmail.text);
                        PlayerPrefs.Save();
                        BasicsApp.root.appEventManager.Trigger("Loading", new EventPayload(false));
                    }
                    else
                    {
                        // Loading(false) must come before LoginError: UIController resets the
                        // tints on Loading, so the reverse order would erase the red error tint.
                        BasicsApp.root.appEventManager.Trigger("Loading", new EventPayload(false));
                        BasicsApp.root.appEventManager.Trigger("LoginError");
                    }
                });
        }

        public void RegisterUser()
        {
            // The passwords are compared with ordinal string equality, so case and whitespace must
            // match exactly.
            var pw = DorriViaApp.root.view.registerPassword.text;
            var pwDouble = DorriViaApp.root.view.registerPasswordValidation.text;
            
            // Mismatched passwords skip the request entirely and report RegisterError, which tints
            // all five register fields.
            if (pw.Equals(pwDouble))
            {
                CreateSignUp request = new CreateSignUp();
                request.RealmId = realmID;
                request.Email = DorriViaApp.root.view.registerEmail.text;
                request.Password = DorriViaApp.root.view.registerPassword.text;
                request.FirstName = DorriViaApp.root.view.registerFirstName.text;
                request.LastName = DorriViaApp.root.view.registerLastName.text;
                request.Confirm = DorriViaApp.root.view.registerPasswordValidation.text;
                
                BasicsApp.root.appEventManager.Trigger("Loading", new EventPayload(true));
                DorriViaApp.root.sessionController.PerformUserRegistration(request,
               (Result result) =>
               {
                   if (result.Success)
                   {
                       BasicsApp.root.appEventManager.Trigger("RegisterComplete");
                       // The saved email comes from the session user after sign-up rather than
                       // from the form field.
                       PlayerPrefs.SetString(DorriViaApp.PrefKeys.loginEmail.ToString(), DorriViaApp.root.sessionController.User.PrimaryEmail);
                       PlayerPrefs.Save();
                       BasicsApp.root.appEventManager.Trigger("Loading", new EventPayload(false));
                   }
                   else
                   {
                       // Same order as in LoginUser, so the error tint survives the Loading reset.
                       BasicsApp.root.appEventManager.Trigger("Loading", new EventPayload(false));
                       BasicsApp.root.appEventManager.Trigger("RegisterError");
                   }
               });
            }
            else
            {
                BasicsApp.root.appEventManager.Trigger("Loading", new EventPayload(false));
                BasicsApp.root.appEventManager.Trigger("RegisterError");
            }
        }

        public void ResetPassword()
        {
            BasicsApp.root.appEventManager.Trigger("Loading", new EventPayload(true));
            var email = DorriViaApp.root.view.emailPasswordReset.text;
            CreatePasswordReset request = new CreatePasswordReset();
            request.Email = email;
            request.RealmId = realmID;

            DorriViaApp.root.sessionController.Execute<ResponseCallback>(request, 
              (Result result) =>
              {
                  // Loading(false) is raised whether or not the reset succeeded;
                  // PasswordResetComplete is raised only on success.
                  if (result.Success)
                  {
                      BasicsApp.root.appEventManager.Trigger("PasswordResetComplete");
                  }
                  BasicsApp.root.appEventManager.Trigger("Loading", new EventPayload(false));
              });
        }

        public void Logout()
        {
            // A failed logout reschedules itself with 1f and keeps doing so until one succeeds.
            // Success raises UserLogout, which both this class and ShowroomMenuController handle.
            sessionController.PerformUserLogout((Result result) =>
            {
                if (result.Success)
                {
                    BasicsApp.root.appEventManager.Trigger("UserLogout");
                }
                else
                {
                    Debug.Log("Logout failed... trying again");
                    StartCoroutine(AppUtility.WaitForSeconds(() => Logout(), 1f));
                }
            });
        }

        public void SaveUserLogin(string userEmail)
        {
            // Uses the same loginEmail key as LoginUser and RegisterUser.
            PlayerPrefs.SetString(DorriViaApp.PrefKeys.loginEmail.ToString(), userEmail);
            PlayerPrefs.Save();
        }
        
        public void GetExhibitsForShowroom(WelriRex.Models.Showroom showroom, System.Action<List<WelriRex.Models.Exhibit>> callback)
        {
            WelriRex.Requests.GuestReadsExhibitsByShowroom exhibitsRequest = new WelriRex.Requests.GuestReadsExhibitsByShowroom();
            exhibitsRequest.ShowroomId = showroom.Id;
            
            // The callback runs only with a successful result. Each failure reschedules the same
            // request with the same showroom and callback, so a caller may wait through several
            // retries.
            sessionController.Execute<WelriRex.Requests.ExhibitsCallback>(exhibitsRequest, (WelriRex.Result result, WelriRex.Models.MultipleExhibits exhibits) => {
                if (result.Success) {
                    callback.Invoke(exhibits.Exhibits);
                }
                else {
                    Debug.Log("Exhibit loading failed... trying again");
                    StartCoroutine(AppUtility.WaitForSeconds(() => GetExhibitsForShowroom(showroom, callback), 1f));
                }
            });
        }
        #region session
        private void GuestLogin()
        {
            BasicsApp.root.appEventManager.Trigger("WebRequestLoading", true);
            // An existing guest session is restored first; only if that fails is a new guest
            // created in realmID.
            sessionController.RestoreGuestLogin((Result guest_result) => {
                if (guest_result.Success) {
                    BasicsApp.root.appEventManager.Trigger("GuestLoginRestored");
                    BasicsApp.root.appEventManager.Trigger("WebRequestLoading", false);
                }
                else {
                    CreateGuest request = new CreateGuest();
                    request.RealmId = realmID;

                    sessionController.PerformGuestLogin(request, (Result public_result) => {
                        if (public_result.Success) {
                            BasicsApp.root.appEventManager.Trigger("GuestLogin");
                            BasicsApp.root.appEventManager.Trigger("WebRequestLoading", false);
                        }
                        else {
                            Debug.Log("Could not login to WelriRex... trying again");
                            // When guest creation fails, the whole InitSession is rerun after 2f
                            // with default arguments. No voucher is consumed again, but the stored
                            // customer ID is kept and a user login restore is tried again.
                            StartCoroutine(AppUtility.WaitForSeconds(() => InitSession(), 2f));
                        }
                    });
                }
            });
        }
        #endregion

        #region showroom
        private void LoadGuestShowrooms()
        {
            WelriRex.GuestRequest<WelriRex.Requests.ShowroomsCallback> getShowrooms;
            // For example, after InitSession("c42") customerID is "c42" and a customer request is
            // built; with the default empty value, the realm request for "default" is used.
            if (customerID.Equals(string.Empty))
            {
                GuestReadsShowroomsByRealm realmRequest = new GuestReadsShowroomsByRealm();
                realmRequest.RealmId = realmID;
                getShowrooms = realmRequest;
            }
            else
            {
                GuestReadsShowroomsByCustomer customerRequest = new GuestReadsShowroomsByCustomer();
                customerRequest.CustomerId = customerID;
                getShowrooms = customerRequest;
            }


            sessionController.Execute<WelriRex.Requests.ShowroomsCallback>(getShowrooms, (WelriRex.Result result, WelriRex.Models.MultipleShowrooms showrooms) => {
                if (result.Success) {

                    // The list is stored before GuestShowroomsLoaded is raised because
                    // ShowroomMenuController reads currentPublicShowrooms in its handler.
                    DorriViaApp.root.showroomData.currentPublicShowrooms = showrooms.Showrooms;
                    BasicsApp.root.appEventManager.Trigger("GuestShowroomsLoaded");
                }
                else {
                    Debug.Log("GuestShowroom loading failed... trying again");
                    StartCoroutine(AppUtility.WaitForSeconds(() => LoadGuestShowrooms(), 2f));
                }
            });
        }

        private void LoadUserShowrooms()
        {
            WelriRex.Requests.ReadShowroomsByUserSelf getShowrooms = new WelriRex.Requests.ReadShowroomsByUserSelf();

            sessionController.Execute<WelriRex.Requests.ShowroomsCallback>(getShowrooms, (WelriRex.Result result, WelriRex.Models.MultipleShowrooms showrooms) => {
                if (result.Success) {

                    // Same order for user showrooms; retries use 2f like the guest load.
                    DorriViaApp.root.showroomData.currentUserShowrooms = showrooms.Showrooms;
                    BasicsApp.root.appEventManager.Trigger("UserShowroomsLoaded");
                }
                else {
                    Debug.Log("UserShowroom loading failed... trying again");
                    StartCoroutine(AppUtility.WaitForSeconds(() => LoadUserShowrooms(), 2f));
                }
            });
        }
        #endregion
    }
}
