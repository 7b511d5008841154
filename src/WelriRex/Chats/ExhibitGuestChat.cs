/*
 * Names rooms between an exhibit and a guest, with the exhibit id first.
 */
using WelriRex.Models;
using UnityEngine;

namespace WelriRex.Chats
{
    public class ExhibitGuestChat : ChatNamingConvention<Exhibit, Guest>
    {
    }
}
