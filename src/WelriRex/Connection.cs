/*
 * Holds the base URL that GuestSession puts in front of each resource path.
 */
using UnityEngine.Networking;

namespace WelriRex
{
    public class Connection
    {
        public readonly string BaseUrl;

        public Connection(string baseUrl)
        {
            BaseUrl = baseUrl;
        }
    }
}
