/*
 * Handler signature for a request yielding a Result and one SingleExhibitFile.
 */
using WelriRex.Models;


namespace WelriRex.Requests
{
    public delegate void ExhibitFileCallback(Result result, SingleExhibitFile singleExhibitFile);
}
