/*
 * Fetches the showrooms at the user API's _self path with a GET. The callback gets the parsed list
 * on success and null on failure.
 */
using System.Collections;
using WelriRex.Models;

namespace WelriRex.Requests
{
    public class ReadShowroomsByUserSelf : UserRequest<ShowroomsCallback>
    {
        public override IEnumerator Execute(UserSession session, ShowroomsCallback callback)
        {
            UnityEngine.Networking.UnityWebRequest request = session.PrepareGet("/api/users/_self/showrooms");

            return session.Send(request, (result) =>
            {
                // Parsed only on success. A failed call passes null, whatever its error body.
                MultipleShowrooms showrooms = result.Success ? MultipleShowrooms.FromJson(request.downloadHandler.text) : null;
                callback(result, showrooms);
            });
        }
    }
}
