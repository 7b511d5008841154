/*
 * Stores the guest id in Unity PlayerPrefs under one fixed key, so it survives app restarts.
 * Reading before any write returns an empty string.
 */
using WelriRex.Models;
using UnityEngine;

namespace WelriRex.LocalAccounts
{
    public class LocalGuestAccount
    {
        private string guestTokenPrefKey = "welrirex-guest-token";

        public LocalGuestAccount()
        {
        }

        public string GetLocalGuestId()
        {
            return PlayerPrefs.GetString(guestTokenPrefKey);
        }

        public void SetLocalGuestId(string guestId)
        {
            PlayerPrefs.SetString(guestTokenPrefKey, guestId);
        }
    }
}
