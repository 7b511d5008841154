/*
 * Unwraps a voucher from the Voucher property of a JSON reply.
 */
using Newtonsoft.Json;

namespace WelriRex.Models
{
    public class SingleVoucher
    {
        public Voucher Voucher { get; set; }

        public static SingleVoucher FromJson(string json)
        {
            return JsonConvert.DeserializeObject<SingleVoucher>(json);
        }
    }
}
