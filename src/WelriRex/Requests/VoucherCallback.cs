using WelriRex.Models;


namespace WelriRex.Requests
{
    /// <summary>
    /// Handler signature for a request yielding a Result and one Voucher.
    /// </summary>
    public delegate void VoucherCallback(Result result, Voucher voucher);
}
