/*
 * Builds a form from the service's detail definitions, which arrive as JSON in the intent, then
 * writes the user's answers back into the service's Details JSON and opens the next step. OnCreate
 * deserializes both models, styles the header by category, and for each detail adds a caption
 * followed by a text field, spinner or number picker. Each control is tagged with its detail ID
 * and kept in one of three lists. The Next button's handler reads those lists and matches each tag
 * to a PropertyID entry in the parsed Details list. It refuses to continue when every number
 * picker shows "0", and otherwise passes both models on to the duration screen or the time screen,
 * chosen by AvailableHours.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using ZalraNor;
using BelnoVel.Classes;
using BelnoVel.ViewModels;

namespace BelnoVel.Droid.Views
{
    [Activity(Label = "", Icon = "@drawable/ElriroIcon")]
    public class ServiceDetailsActivity : Activity
    {
        /// <summary>
        /// Both models are replaced in OnCreate by the copies deserialized from the intent extras.
        /// </summary>
        UserViewModel UserModel = new UserViewModel();
        ServiceViewModel ServiceModel = new ServiceViewModel();
        /// <summary>
        /// The Description values in the model are used as resource keys for this manager, which
        /// returns the localized text shown as captions, hints and spinner items.
        /// </summary>
        System.Resources.ResourceManager RM = new System.Resources.ResourceManager(typeof(Global));
        /// <summary>
        /// These lists are filled while the form is built and read in the Next click handler; the
        /// Tag on each control links it back to its detail.
        /// </summary>
        List<EditText> LDEditTexts = new List<EditText>();
        List<NumberPicker> LDNumberPickers = new List<NumberPicker>();
        List<Spinner> LDSpinners = new List<Spinner>();
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ServiceDetailsLayout);
            // The "SModel" and "UModel" extras are expected here, and the same keys are written at
            // the end of this screen for the next activity.
            ServiceModel = JsonConvert.DeserializeObject<ServiceViewModel>(Intent.GetStringExtra("SModel"));
            UserModel = JsonConvert.DeserializeObject<UserViewModel>(Intent.GetStringExtra("UModel"));
            Button FHeader = FindViewById<Button>(Resource.Id.FHeader);
            FHeader.Click += delegate { Finish(); OverridePendingTransition(0, Resource.Animation.SlideOutLTR); };
            // AdjustNothing stops the window from resizing or panning when the soft keyboard
            // opens.
            Window.SetSoftInputMode(SoftInput.AdjustNothing);

            List<ServiceItemModel> LItems = new List<ServiceItemModel>();
            // The sub-types of every service type are flattened so the selected sub-type's
            // description can be found; if no ID matches, FirstOrDefault leaves the header text
            // null.
            ServiceModel.ServiceTypes.ForEach(s => LItems.AddRange(s.LServices));
            FHeader.Text = LItems.Where(x => x.ID == ServiceModel.ServiceSubTypeID).Select(x => x.Description).FirstOrDefault();
            // Categories 1 to 4 each set a header colour and left icon, and all four use the same
            // close icon on the right. Any other ID keeps the layout's default look.
            switch (ServiceModel.ServiceCategoryID)
            {
                case 1:
                    FHeader.SetBackgroundResource(Resource.Color.ButtonHeaderCleaning);
                    FHeader.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(this, Resource.Drawable.CleaningIcon), null, ContextCompat.GetDrawable(this, Resource.Drawable.CloseServWhite), null);
                    break;
                case 2:
                    FHeader.SetBackgroundResource(Resource.Color.ButtonHeaderFacilityTypes);
                    FHeader.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(this, Resource.Drawable.FacilityWhite), null, ContextCompat.GetDrawable(this, Resource.Drawable.CloseServWhite), null);
                    break;
                case 3:
                    FHeader.SetBackgroundResource(Resource.Color.ButtonHeaderMoving);
                    FHeader.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(this, Resource.Drawable.MovingIconWhite), null, ContextCompat.GetDrawable(this, Resource.Drawable.CloseServWhite), null);
                    break;
                case 4:
                    FHeader.SetBackgroundResource(Resource.Color.ButtonHeaderErrands);
                    FHeader.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(this, Resource.Drawable.ErrandsWhite), null, ContextCompat.GetDrawable(this, Resource.Drawable.CloseServWhite), null);
                    break;
                default:
                    break;
            }
            FindViewById<TextView>(Resource.Id.ServiceDetailsSubTitle).Text = Global.ServiceDetails;
            LinearLayout lRoot = FindViewById<LinearLayout>(Resource.Id.ServiceDetailsLayout);
            // Every detail gets a caption, but only DetailTypeID 1, 3, 4 and 6 add an input
            // control; a detail of any other type shows just its caption.
            for (int i = 0; i < ServiceModel.SDetails.Count; i++)
            {
                TextView lTextView = new TextView(this);
                lTextView.Gravity = GravityFlags.Center;
                lTextView.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.ELRIROBlueColor)));
                lTextView.SetTypeface(null, TypefaceStyle.Bold);
                // The caption height is a fixed 80 pixels, not a dp value.
                LinearLayout.LayoutParams lTextViewParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 80);
                lTextView.LayoutParameters = lTextViewParams;
                lTextView.Text = RM.GetString(ServiceModel.SDetails[i].Description).ToUpper();
                lRoot.AddView(lTextView);
                LinearLayout.LayoutParams lParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                int DetailTypeID = ServiceModel.SDetails[i].DetailTypeID;

                // Type 1 is free multi-line text.
                if (DetailTypeID == 1)
                {
                    EditText lRET = new EditText(this);
                    lRET.Tag = ServiceModel.SDetails[i].ServiceDetailID;
                    lRET.SetSingleLine(false);
                    lRET.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagMultiLine;
                    lRET.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.ELRIROBlueColor)));
                    lRET.SetHintTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.ELRIROBlueColor)));
                    lRET.Hint = RM.GetString(ServiceModel.SDetails[i].Description);
                    // The last detail gets a 150-pixel bottom margin instead of 80, so the final
                    // input has more space below it.
                    if (i != ServiceModel.SDetails.Count - 1)
                    {
                        lParams.SetMargins(0, 30, 0, 80);
                    }
                    else
                    {
                        lParams.SetMargins(0, 30, 0, 150);
                    }
                    lRET.LayoutParameters = lParams;
                    lRoot.AddView(lRET);
                    LDEditTexts.Add(lRET);
                }

                else if (DetailTypeID == 3)
                {
                    Spinner ddSpinner = new Spinner(this);
                    ddSpinner.Tag = ServiceModel.SDetails[i].ServiceDetailID;
                    // Spinner items keep the order of ServiceDetailValue. ArrayAdapter uses the
                    // position as the item ID, so the click handler can use SelectedItemId to pick
                    // the same value back out by index.
                    ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Resource.Layout.SpinnerTextView, ServiceModel.SDetails[i].ServiceDetailValue.ToList().Select(s => RM.GetString(s.Description)).ToArray());
                    ddSpinner.Adapter = adapter;
                    lParams.SetMargins(0, 30, 0, 80);
                    ddSpinner.LayoutParameters = lParams;
                    lRoot.AddView(ddSpinner);
                    LDSpinners.Add(ddSpinner);
                }

                else if (DetailTypeID == 4)
                {
                    NumberPicker numberPicker = new NumberPicker(this);
                    numberPicker.Tag = ServiceModel.SDetails[i].ServiceDetailID;
                    // Descriptions must be integer strings and are sorted by number, not as text.
                    // For example "10", "2", "5" becomes "2", "5", "10", shown at picker indexes 0
                    // to 2.
                    string[] PickerValues = ServiceModel.SDetails[i].ServiceDetailValue.Select(s => s.Description).OrderBy(o => int.Parse(o)).ToArray();
                    numberPicker.MinValue = 0;
                    numberPicker.MaxValue = PickerValues.Count() - 1;
                    // The starting index is the position of the Default-flagged value in the same
                    // numeric order; FindIndex gives -1 when no value is flagged.
                    numberPicker.Value = ServiceModel.SDetails[i].ServiceDetailValue.ToList().OrderBy(o => int.Parse(o.Description)).ToList().FindIndex(s => s.Default == true);
                    numberPicker.SetDisplayedValues(PickerValues);
                    numberPicker.WrapSelectorWheel = true;
                    numberPicker.DescendantFocusability = DescendantFocusability.BlockDescendants;
                    // Only pickers after the first detail get these Top and Bottom positions.
                    if (i != 0)
                    {
                        numberPicker.Top = 10;
                        numberPicker.Bottom = 100;
                    }
                    lRoot.AddView(numberPicker);
                    LDNumberPickers.Add(numberPicker);
                }

                else if (DetailTypeID == 6)
                {
                    // Type 6 limits input to numbers but is saved together with the type 1 fields
                    // through LDEditTexts, as raw text.
                    EditText lNET = new EditText(this);
                    lNET.Tag = ServiceModel.SDetails[i].ServiceDetailID;
                    lNET.InputType = Android.Text.InputTypes.ClassNumber;
                    lNET.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.ELRIROBlueColor)));
                    lNET.SetHintTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.ELRIROBlueColor)));
                    lNET.Hint = RM.GetString(ServiceModel.SDetails[i].Description);
                    if (i != ServiceModel.SDetails.Count - 1)
                    {
                        lParams.SetMargins(0, 30, 0, 80);
                    }
                    else
                    {
                        lParams.SetMargins(0, 30, 0, 150);
                    }
                    lNET.LayoutParameters = lParams;
                    lRoot.AddView(lNET);
                    LDEditTexts.Add(lNET);
                }
            }
            Button FButton = FindViewById<Button>(Resource.Id.FButton);
            FButton.Text = Global.Next;
            FButton.Click += (sender, e) =>
            {
                // Details is parsed again on each click, and every control's tag is expected to
                // have a matching PropertyID entry in it.
                List<RangeModel> details = JsonConvert.DeserializeObject<List<RangeModel>>(ServiceModel.Details);
                for (int i = 0; i < LDEditTexts.Count; i++)
                {
                    int sDetailID = (int)LDEditTexts[i].Tag;
                    details.Where(s => s.PropertyID == sDetailID).FirstOrDefault().Value = LDEditTexts[i].Text;
                }
                for (int i = 0; i < LDSpinners.Count; i++)
                {
                    int sDetailID = (int)LDSpinners[i].Tag;
                    // The spinner stores the value's ServiceDetailValueID, not its text. With
                    // position 2 selected, the third value in ServiceDetailValue order gives the
                    // ID that is saved.
                    long sValueID = ServiceModel.SDetails.Where(s => s.ServiceDetailID == sDetailID).ToList().Select(s => s.ServiceDetailValue.ElementAt((int)LDSpinners[i].SelectedItemId)).FirstOrDefault().ServiceDetailValueID;
                    details.Where(s => s.PropertyID == sDetailID).FirstOrDefault().Value = sValueID.ToString();
                }
                // The flag stays true unless the all-zero picker check below fails.
                bool ShowForWarning = true;
                if (LDNumberPickers.Count != 0)
                {
                    int ValueNulls = 0;
                    for (int i = 0; i < LDNumberPickers.Count; i++)
                    {
                        int sDetailID = (int)LDNumberPickers[i].Tag;
                        // The values are sorted by number exactly as when the picker was built, so
                        // the picker's index points to the same entry; that entry's description,
                        // such as "3", is the value saved.
                        string sValue = ServiceModel.SDetails.Where(d => d.ServiceDetailID == sDetailID).FirstOrDefault().ServiceDetailValue.OrderBy(o => int.Parse(o.Description)).ToList()[LDNumberPickers[i].Value].Description;
                        if (sValue == "0")
                        {
                            ValueNulls++;
                        }
                        details.Where(s => s.PropertyID == sDetailID).FirstOrDefault().Value = sValue;
                    }
                    // Navigation is blocked only when every picker reads "0". For example, two
                    // pickers both at "0" make ValueNulls 2, which equals Count 2, and the plural
                    // InputDataErrors message is shown. One picker at "0" and one at "1" passes.
                    if (LDNumberPickers.Count > 0 && ValueNulls == LDNumberPickers.Count)
                    {
                        MobileUtils.ShowAlert(this, Global.Alert, LDNumberPickers.Count == 1 ? Global.InputDataError : Global.InputDataErrors, Global.Ok, null, null, null);
                        // Turning the flag false skips saving and navigation, so the user stays on
                        // the form to change the values.
                        ShowForWarning = !ShowForWarning;
                    }
                }
                if (ShowForWarning)
                {
                    // Details is written back first, then the model's recommendation calculation
                    // runs, and only afterwards are AvailableHours and RecommendedHours read to
                    // choose the next screen.
                    ServiceModel.Details = JsonConvert.SerializeObject(details);
                    ServiceModel.CalculateTotalRecommendHours();
                    Intent i = null;
                    if (ServiceModel.AvailableHours)
                    {
                        i = new Intent(this, typeof(ServiceDurationActivity));
                    }
                    else
                    {
                        i = new Intent(this, typeof(ServiceTimeActivity));
                        // On the time screen path a recommendation of 0 becomes a duration of 1,
                        // so 0 gives 1 and 3 stays 3.
                        ServiceModel.Duration = ServiceModel.RecommendedHours == 0 ? 1 : ServiceModel.RecommendedHours;
                    }
                    i.PutExtra("SModel", JsonConvert.SerializeObject(ServiceModel));
                    i.PutExtra("UModel", JsonConvert.SerializeObject(UserModel));
                    // The next screen slides in from the bottom while this one slides out left to
                    // right.
                    Bundle oBundle = ActivityOptions.MakeCustomAnimation(this, Resource.Animation.abc_slide_in_bottom, Resource.Animation.SlideOutLTR).ToBundle();
                    StartActivity(i, oBundle);
                }
            };
        }
    }
}
