using WelriRex.Models;


namespace WelriRex.Requests
{
    /// <summary>
    /// Handler signature for a request yielding a Result and one User.
    /// </summary>
    public delegate void UserCallback(Result result, User user);
}
