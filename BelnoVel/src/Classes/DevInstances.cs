using Xamarin.Facebook;

namespace BelnoVel.Classes
{
    /// <summary>
    /// Instances the login screen keeps while a Facebook sign-in runs.
    /// </summary>
    public class DevInstances
    {
        /// <summary>
        /// Follows the Facebook profile during a sign-in and stops once a profile is known.
        /// </summary>
        public class MyProfileTracker : ProfileTracker
        {
            protected override void OnCurrentProfileChanged(Profile oldProfile, Profile currentProfile)
            {
                if (currentProfile != null)
                {
                    StopTracking();
                }
            }
        }
    }
}
