/*
 * Signs a user in by posting Email, Password and RememberMe as JSON to the realm's sign-ins path.
 * RealmId appears only in the URL. On success the returned bearer token becomes the session token,
 * and the parsed Signing goes to the callback. A failure passes null.
 */
using System.Collections;
using Newtonsoft.Json;
using WelriRex.Models;
using UnityEngine.Networking;

namespace WelriRex.Requests
{
    public class CreateSignIn : UserRequest<SigningCallback>
    {
        [JsonIgnore]
        public string RealmId;

        public string Email;
        public string Password;
        public bool RememberMe = true;

        public override IEnumerator Execute(UserSession session, SigningCallback callback)
        {
            // Clearing first means a failed sign-in leaves the session with no token rather than
            // an older one.
            session.SetToken(string.Empty);
            string body = JsonConvert.SerializeObject(this);
            UnityWebRequest request = session.PreparePost("/api/realms/" + RealmId + "/sign-ins", body);

            return session.Send(request, (result) =>
            {
                if (result.Success)
                {
                    Signing response = Signing.FromJson(request.downloadHandler.text);
                    session.SetToken(response.BearerToken);
                    callback(result, response);
                }
                else
                {
                    callback(result, null);
                }
            });
        }
    }
}
