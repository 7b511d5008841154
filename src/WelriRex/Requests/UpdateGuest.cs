/*
 * Sends a PUT for the given guest through the guest API, then handles the returned guest as
 * CreateGuest does. Its id becomes the session's guest id and its MatrixPassword is the HMAC of
 * that id.
 */
using System.Collections;
using Newtonsoft.Json;
using UnityEngine.Networking;

namespace WelriRex.Requests
{
    public class UpdateGuest : GuestRequest<GuestCallback>
    {
        public string GuestId { get; set; }

        public override IEnumerator Execute(GuestSession session, GuestCallback callback)
        {
            // Clearing the id sends this PUT without guest or hash parameters. The guest is named
            // only by GuestId in the path.
            session.SetGuestId(string.Empty);
            UnityWebRequest request = session.PreparePut("/guest-api/guests/" + GuestId);

            return session.Send(request, (result) =>
            {
                if (result.Success)
                {
                    // Reuses the SingleGuest envelope declared beside CreateGuest.
                    SingleGuest response = SingleGuest.FromJson(request.downloadHandler.text);
                    session.SetGuestId(response.Guest.Id);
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
