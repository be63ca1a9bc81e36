/*
 * Hosts four sections in one activity, services, bookings, account and referrals, and switches
 * between them with tab buttons that show a section and reload its data. The start section comes
 * from two JSON bool extras, RedirectBDetail and then RedirectMAccount, with services as the
 * default, and UModel supplies the user whose encrypted email the bookings and referral calls
 * take. Choosing a category fills the service list, choosing a service checks the zip code and
 * availability and opens ServiceDetailsActivity, and choosing a booking opens
 * BookingDetailActivity. ServiceModel and LBookings carry state from a bind to the click handlers
 * that follow it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using ZalraNor;
using BelnoVel.Classes;
using BelnoVel.Droid.Adapters;
using BelnoVel.ViewModels;

namespace BelnoVel.Droid.Views
{
    /// <summary>
    /// The signed-in user's home: the service categories and their services, the bookings, the
    /// account's addresses and payment methods, and the referrals. Each section is loaded from
    /// the service when it is shown.
    /// </summary>
    [Activity(Label = "", Icon = "@drawable/ElriroIcon")]
    public class MainPageActivity : Activity
    {
        UserViewModel UserModel = new UserViewModel();
        /// <summary>
        /// Shared by BindServices and the two list click handlers, so the category and service ids
        /// set there build up in it before it is serialized for ServiceDetailsActivity.
        /// </summary>
        ServiceViewModel ServiceModel = new ServiceViewModel();
        /// <summary>
        /// Kept in the sorted order the list shows, so a tapped position indexes the same booking.
        /// </summary>
        List<BookingMenuItemModel> LBookings = new List<BookingMenuItemModel>();
        /// <summary>
        /// Turns the Global keys that bookings carry as ServiceTypeDescription into display text.
        /// </summary>
        System.Resources.ResourceManager RM = new System.Resources.ResourceManager(typeof(Global));
        /// <summary>
        /// Indexes 0 to 3 are services, bookings, account and referrals; the four Bind methods pass
        /// those indexes to ShowSection, so this order must hold.
        /// </summary>
        List<LinearLayout> LSections;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.MainPageLayout);
            // UModel.Email holds the encrypted email, as LoginViewModel leaves it.
            UserModel = JsonConvert.DeserializeObject<UserViewModel>(Intent.GetStringExtra("UModel"));
            // Both extras are read as JSON booleans such as "true"; CompleteBookingActivity sends
            // true and false here to land on the bookings section.
            bool RedirectBDetail = JsonConvert.DeserializeObject<bool>(Intent.GetStringExtra("RedirectBDetail"));
            bool RedirectMAccount = JsonConvert.DeserializeObject<bool>(Intent.GetStringExtra("RedirectMAccount"));

            LSections = new List<LinearLayout>
            {
                FindViewById<LinearLayout>(Resource.Id.llMainPageServices),
                FindViewById<LinearLayout>(Resource.Id.llMainPageBookings),
                FindViewById<LinearLayout>(Resource.Id.llMainPageAccount),
                FindViewById<LinearLayout>(Resource.Id.llMainPageReferrals)
            };
            var BtnServices = FindViewById<Button>(Resource.Id.btnMainPageServices);
            BtnServices.Text = Global.TabServices;
            // Every tap fetches the section's data again instead of reusing the earlier result.
            BtnServices.Click += delegate { BindServices(); };
            var BtnBookings = FindViewById<Button>(Resource.Id.btnMainPageBookings);
            BtnBookings.Text = Global.TabBookings;
            BtnBookings.Click += delegate { BindBookings(); };
            var BtnAccount = FindViewById<Button>(Resource.Id.btnMainPageAccount);
            BtnAccount.Text = Global.TabAccount;
            BtnAccount.Click += delegate { BindAccount(); };
            var BtnReferrals = FindViewById<Button>(Resource.Id.btnMainPageReferrals);
            BtnReferrals.Text = Global.TabReferrals;
            BtnReferrals.Click += delegate { BindReferrals(); };

            FindViewById<EditText>(Resource.Id.txtMainPageZipCode).Hint = Global.ZipCode;
            // Handlers are attached once; the Bind methods only replace the adapters these
            // handlers read from.
            FindViewById<ListView>(Resource.Id.lvMainPageCategories).ItemClick += CategoryClick;
            FindViewById<ListView>(Resource.Id.lvMainPageServices).ItemClick += ServiceClick;
            FindViewById<ListView>(Resource.Id.lvMainPageBookings).ItemClick += BookingClick;

            // RedirectBDetail wins when both flags are true.
            if (RedirectBDetail)
            {
                BindBookings();
            }
            else if (RedirectMAccount)
            {
                BindAccount();
            }
            else
            {
                BindServices();
            }
        }

        /// <summary>
        /// Shows one section and hides the others.
        /// </summary>
        private void ShowSection(int Index)
        {
            for (int i = 0; i < LSections.Count; i++)
            {
                // Gone rather than Invisible, so hidden sections take no space.
                LSections[i].Visibility = i == Index ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        #region Services
        private void BindServices()
        {
            ShowSection(0);
            ServiceModel.GetServices();
            List<MenuItemModel> LMenu = ServiceModel.ServicesCategory.Select(s => CategoryMenuItem(s)).ToList();
            FindViewById<ListView>(Resource.Id.lvMainPageCategories).Adapter = new MainPageAdapter(this, LMenu, UserModel.Email);
            // The service list is emptied, so no services of an earlier category stay shown until
            // a category is chosen.
            FindViewById<ListView>(Resource.Id.lvMainPageServices).Adapter = new ServicesPageAdapter(this, new List<ServiceItemModel>());
        }

        /// <summary>
        /// The menu row of a category; its images and colour follow its id.
        /// </summary>
        private static MenuItemModel CategoryMenuItem(ServiceItemModel Category)
        {
            // Ids 1 to 3 get their own background, icon and colour; any other id, e.g. 7, falls to
            // the last arm's PT images.
            var (Image, Icon, CColor) = Category.ID switch
            {
                1 => (Resource.Drawable.CleaningServicesBackground, Resource.Drawable.TopMenuIconCleaning, Resource.Color.ButtonHeaderCleaning),
                2 => (Resource.Drawable.NursesBackground, Resource.Drawable.TopMenuIconNurses, Resource.Color.ButtonHeaderFacilityTypes),
                3 => (Resource.Drawable.PartyServicesBackground, Resource.Drawable.TopMenuIconParty, Resource.Color.ButtonHeaderMoving),
                _ => (Resource.Drawable.PTBackground, Resource.Drawable.TopMenuIconPT, Resource.Color.ButtonHeaderErrands)
            };
            return new MenuItemModel
            {
                MenuID = Category.ID,
                ServiceName = Category.Description,
                Available = Category.Available,
                ImageServiceCategory = Image,
                ImageServiceCategoryIcon = Icon,
                CColor = CColor
            };
        }

        private void CategoryClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The sender's adapter is the MainPageAdapter that BindServices set, so the cast
            // returns the tapped category row.
            var Item = ((MainPageAdapter)((ListView)sender).Adapter)[e.Position];
            // An unavailable category is handled by its notify button.
            if (!Item.Available)
            {
                return;
            }
            // The category id is set before GetServiceSubTypes, which fills ServiceTypes for it.
            ServiceModel.ServiceCategoryID = Item.MenuID;
            ServiceModel.GetServiceSubTypes();
            var LServices = new List<ServiceItemModel>();
            // All subtype groups are flattened into one list, in the order the groups arrive.
            ServiceModel.ServiceTypes.ForEach(s => LServices.AddRange(s.LServices));
            FindViewById<ListView>(Resource.Id.lvMainPageServices).Adapter = new ServicesPageAdapter(this, LServices);
        }

        private void ServiceClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var Item = ((ServicesPageAdapter)((ListView)sender).Adapter)[e.Position];
            string ZipCode = FindViewById<EditText>(Resource.Id.txtMainPageZipCode).Text;
            // A service cannot be chosen before a zip code is typed; the tap then only shows an
            // alert.
            if (string.IsNullOrWhiteSpace(ZipCode))
            {
                MobileUtils.ShowAlert(this, Global.Alert, Global.FillAllFields, Global.Ok);
                return;
            }
            // Service id and zip code are set before ValidateServiceAvailability, whose Available
            // result decides whether the user may go on.
            ServiceModel.ServiceSubTypeID = Item.ID;
            ServiceModel.ZipCode = ZipCode;
            ServiceModel.ValidateServiceAvailability();
            if (!ServiceModel.Available)
            {
                MobileUtils.ShowAlert(this, Global.Alert, Global.ServiceUnavailable, Global.Ok);
                return;
            }
            // Service info is loaded only once availability passes, and the filled ServiceModel
            // goes to ServiceDetailsActivity as JSON.
            ServiceModel.GetServiceInfo();
            var intent = new Intent(this, typeof(ServiceDetailsActivity));
            intent.PutExtra("SModel", JsonConvert.SerializeObject(ServiceModel));
            intent.PutExtra("UModel", JsonConvert.SerializeObject(UserModel));
            StartActivity(intent);
        }
        #endregion

        #region Bookings
        private void BindBookings()
        {
            ShowSection(1);
            // BookingDate arrives as "dd/MM/yyyy HH:mm"; the newest booking comes first.
            LBookings = new BookingsVM(UserModel.Email).GetUserBookings().Select(b => new BookingMenuItemModel
            {
                BookingID = long.Parse(b.BookingID),
                BookingUserEmail = b.UserEmail,
                ServiceCategoryID = b.ServiceCategoryID,
                ServiceTypeDescription = RM.GetString(b.ServiceTypeDescription),
                ServiceBookingDate = b.BookingDate,
                AddressAlias = b.AddressAlias,
                BookingDate = DateTime.ParseExact(b.BookingDate, "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture)
            }).OrderByDescending(b => b.BookingDate).ToList();
            // Rows show the booking date string as received, then the translated service and the
            // address alias, joined by " - ".
            FindViewById<ListView>(Resource.Id.lvMainPageBookings).Adapter = new ArrayAdapter<string>(this, Resource.Layout.SpinnerTextView,
                LBookings.Select(b => b.ServiceBookingDate + " - " + b.ServiceTypeDescription + " - " + b.AddressAlias).ToArray());
        }

        private void BookingClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var intent = new Intent(this, typeof(BookingDetailActivity));
            // The booking id goes out encrypted as text, alongside RedirectBDetail false and the
            // user model.
            intent.PutExtra("BookID", Encription.Instance.StringEncrypt(LBookings[e.Position].BookingID.ToString()));
            intent.PutExtra("RedirectBDetail", JsonConvert.SerializeObject(false));
            intent.PutExtra("UModel", JsonConvert.SerializeObject(UserModel));
            StartActivity(intent);
        }
        #endregion

        #region Account
        private void BindAccount()
        {
            ShowSection(2);
            // These view models encrypt the email themselves, so they get it decrypted.
            string Email = Encription.Instance.StringDecrypt(UserModel.Email);
            var Addresses = new UserAddressesVM(Email);
            Addresses.ManageAccountGetUserAddress();
            var Payments = new PaymentMethodsVM(Email);
            Payments.ManageAccountGetPaymentMethods();
            // Address rows come first, then card rows, with ids parsed by int.Parse from
            // UserAddressID and SwitchInstrumentID. An address reads "street apt, city", so street
            // S, apt A and city C give "S A, C"; a card reads "**** " plus its last four digits,
            // then month/year.
            List<ManageAccountMenuItemModel> LItems = Addresses.UserAddresses.Select(a => new ManageAccountMenuItemModel
            {
                ManageAccountMenuItemID = int.Parse(a.UserAddressID),
                ManageAccountMenuItemName = a.AddressName,
                ManageAccountMenuItemDescription = a.StreetAddress + " " + a.AptNumber + ", " + a.City,
                ManageAccountMenuItemType = Global.ManageAccountAddress,
                ManageAccountUserID = Email
            }).Concat(Payments.PaymentMethods.Select(p => new ManageAccountMenuItemModel
            {
                ManageAccountMenuItemID = int.Parse(p.SwitchInstrumentID),
                ManageAccountMenuItemName = p.CBrand,
                ManageAccountMenuItemDescription = "**** " + p.CLastFourDigits + " " + p.CExpirationMonth + "/" + p.CExpirationYear,
                ManageAccountMenuItemType = Global.ManageAccountPaymentMethod,
                ManageAccountUserID = Email
            })).ToList();
            FindViewById<ListView>(Resource.Id.lvMainPageAccount).Adapter = new ManageAccountAdapter(this, LItems);
        }
        #endregion

        #region Referrals
        private void BindReferrals()
        {
            ShowSection(3);
            // Referral code and currency come from FreeCleaningsVM, credits and the referral list
            // from ReferralsViewModel, both looked up by the encrypted email.
            FreeCleaningsVM Values = new FreeCleaningsVM().GetReferralValues(UserModel.Email);
            ReferralsViewModel Referrals = new ReferralsViewModel(UserModel.Email).GetReferrals();
            FindViewById<TextView>(Resource.Id.txtMainPageReferralCode).Text = Global.ReferralCode + ": " + Values.ReferalCode;
            // Credits and currency are joined with no space between them.
            FindViewById<TextView>(Resource.Id.txtMainPageReferralCredits).Text = Global.ReferralCredits + ": " + Referrals.CreditsRemaining + Values.Currency;
            FindViewById<ListView>(Resource.Id.lvMainPageReferrals).Adapter = new ReferralsAdapter(this, Referrals.LReferrals);
        }
        #endregion
    }
}
