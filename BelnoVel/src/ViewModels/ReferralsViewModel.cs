/*
 * Fetches a user's referral statistics and list. GetReferrals posts this object and deserializes
 * the reply. It puts the caller's UserEmail back onto the result and returns the result after
 * Decrypt. Decrypt produces a new object and decrypts the five strings, UserEmail included.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BelnoVel.Classes;

namespace BelnoVel.ViewModels
{
    public class ReferralsViewModel
    {
        public string UserEmail { get; set; }
        public string TotalShares { get; set; }
        public string SuccessfulReferrals { get; set; }
        public string CreditsEarned { get; set; }
        public string CreditsRemaining { get; set; }

        public List<ReferralViewModel> LReferrals { get; set; }



        public ReferralsViewModel()
        {
        }

        public ReferralsViewModel(string UEmail)
        {
            // Stored as given, without encryption.
            UserEmail = UEmail;
        }

        public ReferralsViewModel GetReferrals()
        {
            string JsonVMObj = JsonConvert.SerializeObject(this);

            var JsonResponse = Task.Run(() => WCFRESTService.Instance.WCFRESTServiceCall("POST", "GetReferrals", JsonVMObj));

            ReferralsViewModel rvmObj = new ReferralsViewModel();

            JsonResponse.Wait();

            // An empty reply skips deserialization, so Decrypt then receives a default object with
            // every field null.
            if (!string.IsNullOrEmpty(JsonResponse.Result))
            {
                rvmObj = JsonConvert.DeserializeObject<ReferralsViewModel>(JsonResponse.Result);
                // The reply's own UserEmail is overwritten, so the caller's value is what goes
                // through StringDecrypt below.
                rvmObj.UserEmail = this.UserEmail;

            }

            return Decrypt(rvmObj);

        }

        public ReferralsViewModel Decrypt(ReferralsViewModel ResponseModel)
        {
            return new ReferralsViewModel()
            {
                UserEmail = Encription.Instance.StringDecrypt(ResponseModel.UserEmail),
                TotalShares = Encription.Instance.StringDecrypt(ResponseModel.TotalShares),
                SuccessfulReferrals = Encription.Instance.StringDecrypt(ResponseModel.SuccessfulReferrals),
                CreditsEarned = Encription.Instance.StringDecrypt(ResponseModel.CreditsEarned),
                CreditsRemaining = Encription.Instance.StringDecrypt(ResponseModel.CreditsRemaining),
                LReferrals = ResponseModel.LReferrals,
            };
        }
    }
}
