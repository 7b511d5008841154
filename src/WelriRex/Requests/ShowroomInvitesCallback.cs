/*
 * Handler signature for a request yielding a Result and ShowroomInvite list.
 */
using System.Collections.Generic;
using WelriRex.Models;


namespace WelriRex.Requests
{
    public delegate void ShowroomInvitesCallback(Result result, List<ShowroomInvite> showroomInvites);
}
