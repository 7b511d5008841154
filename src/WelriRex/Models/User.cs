using WelriRex.Chats;

namespace WelriRex.Models
{
    /// <summary>
    /// Signed-in user as returned by the API. It also acts as a chat party.
    /// </summary>
    public class User : IChatObject
    {
        public long Id { get; set; }
        public string UserName { get; set; }
        public string PrimaryEmail { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public string AssembleChatId()
        {
            // E.g. Id 42 gives "user42".
            return "user" + Id;
        }
    }
}
