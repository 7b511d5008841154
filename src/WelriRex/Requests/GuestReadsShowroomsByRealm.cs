/*
 * Fetches a realm's premium showrooms through the guest API with a GET and passes the parsed list
 * to the callback.
 */
using System.Collections;
using WelriRex.Models;

namespace WelriRex.Requests
{
    public class GuestReadsShowroomsByRealm : GuestRequest<ShowroomsCallback>
    {
        public string RealmId;

        public override IEnumerator Execute(GuestSession session, ShowroomsCallback callback)
        {
            // The path has no query yet, so with a guest id set GuestSession appends
            // ?guest=<id>&hash=<HMAC of "guest=<id>">.
            UnityEngine.Networking.UnityWebRequest request = session.PrepareGet("/guest-api/realms/" + RealmId + "/showrooms/_premium");

            return session.Send(request, (result) =>
            {
                // Parsed only on success. A failed call passes null, whatever its error body.
                MultipleShowrooms showrooms = result.Success ? MultipleShowrooms.FromJson(request.downloadHandler.text) : null;
                callback(result, showrooms);
            });
        }
    }
}
