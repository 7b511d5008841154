/*
 * Handler signature for a request yielding a Result and MultipleExhibitFiles.
 */
using WelriRex.Models;


namespace WelriRex.Requests
{
    public delegate void ExhibitFilesCallback(Result result, MultipleExhibitFiles multipleExhibitFiles);
}
