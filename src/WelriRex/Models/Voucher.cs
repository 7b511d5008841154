namespace WelriRex.Models
{
    /// <summary>
    /// Voucher as returned when it is consumed. For a token transfer, Payload is a bearer token.
    /// </summary>
    public class Voucher
    {
        public string Payload { get; set; }
    }
}
