namespace WelriRex.Models
{
    /// <summary>
    /// Admission of a user to a showroom. No member of it is read by the app.
    /// </summary>
    public class ShowroomAdmission
    {
    }
}
