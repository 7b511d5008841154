/*
 * Keeps a user's sign-in data (user id, name, bearer and refresh tokens) as user data on a device
 * account of the given account type, all through Wrapper. userEmail is set by CreateLocalAccount
 * or directly, and the update path uses it only in its check and log. A signing is read back only
 * when a non-empty bearer token is stored. Each method rebuilds the Wrapper from keychainGroup if
 * the field is null.
 */
using WelriRex.Models;
using UnityEngine;

namespace WelriRex.LocalAccounts
{
    public class LocalUserAccount
    {
        public string userEmail;
        public string accountType;
        public string keychainGroup;
        private WelriRex.LocalAccounts.Wrapper wrapper;

        public LocalUserAccount(string accountType, string keychainGroup)
        {
            this.accountType = accountType;
            this.keychainGroup = keychainGroup;
            wrapper = new Wrapper(keychainGroup);
        }

        public bool CreateLocalAccount(string userEmail)
        {
            this.userEmail = userEmail;
            return wrapper.CreateLocalAccount(accountType, userEmail);
        }

        public bool RemoveLocalAccount()
        {
            return wrapper.RemoveLocalAccount(accountType);
        }

        public Signing GetLocalAccountSigning()
        {
            Signing result = null;

            if (wrapper == null)
            {
                wrapper = new Wrapper(keychainGroup);
            }

            // The bearer token decides whether a stored signing exists. An empty or never set
            // token yields null.
            if (!string.IsNullOrEmpty(wrapper.GetLocalAccountValue("signing_bearertoken", accountType)))
            {
                result = new Signing();
                // long.Parse throws if the stored user id is empty or not numeric, even when a
                // bearer token is present.
                result.UserId = long.Parse(wrapper.GetLocalAccountValue("signing_userid", accountType));
                result.UserName = wrapper.GetLocalAccountValue("signing_username", accountType);
                result.BearerToken = wrapper.GetLocalAccountValue("signing_bearertoken", accountType);
                result.RefreshToken = wrapper.GetLocalAccountValue("signing_refreshtoken", accountType);
            }
            else
            {
                Debug.Log("No valid local account found");
            }
            return result;
        }

        public bool UpdateLocalAccountSigning(Signing signing)
        {

            if (wrapper == null)
            {
                wrapper = new Wrapper(keychainGroup);
            }

            // Writes only when an account of accountType exists. The four writes are not checked
            // one by one, because UpdateLocalAccountKey logs and swallows its own failures.
            if (wrapper.DoesLocalAccountExist(userEmail, accountType))
            {
                wrapper.UpdateLocalAccountKey("signing_userid", signing.UserId.ToString(), accountType);
                wrapper.UpdateLocalAccountKey("signing_username", signing.UserName, accountType);
                wrapper.UpdateLocalAccountKey("signing_refreshtoken", signing.RefreshToken, accountType);
                // The bearer token is the value GetLocalAccountSigning tests for, and it is
                // written last of the four.
                wrapper.UpdateLocalAccountKey("signing_bearertoken", signing.BearerToken, accountType);
                return true;
            }
            else
            {
                Debug.LogError("Failed to updated local account signing, no account found with name: " + userEmail);
                return false;
            }
        }

        public string GetLocalAccountValue(string key)
        {
            if (wrapper == null)
            {
                wrapper = new Wrapper(keychainGroup);
            }
            // Empty when no account of the type exists. It can be null when the account exists but
            // the key was never set.
            return wrapper.GetLocalAccountValue(key, accountType);
        }

        public void SetLocalAccountValue(string key, string value)
        {
            if (wrapper == null)
            {
                wrapper = new Wrapper(keychainGroup);
            }
            wrapper.UpdateLocalAccountKey(key, value, accountType);
        }
    }
}
