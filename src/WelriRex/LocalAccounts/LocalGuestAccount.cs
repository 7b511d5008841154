using WelriRex.Models;
using UnityEngine;

namespace WelriRex.LocalAccounts
{
    /// <summary>
    /// Stores the guest id in PlayerPrefs under a fixed key.
    /// </summary>
    public class LocalGuestAccount
    {
        private string guestTokenPrefKey = "welrirex-guest-token";

        public LocalGuestAccount()
        {
        }

        public string GetLocalGuestId()
        {
            string guestId = string.Empty;
            // Returns an empty string when nothing is stored yet.
            guestId = PlayerPrefs.GetString(guestTokenPrefKey);
            return guestId;
        }

        public void SetLocalGuestId(string guestId)
        {
            PlayerPrefs.SetString(guestTokenPrefKey, guestId);
        }
    }
}
