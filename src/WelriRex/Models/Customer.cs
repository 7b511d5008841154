namespace WelriRex.Models
{
    /// <summary>
    /// Customer that owns showrooms. CompanyLogo is null when the customer has none.
    /// </summary>
    public class Customer
    {
        public string CompanyName { get; set; }
        public string Location { get; set; }
        public ImageFile CompanyLogo { get; set; }
    }
}
