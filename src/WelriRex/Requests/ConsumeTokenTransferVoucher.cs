/*
 * Consumes a token-transfer voucher with a DELETE request. On success the voucher's payload
 * becomes the session's token before the voucher goes to the callback. A failure passes null.
 */
using WelriRex.Models;
using System.Collections;
using UnityEngine.Networking;

namespace WelriRex.Requests
{
    public class ConsumeTokenTransferVoucher : UserRequest<VoucherCallback>
    {
        public string VoucherId;

        public override IEnumerator Execute(UserSession session, VoucherCallback callback)
        {
            UnityWebRequest request = session.PrepareDelete("/api/vouchers/_token-transfer/" + VoucherId);

            return session.Send(request, (result) =>
            {
                if (result.Success) {
                    SingleVoucher response = SingleVoucher.FromJson(request.downloadHandler.text);
                    // The token is set before the callback runs, so the callback already sees the
                    // session holding the payload.
                    session.SetToken(response.Voucher.Payload);
                    callback(result, response.Voucher);
                }
                else
                {
                    callback(result, null);
                }
            });
        }
    }
}
