/*
 * Reads the user at the _self path. SingleUser unwraps the User property of the JSON reply.
 * ReadUserSelf sends the GET and passes the user on success or null on failure, and it leaves the
 * session token unchanged.
 */
using System.Collections;
using Newtonsoft.Json;
using UnityEngine.Networking;

namespace WelriRex.Requests
{
    /// <summary>
    /// Declared without an access modifier, so it is internal to the assembly. UpdateGuest does not
    /// use it.
    /// </summary>
    class SingleUser
    {
        public WelriRex.Models.User User { get; set; }

        public static SingleUser FromJson(string json)
        {
            return JsonConvert.DeserializeObject<SingleUser>(json);
        }
    }

    public class ReadUserSelf : UserRequest<UserCallback>
    {
        public override IEnumerator Execute(UserSession session, UserCallback callback)
        {
            UnityWebRequest request = session.PrepareGet("/api/users/_self");

            return session.Send(request, (result) =>
            {
                if (result.Success)
                {
                    SingleUser response = SingleUser.FromJson(request.downloadHandler.text);
                    callback(result, response.User);
                }
                else
                {
                    callback(result, null);
                }
            });
        }
    }
}
