/*
 * Handler signature for a request yielding a Result and MultipleExhibits.
 */
using WelriRex.Models;


namespace WelriRex.Requests
{
    public delegate void ExhibitsCallback(Result result, MultipleExhibits multipleExhibits);
}
