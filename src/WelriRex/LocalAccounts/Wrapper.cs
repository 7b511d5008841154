/*
 * Talks to Android's AccountManager through Unity's JNI bridge to create, find and remove a device
 * account, and to read and write string user data on it. Each public method catches exceptions and
 * turns them into false, an empty string or a log line. Each call fetches the AccountManager
 * again, and every lookup uses the first account of the given type.
 */
using System;
using UnityEngine;

namespace WelriRex.LocalAccounts
{
    public class Wrapper
    {
        private string keyChainGroup;

        public Wrapper(string keyChainGroup)
        {
            this.keyChainGroup = keyChainGroup;
        }

        public bool CreateLocalAccount(string accountType, string userEmail)
        {
            try
            {
                AndroidJavaObject accountManager = GetAccountManager();
                AndroidJavaObject account = new AndroidJavaObject("android.accounts.Account", userEmail, accountType);
                // Adds the account with an empty password and no initial user data. Android's
                // boolean is passed through unchanged, so false means the account was not added.
                bool result = accountManager.Call<bool>("addAccountExplicitly", account, "", null);
                Debug.Log("ACCOUNT STATUS: " + result);
                return result;
            }
            catch (Exception ex)
            {
                Debug.Log("Local Account could not be created - " + ex);
                return false;
            }
        }

        public bool RemoveLocalAccount(string accountType)
        {
            try
            {
                AndroidJavaObject accountManager = GetAccountManager();
                AndroidJavaObject account = GetLocalAccount(accountType);
                bool result = accountManager.Call<bool>("removeAccountExplicitly", account);
                if (result)
                {
                    Debug.Log("Account removed");
                    return true;
                }
                else
                {
                    Debug.Log("Could not remove Account");
                    return false;
                }
            }
            catch
            {
                // Any failure, including a missing AccountManager, returns false without a log
                // line.
                return false;
            }
        }

        public string GetLocalAccountValue(string key, string accountType)
        {
            string result = string.Empty;

            try
            {
                AndroidJavaObject account = GetLocalAccount(accountType);
                // With no account of this type, the method returns the empty string rather than
                // calling Android.
                if (account != null)
                {
                    // Android returns null for a key that was never set, so the result can be null
                    // as well as empty.
                    result = GetAccountManager().Call<string>("getUserData", account, key);
                }
                return result;
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
                return string.Empty;
            }
        }

        public void UpdateLocalAccountKey(string key, string value, string accountType)
        {
            try
            {
                AndroidJavaObject account = GetLocalAccount(accountType);
                // Without an account the write is skipped without a log line. Only an exception is
                // logged.
                if (account != null)
                {
                    GetAccountManager().Call("setUserData", account, key, value);
                }
            }
            catch
            {
                Debug.Log("Could not update account value");
            }
        }

        public bool DoesLocalAccountExist(string userEmail, string accountType)
        {
            try
            {
                // True when GetLocalAccount finds any account of this type.
                AndroidJavaObject account = GetLocalAccount(accountType);
                if (account != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception ex)
            {
                Debug.Log(ex);
                return false;
            }
        }

        private AndroidJavaObject GetAccountManager()
        {
            // The using declarations release the UnityPlayer class, the activity and the
            // AccountManager class reference when the method returns. The returned AccountManager
            // object is not disposed here.
            try
            {
                using AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                using AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");

                using AndroidJavaClass accountManagerClazz = new AndroidJavaClass("android.accounts.AccountManager");
                // AccountManager.get takes a Context, and the current Unity activity is passed as
                // it.
                return accountManagerClazz.CallStatic<AndroidJavaObject>("get", activity);
            }
            catch (Exception ex)
            {
                Debug.Log("Could not get AccountManager class - " + ex);
                // A null here makes the caller's next Call throw, and every caller's catch block
                // handles that.
                return null;
            }
        }


        private AndroidJavaObject GetLocalAccount(string accountType)
        {
            try
            {
                AndroidJavaObject accountManager = GetAccountManager();
                // getAccountsByType returns a Java array. It is converted into managed wrappers,
                // and only the first entry is used, so a second account of the same type is never
                // seen.
                AndroidJavaObject accountsArray = accountManager.Call<AndroidJavaObject>("getAccountsByType", accountType);
                var accounts = AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]>(accountsArray.GetRawObject());

                if (accounts.Length > 0)
                {
                    return accounts[0];
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
                return null;
            }
            // An empty array also ends here with null.
            return null;
        }
    }
}
