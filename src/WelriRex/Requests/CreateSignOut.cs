/*
 * Signs out with a GET to the logout path. Only a successful reply clears the session token, and
 * the callback gets the result either way.
 */
using System.Collections;
using UnityEngine.Networking;

namespace WelriRex.Requests
{
    public class CreateSignOut : UserRequest<ResponseCallback>
    {
        public override IEnumerator Execute(UserSession session, ResponseCallback callback)
        {
            UnityWebRequest request = session.PrepareGet("/auth/logout");

            return session.Send(request, (result) =>
            {
                if (result.Success)
                {
                    session.SetToken(string.Empty);
                    callback(result);
                }
                else
                {
                    // On failure the current token is kept.
                    callback(result);
                }
            });
        }
    }
}
