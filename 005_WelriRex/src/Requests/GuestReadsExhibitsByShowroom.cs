using System.Collections;
using WelriRex.Models;
using UnityEngine;

namespace WelriRex.Requests
{
    /// <summary>
    /// Reads the exhibits of one showroom as a guest.
    /// </summary>
    public class GuestReadsExhibitsByShowroom : GuestRequest<ExhibitsCallback>
    {
        public long ShowroomId;

        public override IEnumerator Execute(GuestSession session, ExhibitsCallback callback)
        {

            UnityEngine.Networking.UnityWebRequest request = session.PrepareGet("/guest-api/showrooms/" + ShowroomId + "/exhibits");

            return session.Send(request, (result) =>
            {
                // Parses even on failure. An error body then gives an object with a null list, or
                // throws on non-JSON.
                MultipleExhibits exhibits = MultipleExhibits.FromJson(request.downloadHandler.text);
                callback(result, exhibits);
            });
        }
    }
}
