using System.Collections;
using WelriRex.Models;

namespace WelriRex.Requests
{
    /// <summary>
    /// Reads the showrooms of the signed-in user.
    /// </summary>
    public class ReadShowroomsByUserSelf : UserRequest<ShowroomsCallback>
    {
        public override IEnumerator Execute(UserSession session, ShowroomsCallback callback)
        {
            UnityEngine.Networking.UnityWebRequest request = session.PrepareGet("/api/users/_self/showrooms");

            return session.Send(request, (result) =>
            {
                // Parsed regardless of success, so a failed call may pass an object with a null
                // list.
                MultipleShowrooms showrooms = MultipleShowrooms.FromJson(request.downloadHandler.text);
                callback(result, showrooms);
            });
        }
    }
}
