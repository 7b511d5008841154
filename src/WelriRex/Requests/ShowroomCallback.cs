/*
 * Handler signature for a request yielding a Result and one SingleShowroom.
 */
using WelriRex.Models;


namespace WelriRex.Requests
{
    public delegate void ShowroomCallback(Result result, SingleShowroom singleShowroom);
}
