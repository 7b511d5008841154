/*
 * Handler signature for a request yielding a Result and one Guest.
 */
using WelriRex.Models;


namespace WelriRex.Requests
{
    public delegate void GuestCallback(Result result, Guest guest);
}
