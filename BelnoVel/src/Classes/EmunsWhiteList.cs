/*
 * Groups three enums under one class: user entity types, notification kinds and service page
 * types. Json.NET writes enums as these explicit numbers, so renumbering them changes what is sent
 * to the service.
 */
namespace BelnoVel.Classes
{
    public class EmunsWhiteList
    {
        public enum EntityUserType
        {
            WSRequirements = 0,
            Administrator = 1,
            CustomerCli = 2,
            SupplierComp = 3,
            SupplierCompInd = 4,
            SupplierInd = 5,
            UserNotRecognized = 6
        }

        public enum NotificationsToUser
        {
            SupplierOnIsWay = 1,
            UserMissingRating = 2,
            UserNewServiceAvailable = 3
        }

        public enum ServicePageType
        {
            Service = 1,
            ServiceClaimJob = 2,
			ServiceHistory = 3
        }
    }
}
