/*
 * Handler signature for a request yielding a Result and ShowroomAdmission list.
 */
using System.Collections.Generic;
using WelriRex.Models;


namespace WelriRex.Requests
{
    public delegate void ShowroomAdmissionsCallback(Result result, List<ShowroomAdmission> showroomAdmissions);
}
