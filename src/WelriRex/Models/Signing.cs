using Newtonsoft.Json;

namespace WelriRex.Models
{
    /// <summary>
    /// Result of a sign-in or sign-up, sent as the whole response body.
    /// </summary>
    public class Signing
    {
        public long UserId { get; set; }
        public string UserName { get; set; }
        public string BearerToken { get; set; }
        public string RefreshToken { get; set; }

        public static Signing FromJson(string json)
        {
            return JsonConvert.DeserializeObject<Signing>(json);
        }
    }
}
