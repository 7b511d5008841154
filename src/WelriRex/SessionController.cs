/*
 * Unity component that owns the connection and both sessions and exposes the guest and user
 * sign-in flows to the rest of the app. Each flow sends a typed request through one of the Execute
 * overloads, which runs it as a coroutine on this component. On success it stores the returned
 * Guest, Signing or User in the public properties and persists the identity through a local
 * account object. Awake must have run before any flow is called, since it creates the sessions.
 * Every flow hands its final Result to the caller's ResponseCallback.
 */
using WelriRex.Models;
using WelriRex.LocalAccounts;
using WelriRex.Requests;
using UnityEngine;


namespace WelriRex
{
    public class SessionController : MonoBehaviour
    {

        public string baseUrl = "https://portal.example";

        /// <summary>
        /// Shared by both sessions, so they resolve request paths against the same base URL.
        /// </summary>
        private Connection _connection;

        private GuestSession _guestSession;
        /// <summary>
        /// Holds the bearer token sent with user requests; RestoreUserLogin is the only method here
        /// that sets it.
        /// </summary>
        private UserSession _userSession;

        private readonly string _keychainGroup = "YOUR_TEAM_ID.group.de.teltedex.keys";
        private readonly string _localAccountType = "de.teltedex";


        public Guest Guest { get; private set; }
        public Signing Signing { get; private set; }
        public User User { get; private set; }


        public LocalUserAccount LocalUserAccount { get; private set; }
        public LocalGuestAccount LocalGuestAccount { get; private set; }

        public string CustomerId { get; set; }

        /// <summary>
        /// Unity calls Awake before Start, so the sessions exist before other components' Start
        /// methods can issue requests.
        /// </summary>
        private void Awake()
        {
            _connection = new Connection(baseUrl);
            _userSession = new UserSession(_connection);
            _guestSession = new GuestSession(_connection, privateKey: "YOUR_API_KEY");
        }


        /// <summary>
        /// Guest requests go through the guest session and user requests through the user session;
        /// overload resolution picks the session from the request's type. The coroutine belongs to
        /// this MonoBehaviour, so it stops if the GameObject is deactivated or destroyed.
        /// </summary>
        public void Execute<T>(GuestRequest<T> request, T callback)
        {
            StartCoroutine(request.Execute(_guestSession, callback));
        }


        public void Execute<T>(UserRequest<T> request, T callback)
        {
            StartCoroutine(request.Execute(_userSession, callback));
        }


        /// <summary>
        /// On success the guest id is written to a fresh local guest account so RestoreGuestLogin
        /// can find it later; on failure nothing is stored, and the caller's callback runs in both
        /// cases.
        /// </summary>
        public void PerformGuestLogin(CreateGuest createGuest, ResponseCallback callback)
        {              
            Execute(createGuest, delegate (Result result, Guest guest) {
                if (result.Success)
                {
                    Guest = guest;
                    LocalGuestAccount = new LocalGuestAccount();
                    LocalGuestAccount.SetLocalGuestId(guest.Id);
                }
                callback(result);
            });
        }


        /// <summary>
        /// An empty stored guest id fails at once with an empty message and sends no request.
        /// Otherwise the stored id is sent in an UpdateGuest request, and the id the server returns
        /// is written back.
        /// </summary>
        public void RestoreGuestLogin(ResponseCallback callback)
        {              
            LocalGuestAccount = new LocalGuestAccount();
            string guestId = LocalGuestAccount.GetLocalGuestId();

            if(guestId.Equals(string.Empty))
            {
                 Result result = new(false, string.Empty);
                 callback(result);
                 return;
            }

            UpdateGuest updateGuest = new()
            {
                GuestId = guestId
            };

            Execute(updateGuest, delegate (Result result, Guest guest) {
                if (result.Success)
                {
                    Guest = guest;
                    LocalGuestAccount.SetLocalGuestId(guest.Id);
                }
                callback(result);
            });
        }


