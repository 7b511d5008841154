/*
 * Handler signature for a request yielding a Result and one SingleExhibit.
 */
using WelriRex.Models;


namespace WelriRex.Requests
{
    public delegate void ExhibitCallback(Result result, SingleExhibit singleExhibit);
}
