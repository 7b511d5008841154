/*
 * Handler signature for a request yielding a Result and MultipleShowrooms.
 */
using WelriRex.Models;


namespace WelriRex.Requests
{
    public delegate void ShowroomsCallback(Result result, MultipleShowrooms multipleShowrooms);
}
