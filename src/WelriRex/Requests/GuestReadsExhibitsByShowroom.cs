/*
 * Fetches the exhibits of one showroom through the guest API with a GET and passes the parsed list
 * to the callback.
 */
using System.Collections;
using WelriRex.Models;
using UnityEngine;

namespace WelriRex.Requests
{
    public class GuestReadsExhibitsByShowroom : GuestRequest<ExhibitsCallback>
    {
        public long ShowroomId;

        public override IEnumerator Execute(GuestSession session, ExhibitsCallback callback)
        {

            // ShowroomId is a long, so the path reads, for example,
            // /guest-api/showrooms/7/exhibits.
            UnityEngine.Networking.UnityWebRequest request = session.PrepareGet("/guest-api/showrooms/" + ShowroomId + "/exhibits");

            return session.Send(request, (result) =>
            {
                // Parsed only on success. A failed call passes null, whatever its error body.
                MultipleExhibits exhibits = result.Success ? MultipleExhibits.FromJson(request.downloadHandler.text) : null;
                callback(result, exhibits);
            });
        }
    }
}
