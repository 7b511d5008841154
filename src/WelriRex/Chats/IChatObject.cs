/*
 * Contract for objects that build a chat id string via AssembleChatId.
 */
using WelriRex.Models; 


namespace WelriRex.Chats
{
    public interface IChatObject
    {
        string AssembleChatId();
    }
}
