/*
 * Handler signature for a request yielding a Result and one ShowroomInvite.
 */
using WelriRex.Models;


namespace WelriRex.Requests
{
    public delegate void ShowroomInviteCallback(Result result, ShowroomInvite showroomInvite);
}