        /// <summary>
        /// On success the Signing is kept and the caller's callback is passed on to ReadUserSelf,
        /// so the caller hears only after the profile read, and with that read's result. The local
        /// account is then created under the sign-up email and given the signing. On failure the
        /// callback receives the sign-up result directly.
        /// </summary>
        public void PerformUserRegistration(CreateSignUp createSignUp, ResponseCallback callback)
        {
            Execute(createSignUp, delegate (Result result, Signing signing) {
                if (result.Success)
                {
                    Signing = signing;

                    ReadUserSelf(callback);
                
                    LocalUserAccount = new LocalUserAccount(_localAccountType, _keychainGroup);
                    LocalUserAccount.CreateLocalAccount(createSignUp.Email);
                    LocalUserAccount.UpdateLocalAccountSigning(signing);
                }
                else
                {
                    callback(result);
                }
            });
        }


        /// <summary>
        /// Follows the same sequence as PerformUserRegistration, keyed by the sign-in email.
        /// </summary>
        public void PerformUserLogin(CreateSignIn createSignIn, ResponseCallback callback)
        {
            Execute(createSignIn, delegate (Result result, Signing signing) {
                if (result.Success)
                {
                    Signing = signing;
              
                    ReadUserSelf(callback);

                    LocalUserAccount = new LocalUserAccount(_localAccountType, _keychainGroup);
                    LocalUserAccount.CreateLocalAccount(createSignIn.Email);
                    LocalUserAccount.UpdateLocalAccountSigning(signing);
                }
                else
                {
                    callback(result);
                }
            });
        }


        /// <summary>
        /// A stored signing puts its bearer token into the user session before ReadUserSelf, so
        /// that request carries the Authorization header. With no stored signing, the method fails
        /// at once with an empty message.
        /// </summary>
        public void RestoreUserLogin(ResponseCallback callback)
        {
            LocalUserAccount = new LocalUserAccount(_localAccountType, _keychainGroup);
            Signing signing = LocalUserAccount.GetLocalAccountSigning();
           
            if(signing != null)
            {
                _userSession.SetToken(signing.BearerToken);
                Signing = signing;

                LocalUserAccount.UpdateLocalAccountSigning(signing);

                ReadUserSelf(callback);
            }
            else
            {
                 Result result = new(false, string.Empty);
                 callback(result);
            }
        }


        /// <summary>
        /// Two requests in sequence: consuming the voucher, then reading the user profile. A
        /// Signing is built only when both succeed, from the profile's id and name plus the voucher
        /// payload. It is stored under the profile's primary email. A failure at either step passes
        /// that step's result straight to the callback.
        /// </summary>
        public void PerformUserTokenTransfer(ConsumeTokenTransferVoucher consumeTokenTransferVoucher, ResponseCallback callback)
        {
            Execute(consumeTokenTransferVoucher, delegate (Result result, Voucher voucher) {
                if (result.Success)
                {
                    ReadUserSelf(result => {
                        if (result.Success)
                        {
                            Signing = new Signing() {
                                UserId = User.Id,
                                UserName = User.UserName,
                                BearerToken = voucher.Payload, // bearer token
                                RefreshToken = string.Empty // no refresh token available
                            };
                        
                            LocalUserAccount = new LocalUserAccount(_localAccountType, _keychainGroup);
                            LocalUserAccount.CreateLocalAccount(User.PrimaryEmail);
                            LocalUserAccount.UpdateLocalAccountSigning(Signing);

                            // finish                  
                            callback(result);
                        }
                        else
                        {                          
                            callback(result);
                        }
                    });
                }
                else
                {
                    callback(result);
                }
            });
        }


        /// <summary>
        /// The local account is removed whatever the sign-out result; the null-conditional covers
        /// the case where no login or restore in this run created one.
        /// </summary>
        public void PerformUserLogout(ResponseCallback callback)
        {
            Execute(new CreateSignOut(), delegate (Result result) {

                LocalUserAccount?.RemoveLocalAccount();

                callback(result);
            });
        }


        /// <summary>
        /// Sets User only on success; both branches forward the same result to the callback.
        /// </summary>
        private void ReadUserSelf(ResponseCallback callback)
        {
            Execute(new ReadUserSelf(), delegate (Result result, User user) {
                if (result.Success)
                {
                    User = user;
                    callback(result);
                }
                else
                {
                    callback(result);
                }
            });
        }
    }
}
