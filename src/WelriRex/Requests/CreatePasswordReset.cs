/*
 * Asks for a password reset by posting the email as JSON to the realm's password-resets path.
 */
using System.Collections;
using Newtonsoft.Json;
using UnityEngine.Networking;

namespace WelriRex.Requests
{
    public class CreatePasswordReset : UserRequest<ResponseCallback>
    {
        /// <summary>
        /// JsonIgnore keeps RealmId out of the body, so the body holds only Email.
        /// </summary>
        [JsonIgnore] public string RealmId;

        public string Email;

        public override IEnumerator Execute(UserSession session, ResponseCallback callback)
        {
            string body = JsonConvert.SerializeObject(this);
            UnityWebRequest request = session.PreparePost("/api/realms/" + RealmId + "/password-resets", body);
            return session.Send(request, callback);
        }
    }
}
