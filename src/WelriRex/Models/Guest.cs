/*
 * Guest model. Its chat id prefixes the string Id, so Id "a1" gives "guesta1".
 */
using System;
using WelriRex.Chats;

namespace WelriRex.Models
{
    public class Guest : IChatObject
    {
        public string Id { get; set; }
        public string MatrixId { get; set; }
        public string MatrixPassword { get; set; }
        public DateTime Updated { get; set; }

        public string AssembleChatId()
        {
            return "guest" + Id;
        }
    }
}
