/*
 * Builds a chat room name by joining the chat ids of two chat objects, first before second.
 */
using WelriRex.Models;
using UnityEngine;

namespace WelriRex.Chats
{
    public class ChatNamingConvention<T, U> where T : IChatObject where U : IChatObject
    {
        public string AssembleRoomName(T t, U u)
        {
            return t.AssembleChatId() + u.AssembleChatId();
        }
    }
}
