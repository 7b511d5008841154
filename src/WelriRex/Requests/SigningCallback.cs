/*
 * Handler signature for a request yielding a Result and one Signing.
 */
using WelriRex.Models;


namespace WelriRex.Requests
{
    public delegate void SigningCallback(Result result, Signing signing);
}
