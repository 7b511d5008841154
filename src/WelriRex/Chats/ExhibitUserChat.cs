/*
 * Names rooms between an exhibit and a user, with the exhibit id first.
 */
using WelriRex.Models;
using UnityEngine;

namespace WelriRex.Chats
{
    public class ExhibitUserChat : ChatNamingConvention<Exhibit, User>
    {
    }
}
