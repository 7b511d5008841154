/*
 * Unwraps a customer from the Customer property of a JSON reply.
 */
using Newtonsoft.Json;

namespace WelriRex.Models
{
    public class SingleCustomer
    {
        public Customer Customer { get; set; }

        public static SingleCustomer FromJson(string json)
        {
            return JsonConvert.DeserializeObject<SingleCustomer>(json);
        }
    }
}
