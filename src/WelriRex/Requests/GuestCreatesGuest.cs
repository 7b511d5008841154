/*
 * Creates a guest in a realm, using SingleGuest to read the guest envelope of the reply. The guest
 * id is cleared first, so GuestSession sends the POST without guest or hash parameters. On success
 * the new id becomes the session's guest id and MatrixPassword is computed locally before the
 * guest goes to the callback. A failure passes null.
 */
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace WelriRex.Requests
{
    class SingleGuest
    {
        public WelriRex.Models.Guest Guest { get; set; }

        public static SingleGuest FromJson(string json)
        {
            return JsonConvert.DeserializeObject<SingleGuest>(json);
        }
    }

    public class CreateGuest : GuestRequest<GuestCallback>
    {
        public string RealmId { get; set; }

        public override IEnumerator Execute(GuestSession session, GuestCallback callback)
        {
            session.SetGuestId(string.Empty);
            UnityWebRequest request = session.PreparePost("/guest-api/realms/" + RealmId + "/guests");

            return session.Send(request, (result) =>
            {
                if (result.Success)
                {
                    SingleGuest response = SingleGuest.FromJson(request.downloadHandler.text);
                    session.SetGuestId(response.Guest.Id);
                    // The value is the lowercase hex HMAC-SHA256 of the id under the session's
                    // private key, 64 characters long. The same id and key always give the same
                    // value.
                    response.Guest.MatrixPassword = session.Hmac(response.Guest.Id);
                    callback(result, response.Guest);
                }
                else
                {
                    callback(result, null);
                }
            });
        }
    }
}
