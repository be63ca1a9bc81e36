/*
 * Carries an Email and a SuccessfulReferral flag, filled from JSON by ReferralsViewModel.
 */
using BelnoVel.Classes;

namespace BelnoVel.ViewModels
{
    public class ReferralViewModel
    {
        public bool SuccessfulReferral { get; set; }
        public string Email { get; set; }

        public ReferralViewModel()
        {
        }

    }
}
