/*
 * Registers a user by posting the name, email, password, confirmation and AutoLogin fields as JSON
 * to the realm's sign-ups path. RealmId is kept out of the body by JsonIgnore. On success the
 * returned bearer token becomes the session token and the Signing goes to the callback. A failure
 * passes null.
 */
using System.Collections;
using Newtonsoft.Json;
using WelriRex.Models;
using UnityEngine.Networking;

namespace WelriRex.Requests
{
    public class CreateSignUp : UserRequest<SigningCallback>
    {
        [JsonIgnore]
        public string RealmId;

        public string FirstName;
        public string LastName;
        public string Email;
        public string Password;
        public string Confirm;
        public bool AutoLogin = true;

        public override IEnumerator Execute(UserSession session, SigningCallback callback)
        {
            // Cleared first, so a failed sign-up leaves no earlier token in the session.
            session.SetToken(string.Empty);
            string body = JsonConvert.SerializeObject(this);
            UnityWebRequest request = session.PreparePost("/api/realms/" + RealmId + "/sign-ups", body);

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
