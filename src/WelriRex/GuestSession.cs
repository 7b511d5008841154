using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Networking;

namespace WelriRex
{
    /// <summary>
    /// Session for guest requests that signs each URL with an HMAC over its query string and the
    /// guest id.
    /// </summary>
    public class GuestSession : Session
    {
        private readonly string _privateKey;
        public string _guestId;

        /// <summary>
        /// Anlegen einer Verbindung zum API-Server.
        /// </summary>
        public GuestSession(Connection connection, string privateKey) : base(connection)
        {
            _privateKey = privateKey;
        }

        /// <summary>
        /// Prüft die Authentifizierungsdaten.
        /// </summary>
        public override bool HasAuth()
        {
            // An empty or unset guest id means the request is sent unsigned, with no guest or
            // hash parameters.
            return _privateKey != null && !string.IsNullOrEmpty(_guestId);
        }

        /// <summary>
        /// Setzt den Gast auf den der Anfragen durchgeführt werden soll.
        /// </summary>
        public void SetGuestId(string guestId)
        {
            _guestId = guestId;
        }

        /// <summary>
        /// Erzeugt eine POST-Anfrage.
        /// </summary>
        public UnityWebRequest PreparePost(string resourcePath)
        {
            // All three verbs use the same timeout of 10 and buffer the response so callbacks can
            // read the text.
            UnityWebRequest result = CreateRequest(AssembleUrl(resourcePath), UnityWebRequest.kHttpVerbPOST, 10);
            result.downloadHandler = new DownloadHandlerBuffer();
            AcceptJson(result);
            return result;
        }

        /// <summary>
        /// Erzeugt eine GET-Anfrage.
        /// </summary>
        public UnityWebRequest PrepareGet(string resourcePath)
        {
            UnityWebRequest result = CreateRequest(AssembleUrl(resourcePath), UnityWebRequest.kHttpVerbGET, 10);
            result.downloadHandler = new DownloadHandlerBuffer();
            AcceptJson(result);
            return result;
        }

        /// <summary>
        /// Erzeugt eine PUT-Anfrage.
        /// </summary>
        public UnityWebRequest PreparePut(string resourcePath)
        {
            UnityWebRequest result = CreateRequest(AssembleUrl(resourcePath), UnityWebRequest.kHttpVerbPUT, 10);
            result.downloadHandler = new DownloadHandlerBuffer();
            AcceptJson(result);
            return result;
        }

        /// <summary>
        /// Appends the guest signature to the URL when auth is present. E.g. "/x?a=1" becomes
        /// "/x?a=1&amp;guest=G&amp;hash=H", and "/x" becomes "/x?guest=G&amp;hash=H".
        /// </summary>
        private string AssembleUrl(string urlPath)
        {
            if (HasAuth())
            {
                int indexParameters = urlPath.IndexOf("?");
                bool hasParameters = indexParameters != -1;
                // Only the text after the first "?" is signed. The path itself is not.
                string parameters = hasParameters ? urlPath.Substring(indexParameters + 1) : string.Empty;
                string beginAuthentication = hasParameters ? string.Empty : "?";
                return Connection.BaseUrl + urlPath + beginAuthentication + HmacAuthorization(parameters);
            }
            return Connection.BaseUrl + urlPath;
        }

        private string HmacAuthorization(string parameters)
        {
            // The hash covers exactly the appended query string, so the order here must match what
            // is sent.
            string connector = parameters == string.Empty ? string.Empty : "&";
            string parametersGuest = parameters + connector + "guest=" + _guestId;
            string hashed = Hmac(parametersGuest);
            return connector + "guest=" + _guestId + "&hash=" + hashed;
        }

        /// <summary>
        /// Erzeugt einen Hash aus der Eingabe und dem privaten Schlüssel.
        /// Wird momentan als Authentifizierung eingesetzt.
        /// </summary>
        public string Hmac(string message)
        {
            // The key and the message are encoded as ASCII, so non-ASCII characters become '?'
            // before hashing.
            HMACSHA256 hasher = new HMACSHA256(GetBytes(_privateKey));
            byte[] hashBytes = hasher.ComputeHash(GetBytes(message));
            return GetString(hashBytes);
        }

        private static byte[] GetBytes(string str)
        {
            var encoding = new ASCIIEncoding();
            return encoding.GetBytes(str);
        }

        private static string GetString(IEnumerable<byte> bytes)
        {
            // Gives 64 lowercase hex characters for a SHA-256 result.
            return bytes.Aggregate(string.Empty, (current, t) => current + t.ToString("X2").ToLower());
        }
    }
}
