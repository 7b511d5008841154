/*
 * Fetches a customer's public showrooms through the guest API with a GET and passes the parsed
 * list to the callback.
 */
using System.Collections;
using WelriRex.Models;
using UnityEngine;

namespace WelriRex.Requests
{
    public class GuestReadsShowroomsByCustomer : GuestRequest<ShowroomsCallback>
    {
        public string CustomerId;

        public override IEnumerator Execute(GuestSession session, ShowroomsCallback callback)
        {

            // A null CustomerId concatenates as empty, which gives
            // /guest-api/customers//showrooms/_public.
            UnityEngine.Networking.UnityWebRequest request = session.PrepareGet("/guest-api/customers/" + CustomerId + "/showrooms/_public");

            return session.Send(request, (result) =>
            {
                // Parsed only on success. A failed call passes null, whatever its error body.
                MultipleShowrooms showrooms = result.Success ? MultipleShowrooms.FromJson(request.downloadHandler.text) : null;
                callback(result, showrooms);
            });
        }
    }
}
