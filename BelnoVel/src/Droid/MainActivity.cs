/*
 * Serves as the launcher screen. If the app was opened from a push notification, it sends the user
 * straight to the matching screen; otherwise it shows an email/password form with Facebook sign-in
 * (Google sign-in is wired but hidden). Every login path works the same way: authenticate through
 * a LoginViewModel, register the device, then open phone validation if the phone is not validated,
 * or the main page if it is. When a social login finds no matching account, it creates a client
 * account with a random 8-character password and a social-network record, then sends the user to
 * phone validation. Facebook results arrive in OnActivityResult, which forwards them to the
 * callback manager and runs ManageFacebookLogin once an access token exists. Every notification
 * branch returns early, so RegisterWithGCM runs only on the login-form path.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using BelnoVel.ViewModels;
using Newtonsoft.Json;
using Xamarin.Facebook.Login.Widget;
using Xamarin.Facebook.Login;
using Xamarin.Facebook;
using BelnoVel.Classes;
using System.Collections.Generic;
using Xamarin.Auth;
using BelnoVel.Droid.Views;
using Microsoft.WindowsAzure.MobileServices;
using Android.Views;
using static BelnoVel.Classes.EmunsWhiteList;
using Org.Json;
using Gcm.Client;
using static BelnoVel.Classes.DevInstances;
using Android.Net.Wifi;

namespace BelnoVel.Droid
{
	#region "Main Activity"
	/// <summary>
	/// MainLauncher makes this the app's entry activity. OnSuccess, OnCancel and OnError have empty
	/// bodies, so the Facebook login outcome is picked up in OnActivityResult instead.
	/// </summary>
	[Activity (Label = "ELRIRO", Icon = "@drawable/AppElriroIcon", MainLauncher = true)]
	public class MainActivity : Activity, IFacebookCallback, GraphRequest.IGraphJSONObjectCallback
 {
		#region Declaration
		/// <summary>
		/// Each login attempt replaces this model, and the same handler reads it back after its
		/// awaits. The password, Google and Facebook flows all write to this one field.
		/// </summary>
		LoginViewModel LModel = new LoginViewModel();
		UserViewModel UserModel = new UserViewModel();
		ServiceViewModel ServiceModel = new ServiceViewModel();
		AccountEditMobileVM AccountModel = new AccountEditMobileVM();
		AccountEditMobileSocialNetworkVM AccountSocialModel = new AccountEditMobileSocialNetworkVM();
		/// <summary>
		/// Starts as an empty instance that supplies the OAuth client; a successful download
		/// overwrites it with the deserialized Google profile.
		/// </summary>
		GoogleInfo GInfo = new GoogleInfo();
		FacebookProfile FInfo = new FacebookProfile();
		BookingsVM BVM2 = new BookingsVM();
		/// <summary>
		/// Email and BookingID hold values decoded from notification extras in OnCreate.
		/// </summary>
		string Email = string.Empty;
		string BookingID = string.Empty;
		Button FBFetchUserData;
		/// <summary>
		/// A new tracker is created and started on each Facebook button click.
		/// </summary>
		MyProfileTracker mProfileTracker;
		/// <summary>
		/// Assigned only on the login-form path of OnCreate; OnActivityResult forwards every result
		/// to it.
		/// </summary>
		ICallbackManager mCallBackManager; 
		#endregion

		public static MainActivity Instance;
		public static MobileServiceClient Client { get; }
		public string userToken { get; set; }

		protected override void OnCreate (Bundle bundle)
		{
			// Set before base.OnCreate, so the static reference points at this activity from the
			// very start of creation.
			Instance = this;
			base.OnCreate (bundle);

			// The SDK is initialised before AccessToken is read on the next line and anywhere
			// later.
			FacebookSdk.SdkInitialize (ApplicationContext);
			// A caller can force a Facebook logout by passing the extra "FacebookLogoutForcing"
			// with the value "Logout".
			if (AccessToken.CurrentAccessToken != null && Intent.GetStringExtra ("FacebookLogoutForcing") == "Logout") {
				LoginManager.Instance.LogOut ();
			}

			#region Notifications
			// Only the presence of TargetPage is checked; the ServicePageType extra decides where
			// the user goes.
			if (Intent.GetStringExtra ("TargetPage") != null) {
				var type = Intent.GetStringExtra ("ServicePageType");
				// Enum.Parse throws if the extra is null or is not a member name of
				// NotificationsToUser.
				var tel = (NotificationsToUser)System.Enum.Parse (typeof (NotificationsToUser),
						       type);

				switch (tel) {
				case NotificationsToUser.SupplierOnIsWay:
					// The email arrives encrypted in the extras and is decrypted with Encription.
					// It is then sent on inside a UserViewModel that has only Email set.
					Email = Encription.Instance.StringDecrypt (Intent.GetStringExtra ("Email"));
					BookingID = Intent.GetStringExtra ("BookingID");

					var intentBDetail = new Intent (this, typeof (BookingDetailActivity));
					intentBDetail.PutExtra ("BookID", BookingID.ToString ());
					// The redirect flags are serialized to JSON booleans ("true"/"false"), so
					// receiving activities must deserialize them rather than read them as plain
					// bool extras.
					intentBDetail.PutExtra ("RedirectBDetail", JsonConvert.SerializeObject (true));
					intentBDetail.PutExtra ("RedirectMAccount", JsonConvert.SerializeObject (false));
					intentBDetail.PutExtra ("UModel", JsonConvert.SerializeObject (new UserViewModel { Email = Email }));
					var bundleAnimBDetail =
							ActivityOptions.MakeCustomAnimation (this, Resource.Animation.MainPageShowAnimation, Resource.Animation.MainPageActivityAnimation).ToBundle ();
					this.StartActivity (intentBDetail, bundleAnimBDetail);
					// Finish followed by return keeps this launcher out of the back stack and
					// skips inflating the login layout.
					Finish ();
					return;
				case NotificationsToUser.UserNewServiceAvailable:
					Email = Encription.Instance.StringDecrypt (Intent.GetStringExtra ("Email"));

					var intent = new Intent (this, typeof (MainPageActivity));
					intent.PutExtra ("UModel", JsonConvert.SerializeObject (new UserViewModel { Email = Email }));
					intent.PutExtra ("RedirectBDetail", JsonConvert.SerializeObject (false));
					intent.PutExtra ("RedirectMAccount", JsonConvert.SerializeObject (false));
					var bundleAnim =
							ActivityOptions.MakeCustomAnimation (this, Resource.Animation.MainPageShowAnimation, Resource.Animation.MainPageActivityAnimation).ToBundle ();
					this.StartActivity (intent, bundleAnim);
					Finish ();
					return;
				case NotificationsToUser.UserMissingRating:
					Email = Encription.Instance.StringDecrypt (Intent.GetStringExtra ("Email"));
					BookingID = Intent.GetStringExtra ("BookingID");
					// Booking details are loaded inline during OnCreate. The whole BookingsVM is
					// serialized into the intent so the rating screen doesn't have to fetch it
					// again.
					BVM2 = new BookingsVM (BookingID).GetBookingDetails ();

					var intentR = new Intent (this, typeof (RatingActivity));
					intentR.PutExtra ("BookingsVM", JsonConvert.SerializeObject (BVM2));
					intentR.PutExtra ("BookID", BookingID.ToString ());
					intentR.PutExtra ("RedirectBDetail", JsonConvert.SerializeObject (true));
					intentR.PutExtra ("RedirectMAccount", JsonConvert.SerializeObject (false));
					intentR.PutExtra ("UModel", JsonConvert.SerializeObject (new UserViewModel { Email = Email }));
					// Unlike the JSON-serialized flags, this one is a plain bool extra.
					intentR.PutExtra ("NotificationRatingPage", true);

					this.StartActivity (intentR);
					Finish ();
					return;
				// Any other notification type opens the main page exactly as
				// UserNewServiceAvailable does.
				default:
					Email = Encription.Instance.StringDecrypt (Intent.GetStringExtra ("Email"));

					var intent1 = new Intent (this, typeof (MainPageActivity));
					intent1.PutExtra ("UModel", JsonConvert.SerializeObject (new UserViewModel { Email = Email }));
					intent1.PutExtra ("RedirectBDetail", JsonConvert.SerializeObject (false));
					intent1.PutExtra ("RedirectMAccount", JsonConvert.SerializeObject (false));
					var bundleAnim1 =
							ActivityOptions.MakeCustomAnimation (this, Resource.Animation.MainPageShowAnimation, Resource.Animation.MainPageActivityAnimation).ToBundle ();
					this.StartActivity (intent1, bundleAnim1);
					Finish ();
					return;
				}
			}
			#endregion

			else {
				// Reached only when there is no TargetPage extra; builds the login form.
				SetContentView (Resource.Layout.Main);
				Window.SetSoftInputMode (SoftInput.StateAlwaysHidden);

				#region Assign Local Variables
				var tvMsg = FindViewById<TextView> (Resource.Id.textView1);
				// All visible texts come from ZalraNor.Global rather than from the layout.
				tvMsg.Text = ZalraNor.Global.InsertCredentials;
				var btnLogin = FindViewById<Button> (Resource.Id.MainbtnLogin);
				btnLogin.Text = ZalraNor.Global.BtnLogin;
				var InputEmail = FindViewById<EditText> (Resource.Id.input_email);
				InputEmail.Hint = ZalraNor.Global.Email;
				var InputPassword = FindViewById<EditText> (Resource.Id.input_password);
				InputPassword.Hint = ZalraNor.Global.Password;
				var tbCreateAcc = FindViewById<Button> (Resource.Id.MainbtnCreateAccount);
				tbCreateAcc.Text = ZalraNor.Global.BtnCreateAccount;
				var linkTextRecoverPassword = FindViewById<TextView> (Resource.Id.MaintvRecoverPasswordTitle);
				linkTextRecoverPassword.Text = ZalraNor.Global.ForgotPassword;
				var linkTextRecoverPasswordHere = FindViewById<TextView> (Resource.Id.MaintvRecoverPasswordHere);
				linkTextRecoverPasswordHere.Text = ZalraNor.Global.RecoverHere;
				linkTextRecoverPasswordHere.PaintFlags = PaintFlags.UnderlineText;
				var TitleOrLogin = FindViewById<TextView> (Resource.Id.loginWith);
				TitleOrLogin.Text = ZalraNor.Global.Or.ToUpper ();

				#region Button Click Login Event
				// Checks run in this order: connectivity, then both fields non-blank. Only after
				// both pass does the progress dialog appear.
				btnLogin.Click += async (object sender, EventArgs e) => {
					if (CheckInternetConnection ()) {
						if (!string.IsNullOrWhiteSpace (InputEmail.Text) &&
							!string.IsNullOrWhiteSpace (InputPassword.Text)) {

							var mDialog = new ProgressDialog (this);
							mDialog.Indeterminate = true;
							mDialog.SetProgressStyle (ProgressDialogStyle.Spinner);
							mDialog.SetMessage (ZalraNor.Global.LoadingMessage);
							// The dialog is not cancelable, so the user cannot act while the
							// awaits run. Each exit branch below dismisses it.
							mDialog.SetCancelable (false); 
                            mDialog.Show ();

							LModel = new LoginViewModel (InputEmail.Text, InputPassword.Text);
							await LModel.Authenticate ();

							// An empty ErrorMessage is the success signal from Authenticate.
							if (string.IsNullOrWhiteSpace (LModel.ErrorMessage)) {
								// Only CustomerCli accounts continue; any other user type gets the
								// IncorrectUserType alert.
								if (LModel.EntityUserType == EntityUserType.CustomerCli) {
									// Device registration must succeed before any navigation; if
									// it fails, the user stays here and sees an alert.
									await LModel.UpdateUsersIsDevices ();
									if (LModel.UserVM.SuccessfulUpdateUserDeviceRegistrationId) {
										LModel.BindUserModel ();
										Intent intent = new Intent ();
										// With an unvalidated phone, the full LModel goes to
										// ValidatePhoneActivity and this activity stays open. With
										// a validated phone, credentials are saved and the main
										// page opens with ClearTop and SingleTop.
										if (!LModel.PhoneValidated) {
											intent = new Intent (this, typeof (ValidatePhoneActivity));
											intent.PutExtra ("LModel", JsonConvert.SerializeObject (LModel));
										} else {
											MobileUtils.SaveCredentials (LModel.Email, LModel.Password);
											intent = new Intent (this, typeof (MainPageActivity));
											intent.AddFlags (ActivityFlags.ClearTop);
											intent.AddFlags (ActivityFlags.SingleTop);
											intent.PutExtra ("UModel", JsonConvert.SerializeObject (LModel.UserVM));
											intent.PutExtra ("RedirectBDetail", JsonConvert.SerializeObject (false));
											intent.PutExtra ("RedirectMAccount", JsonConvert.SerializeObject (false));
											// Finish only marks the activity for closing, so the
											// StartActivity call below still runs.
											Finish ();
										}

										var bundleAnim =
                     ActivityOptions.MakeCustomAnimation(this, Resource.Animation.MainPageShowAnimation, Resource.Animation.MainPageActivityAnimation).ToBundle();
										this.StartActivity (intent, bundleAnim);
										// The dialog is dismissed only after the next screen has
										// been started.
										mDialog.Dismiss ();
									} else {
										mDialog.Dismiss ();
										MobileUtils.ShowAlert (this, ZalraNor.Global.Alert, ZalraNor.Global.AnErrorOccursWhenTryingToRegisterYourDevice, ZalraNor.Global.Ok);
									}
								}
								else {
									mDialog.Dismiss ();
                                    MobileUtils.ShowAlert(this, ZalraNor.Global.Alert, ZalraNor.Global.IncorrectUserType, ZalraNor.Global.Ok);
								}
							}else {
								mDialog.Dismiss ();
								MobileUtils.ShowAlert (this, ZalraNor.Global.Alert, LModel.ErrorMessage, ZalraNor.Global.Ok);
							}
						}
						else {
							MobileUtils.ShowAlert (this, ZalraNor.Global.Alert, ZalraNor.Global.FillAllFields, ZalraNor.Global.Ok);
						}
					}else {
						MobileUtils.ShowAlert (this, ZalraNor.Global.Alert, ZalraNor.Global.PleaseCheckYourInternetConnection, ZalraNor.Global.Ok);
					}
				};
				#endregion

				#region Button Click Login Google Event
				var btnGoogle = FindViewById<Button> (Resource.Id.googleLogin);
				btnGoogle.Click += delegate {
					if (CheckInternetConnection ())
						LoginByGoogle ();
					else
                        MobileUtils.ShowAlert(this, ZalraNor.Global.Alert, ZalraNor.Global.PleaseCheckYourInternetConnection, ZalraNor.Global.Ok);
				};
				// The click handler is attached, but the button is hidden, so LoginByGoogle runs
				// only if this visibility is changed.
				btnGoogle.Visibility = ViewStates.Gone;
				#endregion

				#region Button Click Login FB Event
				var btnFacebook = FindViewById<LoginButton> (Resource.Id.facebookLogin);
				// The email permission matters because the social lookup in ManageFacebookLogin
				// searches by the profile's email.
				btnFacebook.SetReadPermissions (new List<string>{ "public_profile", "user_friends","email" });
				// The manager is registered with the button before any click, so OnActivityResult
				// can hand it the login result.
				mCallBackManager = CallbackManagerFactory.Create();
				btnFacebook.RegisterCallback (mCallBackManager, this);
				// The click starts the profile tracker alongside the LoginButton's own login flow.
				btnFacebook.Click += delegate {
					if (CheckInternetConnection ())
						NewLoginByFacebook ();
					else
                        MobileUtils.ShowAlert(this, ZalraNor.Global.Alert, ZalraNor.Global.PleaseCheckYourInternetConnection, ZalraNor.Global.Ok);
				};
				#endregion

				#region Create a new Account
				tbCreateAcc.Click += delegate {
					this.StartActivity (new Intent (this, typeof (CreateAccountActivity)));
				};
				#endregion

				#region Recover Password
				linkTextRecoverPasswordHere.Click += delegate {
					StartActivity (typeof(RecoverPasswordActivity));
				};
				#endregion

				#endregion
			}
			#region Push Notifications
			// Reached only from the login-form path, because every notification branch returns
			// first.
			RegisterWithGCM();
			#endregion
		}

		#region Push Notifications

		/// <summary>
		/// CheckDevice and CheckManifest throw when the device or manifest is unsuitable. Failures
		/// become alerts instead of crashes: a MalformedURLException shows a fixed message, and any
		/// other exception shows its own message.
		/// </summary>
		public void RegisterWithGCM()
{
    try
    {
        // Check to ensure everything's set up right

        GcmClient.CheckDevice (this);
        GcmClient.CheckManifest (this);

        // Register for push notifications
        GcmClient.Register (this, PushHandlerBroadcastReceiver.senderIDs);
               
        }
    // Handle Exceptions

    catch (Java.Net.MalformedURLException)
    {
            MobileUtils.ShowAlert (this, ZalraNor.Global.Alert, ZalraNor.Global.ErrorRegisterDevice, ZalraNor.Global.Ok);
    }       
    catch (Exception e)
    {
        MobileUtils.ShowAlert (this, ZalraNor.Global.Alert, e.Message, ZalraNor.Global.Ok);
    }
}

		#endregion

		#region Methods for returning
		/// <summary>
		/// Returns false when there is no active network, because ActiveNetworkInfo is then null,
		/// or when the network exists but is not connected.
		/// </summary>
		public bool CheckInternetConnection()
		{
			var connectivityManager = (ConnectivityManager)GetSystemService (ConnectivityService);
			var activeNetwork = connectivityManager.ActiveNetworkInfo;
			return activeNetwork != null && activeNetwork.IsConnected;
		}
		#endregion

		#region Google Login
		/// <summary>
		/// The Completed handler is attached before the OAuth UI starts, so it fires once the user
		/// finishes or leaves that screen.
		/// </summary>
		void LoginByGoogle()
		{
			var auth = GInfo.GetGoogleClient();

			//If the user is authenticated, request their basic user data from Google
			auth.Completed += async (sender, eventArgs) =>
			{
				var mDialog = new ProgressDialog (this);
				mDialog.Indeterminate = true;
				mDialog.SetProgressStyle (ProgressDialogStyle.Spinner);
				mDialog.SetMessage (ZalraNor.Global.LoadingMessage);
				mDialog.SetCancelable (false);
				mDialog.Show ();

				// Any unauthenticated result, including one where the user backed out, ends with a
				// generic alert.
				if (!eventArgs.IsAuthenticated) {
					mDialog.Dismiss ();
                    MobileUtils.ShowAlert(this, ZalraNor.Global.Alert, ZalraNor.Global.SomethingWentWrong, ZalraNor.Global.Ok);
					return;
				}

				try {
					// The token is checked with ValidateGoogleAccount before being inserted into
					// GoogleUserAccessUrl with string.Format to download the profile.
					var AccessToken = GInfo.GetGoogleAccessToken(eventArgs);
					if(GInfo.ValidateGoogleAccount(AccessToken)){
                           var response = await AccountModel.fnDownloadString (string.Format(ZalraNor.AppSettings.GoogleUserAccessUrl, AccessToken));
						// A response equal to the literal "Exception", or a failed validation,
						// only dismisses the dialog and shows no alert.
						if(response != "Exception"){
							GInfo = JsonConvert.DeserializeObject<GoogleInfo> (response);

							// The account is looked up by the Google email alone, with no
							// password.
							LModel = new LoginViewModel(GInfo.email);
							await LModel.AuthenticateSocialNetwork();

							if(string.IsNullOrWhiteSpace(LModel.ErrorMessage)){
								await LModel.UpdateUsersIsDevices ();
								if (LModel.UserVM.SuccessfulUpdateUserDeviceRegistrationId) {
									LModel.BindUserModel ();
									Intent intent = new Intent ();
									if (!LModel.PhoneValidated) {
										intent = new Intent (this, typeof (ValidatePhoneActivity));
										intent.PutExtra ("LModel", JsonConvert.SerializeObject (LModel));
									} else {
										MobileUtils.SaveCredentials (LModel.Email, LModel.Password);
										intent = new Intent (this, typeof (MainPageActivity));
										intent.PutExtra ("UModel", JsonConvert.SerializeObject (LModel.UserVM));
										intent.PutExtra ("RedirectBDetail", JsonConvert.SerializeObject (false));
										intent.PutExtra ("RedirectMAccount", JsonConvert.SerializeObject (false));
									}
									this.StartActivity (intent);
									mDialog.Dismiss ();
								}else {
									mDialog.Dismiss ();
									MobileUtils.ShowAlert (this, ZalraNor.Global.Alert, ZalraNor.Global.AnErrorOccursWhenTryingToRegisterYourDevice, ZalraNor.Global.Ok);
								}
							}else {
								// A non-empty ErrorMessage is taken to mean no account exists. A
								// client account is created with the given and family names and a
								// random 8-character password.
								AccountModel = new AccountEditMobileVM (GInfo.given_name, GInfo.family_name, GInfo.email, BelnoVel.Classes.UtilsMobile.RandomString (8));
								AccountModel.CreateClientAccount ();
								if (AccountModel.Success) {

									// Links the new account's UID to the Google profile and tags
									// it with the provider "google".
									AccountSocialModel = new AccountEditMobileSocialNetworkVM (AccountModel.UID.ToString (), GInfo.name,
										GInfo.given_name, GInfo.family_name, GInfo.locale, GInfo.picture,
										GInfo.verified_email.ToString (), "google", GInfo.email);

									AccountSocialModel.CreateClientSocialNetworkAccount ();
									if (AccountSocialModel.Success) {
										// Instead of authenticating again, a fresh model is built
										// from the created account's email and generated password,
										// with the user type set directly.
										var LoginModel = new LoginViewModel ();
										LoginModel.Email = AccountModel.Email;
										LoginModel.Password = AccountModel.NewPassword;
										LoginModel.EntityUserType = EntityUserType.CustomerCli;

										await LoginModel.UpdateUsersIsDevices ();

										// Dismissed before the branch, so both outcomes below run
										// without the dialog.
										mDialog.Dismiss ();

										if (LoginModel.UserVM.SuccessfulUpdateUserDeviceRegistrationId) {
											LoginModel.BindUserModel ();
											// A newly created social account always goes to phone
											// validation, never straight to the main page.
											Intent intent = new Intent (this, typeof (ValidatePhoneActivity));
											intent.PutExtra ("LModel", JsonConvert.SerializeObject (LoginModel));
											this.StartActivity (intent);
										} else {
											MobileUtils.ShowAlert (this, ZalraNor.Global.Alert, ZalraNor.Global.AnErrorOccursWhenTryingToRegisterYourDevice, ZalraNor.Global.Ok);
										}

                                        LoginModel = null;
									} else {
										mDialog.Dismiss ();
                                        MobileUtils.ShowAlert(this, ZalraNor.Global.Alert, AccountSocialModel.ErrorMessage, ZalraNor.Global.Ok);
									}
								} else {
									mDialog.Dismiss ();
                                    MobileUtils.ShowAlert(this, ZalraNor.Global.Alert, AccountModel.ErrorMessage, ZalraNor.Global.Ok);
								}
							}
						}else
							mDialog.Dismiss ();
					}
					else
						mDialog.Dismiss ();
				} catch (Exception ex) {
					// Any exception in this flow dismisses the dialog, shows a generic alert and
					// writes the exception to the console.
					mDialog.Dismiss ();
                    MobileUtils.ShowAlert(this, ZalraNor.Global.Alert, ZalraNor.Global.SomethingWentWrong, ZalraNor.Global.Ok);
                    Console.WriteLine (ex);
				}
			};

			// GetUI returns the intent for the OAuth screen; the result comes back through
			// Completed above.
			var intent = auth.GetUI(this);
			this.StartActivity(intent);
		}
		#endregion

		#region FB Login
		/// <summary>
		/// Only starts the profile tracker. The login itself runs through the LoginButton and ends
		/// in OnActivityResult.
		/// </summary>
		void NewLoginByFacebook()
		{
			mProfileTracker = new MyProfileTracker();
			mProfileTracker.StartTracking ();
		}
		#endregion

		#region Methods fot returning
		/// <summary>
		/// Converts the Graph JSON into a Newtonsoft object held in a local variable.
		/// </summary>
		public void OnCompleted(JSONObject json, GraphResponse response)
		{
			var jsonresult = json.ToString();
			var fbprofile = JsonConvert.DeserializeObject(jsonresult);
		} 

        protected override void OnActivityResult(int requestCode, global::Android.App.Result resultCode, global::Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // resultCode is cast to int for the callback manager. Forwarding the result lets the
            // Facebook SDK complete the LoginButton flow and set CurrentAccessToken.
            mCallBackManager.OnActivityResult(requestCode, (int)resultCode, data);

            // Any activity result that arrives while a token exists triggers ManageFacebookLogin,
            // whichever activity returned it.
            if (AccessToken.CurrentAccessToken != null)
			{
				ManageFacebookLogin ();
			}
		}

		public void OnCancel()
		{
		}

		public void OnError(FacebookException error)
		{
		}

		public void OnSuccess(Java.Lang.Object result)
		{
		}

		protected override void OnDestroy()
		{
			// The Facebook session is logged out whenever this activity is destroyed, including
			// after Finish on a successful password login.
			if (AccessToken.CurrentAccessToken != null) {
				LoginManager.Instance.LogOut ();
			}
			base.OnDestroy ();
		}
		#endregion

		/// <summary>
		/// Requests the Graph profile with the current token, then runs the same lookup-or-create
		/// flow as the Google login. The continuation is given no scheduler; its catch block posts
		/// its alert through RunOnUiThread.
		/// </summary>
		void ManageFacebookLogin(){
			var mDialog = new ProgressDialog (this);
			mDialog.Indeterminate = true;
			mDialog.SetProgressStyle (ProgressDialogStyle.Spinner);
			mDialog.SetMessage (ZalraNor.Global.LoadingMessage);
			mDialog.SetCancelable (false);
			mDialog.Show ();

			var FBP = new FacebookProfile ();

			var client = new Facebook.FacebookClient(AccessToken.CurrentAccessToken.Token);
			client.GetTaskAsync("me/?fields=name,email,picture,friends,age_range,currency,devices,gender,first_name,last_name,link,locale,updated_time,timezone,birthday")
				.ContinueWith(async t => {
					if (!t.IsFaulted)
					{
						try
						{
							// The result is cast to a dictionary, and that dictionary's ToString
							// text is deserialized into FacebookProfile.
							var d = (System.Collections.Generic.IDictionary<string,object>)t.Result;
							FBP = JsonConvert.DeserializeObject<FacebookProfile>(d.ToString());

							LModel = new LoginViewModel (FBP.Email);
							await LModel.AuthenticateSocialNetwork();

							if(string.IsNullOrWhiteSpace(LModel.ErrorMessage)){
								await LModel.UpdateUsersIsDevices ();
								if (LModel.UserVM.SuccessfulUpdateUserDeviceRegistrationId) {
									LModel.BindUserModel ();
									Intent intent = new Intent ();
									if (!LModel.PhoneValidated) {
										intent = new Intent (this, typeof (ValidatePhoneActivity));
										intent.PutExtra ("LModel", JsonConvert.SerializeObject (LModel));
									} else {
										// Saves the LoginSocial setting in place of a password,
										// whereas the Google path saves LModel.Password.
										MobileUtils.SaveCredentials (LModel.Email, ZalraNor.AppSettings.LoginSocial);
										intent = new Intent (this, typeof (MainPageActivity));
										intent.PutExtra ("UModel", JsonConvert.SerializeObject (LModel.UserVM));
										intent.PutExtra ("RedirectBDetail", JsonConvert.SerializeObject (false));
										intent.PutExtra ("RedirectMAccount", JsonConvert.SerializeObject (false));
									}

									this.StartActivity (intent);
									mDialog.Dismiss ();
								} else {
									mDialog.Dismiss ();
									MobileUtils.ShowAlert (this, ZalraNor.Global.Alert, ZalraNor.Global.AnErrorOccursWhenTryingToRegisterYourDevice, ZalraNor.Global.Ok);
								}
							}else {

									// Same creation rule as the Google path: names, email and a
									// random 8-character password.
									AccountModel = new AccountEditMobileVM (FBP.FirstName, FBP.LastName,FBP.Email, BelnoVel.Classes.UtilsMobile.RandomString(8));
								AccountModel.CreateClientAccount ();
								if (AccountModel.Success) {

									// Nested members such as Picture.Data.Url and AgeRange.Min are
									// dereferenced here; if any of them is null, the exception
									// lands in the catch block below. The provider tag "facebook"
									// is the last argument.
									AccountSocialModel = new AccountEditMobileSocialNetworkVM (AccountModel.UID.ToString (), FBP.Id,
										FBP.Birthday.ToString (),FBP.FirstName, FBP.LastName,FBP.Gender, FBP.LastUpdate.ToString (),
										FBP.Link, FBP.Locale, FBP.Picture.Data.Url, FBP.Timezone.ToString (),
										FBP.IsVerified.ToString (), FBP.Location, FBP.AgeRange.Min.ToString (), FBP.Email,
										"facebook");
									AccountSocialModel.CreateClientSocialNetworkAccount ();
									if (AccountSocialModel.Success) {
										var LoginModel = new LoginViewModel ();
										LoginModel.Email = AccountModel.Email;
										LoginModel.Password = AccountModel.NewPassword;
										LoginModel.EntityUserType = EntityUserType.CustomerCli;

										await LoginModel.UpdateUsersIsDevices ();

										mDialog.Dismiss ();

										if (LoginModel.UserVM.SuccessfulUpdateUserDeviceRegistrationId) {
											LoginModel.BindUserModel ();
											Intent intent = new Intent (this, typeof (ValidatePhoneActivity));
											intent.PutExtra ("LModel", JsonConvert.SerializeObject (LoginModel));
											this.StartActivity (intent);
										} else {
											MobileUtils.ShowAlert (this, ZalraNor.Global.Alert, ZalraNor.Global.AnErrorOccursWhenTryingToRegisterYourDevice, ZalraNor.Global.Ok);
										}

										LoginModel = null;
									} else {
										mDialog.Dismiss ();
										MobileUtils.ShowAlert(this, ZalraNor.Global.Alert, AccountSocialModel.ErrorMessage, ZalraNor.Global.Ok);
									}
								} else {
									mDialog.Dismiss ();
									MobileUtils.ShowAlert(this, ZalraNor.Global.Alert, AccountModel.ErrorMessage, ZalraNor.Global.Ok);
								}
							}
						}
						catch(Exception ex)
						{
							// The failure path logs Facebook out so the next attempt starts
							// without a leftover token, then builds its alert on the UI thread.
							mDialog.Dismiss();
							if (AccessToken.CurrentAccessToken != null)
							{
								LoginManager.Instance.LogOut ();
							}
							this.RunOnUiThread(() => {
								var alert = new AlertDialog.Builder (this).Create ();
								alert.SetTitle (ZalraNor.Global.Alert);
								alert.SetMessage ("Ocorreu um erro no processo de login. Por favor tente novamente.");
								alert.SetButton (ZalraNor.Global.Ok, new EventHandler<DialogClickEventArgs> ((s, ev) => { }));
								alert.Show ();
							});
						}
					}
					else{
						// A faulted Graph request shows the generic alert without logging out.
						mDialog.Dismiss();
						MobileUtils.ShowAlert(this, ZalraNor.Global.Alert, ZalraNor.Global.SomethingWentWrong, ZalraNor.Global.Ok);
					}
				});
		}
	}
	#endregion
}
