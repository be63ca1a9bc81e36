/*
 * Keeps the checkout state for booking a service and syncs it with the REST service.
 * GetServicePrice loads prices, frequencies, extras, payment options and contact data for a quote,
 * and snapshots reference values. GetServicePriceUpdate writes the user's choices onto this
 * instance, posts it, and refreshes the same fields from the reply. UpdatePrice then recomputes
 * the shown prices locally from those loaded values, without a network call.
 * ValidatePromotionalCode fetches a discount, and CompleteBooking submits the whole model.
 */
namespace BelnoVel.ViewModels
{
    using Classes;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// QID, Duration, ErrorMessage and MemberErrorName are used here but inherited from
    /// ServiceViewModel.
    /// </summary>
    public class BookingCheckoutViewModel : ServiceViewModel
    {
        #region Properties

        public const int MinHour = 8;

        public const int MaxHour = 20;

        public string Email { get; set; }

        public List<DropdownModel> LFrequencies { get; set; }

        /// <summary>
        /// FID selects the entry in LFrequencies whose Value equals it. Zero or less means
        /// UpdatePrice applies no frequency factor.
        /// </summary>
        public long FID { get; set; }

        public List<DropdownModel> LExtras { get; set; }

        public string SExtras { get; set; }

        public string CurrencyCode { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public long UserAdressID { get; set; }

        public string StreetAddress { get; set; }

        public string StreetAddressDetail { get; set; }

        public string AddressName { get; set; }

        public string ApartNumber { get; set; }

        public string PhoneIsoCode { get; set; }

        public string Phone { get; set; }

        public string PromoCode { get; set; }

        public string CreditCardNumber { get; set; }

        public string ExpiritionDate { get; set; }

        public string SecurityCode { get; set; }

        public decimal DiscountPrice { get; set; }

        public decimal CreditPrice { get; set; }

        public decimal ServicePrice { get; set; }

        public decimal TaxesPrice { get; set; }

        public decimal TotalPrice { get; set; }

        public string TaxPercentage { get; set; }

        public long AddressID { get; set; }

        public string PhoneVCode { get; set; }

        public bool PhoneValidated { get; set; }

        public bool SaveAddress { get; set; }

        /// <summary>
        /// PaymentTypeID and SwitchPaymentID are reset to -1 and "-1" after every price load, so
        /// any earlier payment choice is cleared.
        /// </summary>
        public int PaymentTypeID { get; set; }

        public string BookingID { get; set; }

        public decimal SupplierExtraPrice { get; set; }

        public List<DropdownEncryptModel> Payments { get; set; }

        public string SwitchPaymentID { get; set; }

        public string VATNumber { get; set; }

        public decimal CreditsValue { get; set; }

        public decimal UserCredits { get; set; }

        public int SSTypeFrequencyID { get; set; }

        public bool ApplyPromoCode { get; set; }

        public decimal CreditsValueAux { get; set; }

        public int ServiveTypeID { get; set; }

        public bool AvailableHours { get; set; }

        public bool PostWork { get; set; }

        #region Reference-Properties

        /// <summary>
        /// Set only by GetServicePrice, never by GetServicePriceUpdate, so they keep the first
        /// loaded price, duration and hour availability while the live properties change.
        /// </summary>
        public decimal ServicePriceReference { get; set; }
        public decimal DurationReference { get; set;  }

        public bool AvailableHoursReference { get; set;  }
        public bool JumpFrequency { get; set; }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Method to get the service price by qid
        /// </summary>
        public void GetServicePrice(string Email, long QID)
        {
            // Sends only Email and QID as a small JSON object. The request runs on the thread pool
            // and Wait blocks until the reply string is ready, with failures surfacing as an
            // AggregateException.
            var objects = new
            {
                Email,
                QID,
            };
            string JsonVMObj = JsonConvert.SerializeObject(objects);

            Task<string> SearchBookingMethod = Task.Run<string>(() => { return Classes.WCFRESTService.Instance.WCFRESTServiceCall("POST", "GetServicePrice", JsonVMObj); });
            SearchBookingMethod.Wait();

            if (SearchBookingMethod != null)
            {
                var ResponseModel = JsonConvert.DeserializeObject<BookingCheckoutViewModel>(SearchBookingMethod.Result);
                this.QID = QID;
                this.ServicePrice = ResponseModel.ServicePrice;
                this.CurrencyCode = ResponseModel.CurrencyCode;
                this.TaxesPrice = ResponseModel.TaxesPrice;
                this.TaxPercentage = ResponseModel.TaxPercentage;
                this.TotalPrice = ResponseModel.TotalPrice;
                this.LFrequencies = ResponseModel.LFrequencies;
                this.LExtras = ResponseModel.LExtras;
                this.PaymentTypeID = -1;
                this.FirstName = ResponseModel.FirstName;

                this.LastName = ResponseModel.LastName;
                this.PhoneIsoCode = ResponseModel.PhoneIsoCode;
                this.Phone = ResponseModel.Phone;

                this.SupplierExtraPrice = ResponseModel.SupplierExtraPrice;
                this.Payments = ResponseModel.Payments;
                this.SwitchPaymentID = "-1";
                this.VATNumber = ResponseModel.VATNumber;

                this.UserCredits = ResponseModel.UserCredits;
                this.AvailableHours = ResponseModel.AvailableHours;

                this.ServicePriceReference = ResponseModel.ServicePrice;
                // DurationReference copies the current Duration, which this method does not
                // change. It therefore records whatever Duration held before the call, not a value
                // from the reply.
                this.DurationReference = this.Duration;
                this.AvailableHoursReference = ResponseModel.AvailableHours;
                this.PostWork = ResponseModel.PostWork;

            }
        }

        /// <summary>
        /// The arguments are written onto this instance first because the whole object is the
        /// request. Extras and Email default to null and are then sent as null, replacing any
        /// earlier LExtras and Email.
        /// </summary>
        public void GetServicePriceUpdate(long QID, decimal ServicePrice, int SSFrequencyID, string Code, bool ApplyCode, decimal SDuration, List<DropdownModel> Extras = null, string Email = null)
        {

            this.QID = QID;
            this.ServicePrice = ServicePrice;
            this.SSTypeFrequencyID = SSFrequencyID;
            this.PromoCode = Code;
            this.ApplyPromoCode = ApplyCode;
            this.Duration = SDuration;
            this.LExtras = Extras;
            this.Email = Email;

            string JsonVMObj = JsonConvert.SerializeObject(this);

            Task<string> GetServicePriceUpdatedMethod = Task.Run<string>(() => { return Classes.WCFRESTService.Instance.WCFRESTServiceCall("POST", "GetServicePriceUpdated", JsonVMObj); });
            GetServicePriceUpdatedMethod.Wait();

            if (GetServicePriceUpdatedMethod != null)
            {
                // Copies the same fields as GetServicePrice plus CreditsValueAux, ErrorMessage,
                // DiscountPrice and the server's Duration, but leaves the reference properties and
                // PostWork as they were.
                var ResultModel = JsonConvert.DeserializeObject<BookingCheckoutViewModel>(GetServicePriceUpdatedMethod.Result);
                this.QID = QID;
                this.ServicePrice = ResultModel.ServicePrice;
                this.CurrencyCode = ResultModel.CurrencyCode;
                this.TaxesPrice = ResultModel.TaxesPrice;
                this.TaxPercentage = ResultModel.TaxPercentage;
                this.TotalPrice = ResultModel.TotalPrice;
                this.LFrequencies = ResultModel.LFrequencies;
                this.LExtras = ResultModel.LExtras;
                this.PaymentTypeID = -1;
                this.FirstName = ResultModel.FirstName;

                this.LastName = ResultModel.LastName;
                this.PhoneIsoCode = ResultModel.PhoneIsoCode;
                this.Phone = ResultModel.Phone;

                this.SupplierExtraPrice = ResultModel.SupplierExtraPrice;
                this.Payments = ResultModel.Payments;
                this.SwitchPaymentID = "-1";
                this.VATNumber = ResultModel.VATNumber;

                this.UserCredits = ResultModel.UserCredits;
                this.LFrequencies = ResultModel.LFrequencies;
                this.CreditsValueAux = ResultModel.CreditsValueAux;
                this.LExtras = ResultModel.LExtras;
                this.ErrorMessage = ResultModel.ErrorMessage;

                this.DiscountPrice = ResultModel.DiscountPrice;
                this.Duration = ResultModel.Duration;
                this.AvailableHours = ResultModel.AvailableHours;


            }
        }

        /// <summary>
        /// Example: ServicePrice 40, frequency TPerc "0.9", Duration 2, one selected extra "30",
        /// SupplierExtraPrice 5, DiscountPrice 0, UserCredits 10, TaxPercentage "23%". This gives
        /// 36, then 36 × 2.5 / 2 = 45, then max(45 + 5 − 0 − 10, 0) = 40, tax 9.2, total 49.2, and
        /// returns (45, 9.2, 49.2, 2.5). The returned service price excludes supplier extra and
        /// credits.
        /// </summary>
        public Tuple<decimal, decimal, decimal, decimal> UpdatePrice(bool? PromoCode = null)
        {
            decimal dServicePrice = 0;
            decimal dTaxValue = 0;
            decimal dTotal = 0;
            decimal dDurationNew = 0;

            decimal UserCred = this.UserCredits;

            decimal F = 1;
            DiscountPrice = 0;

            if (this.FID > 0)
            {
                // TPerc is parsed with the invariant culture, so it needs a dot as decimal
                // separator. If no entry's Value equals FID, FirstOrDefault yields null and
                // decimal.Parse throws.
                F = decimal.Parse(this.LFrequencies.Where(s => s.Value == this.FID).Select(s => s.TPerc).FirstOrDefault(), CultureInfo.InvariantCulture);
            }

            dServicePrice = this.ServicePrice * F;

            decimal AuxDur = 0.0M;
            List<DropdownModel> SelectedExtras = this.LExtras.Where(s => s.Selected == true).Select(s => s).ToList();
            for (int i = 0; i < SelectedExtras.Count(); i++)
            {
                // Each selected extra's TPerc is divided by 60 and summed, so "30" and "15" give
                // 0.75, which is added to Duration.
                AuxDur = AuxDur + (decimal.Parse(SelectedExtras[i].TPerc, CultureInfo.InvariantCulture) / 60);
            }

            dDurationNew = this.Duration + (AuxDur);

            // Scales the price by the ratio of new to original duration, so extras raise it
            // proportionally. A Duration of zero makes this division throw DivideByZeroException.
            dServicePrice = (dServicePrice * dDurationNew) / this.Duration;

            if (DiscountPrice == -1)
            {
                DiscountPrice = 0;
            }

            // Takes the text before the first '%', so "23%" and "23" both give 23.
            decimal TaxPercValue = decimal.Parse(this.TaxPercentage.Split('%')[0], CultureInfo.InvariantCulture);

            // What is left to pay after the credits; credits beyond the price leave nothing.
            decimal CreditTotalSum = Math.Max(dServicePrice + SupplierExtraPrice - DiscountPrice - UserCred, 0);

            dTaxValue = CreditTotalSum * (TaxPercValue / 100);

            dTotal = CreditTotalSum + dTaxValue;

            return new Tuple<decimal, decimal, decimal, decimal>(dServicePrice, dTaxValue, dTotal, dDurationNew);
        }

        /// <summary>
        /// Sends only QID, the code, and an FID fixed at -1 rather than this instance's FID. Only
        /// DiscountPrice is kept from the reply, and the code is not stored in PromoCode.
        /// </summary>
        public void ValidatePromotionalCode(string PCode)
        {
            var objc = new
            {
                QID,
                PCode,
                FID = -1,
            };

            string JsonVMObj = JsonConvert.SerializeObject(objc);

            Task<string> ValidatePromoCodeMethod = Task.Run<string>(() => { return Classes.WCFRESTService.Instance.WCFRESTServiceCall("POST", "ValidatePromoCode", JsonVMObj); });
            ValidatePromoCodeMethod.Wait();

            if (ValidatePromoCodeMethod != null)
            {
                var ResponseModel = JsonConvert.DeserializeObject<BookingCheckoutViewModel>(ValidatePromoCodeMethod.Result);

                this.DiscountPrice = ResponseModel.DiscountPrice;
            }
        }

        /// <summary>
        /// Posts every public property, including the card number, expiry and security code fields.
        /// It then copies back ErrorMessage, MemberErrorName and BookingID as received, without
        /// decryption.
        /// </summary>
        public void CompleteBooking()
        {
            string JsonVMObj = JsonConvert.SerializeObject(this);

            Task<string> CompleteBookingMethod = Task.Run<string>(() => { return Classes.WCFRESTService.Instance.WCFRESTServiceCall("POST", "CompleteBooking", JsonVMObj); });
            CompleteBookingMethod.Wait();

            if (CompleteBookingMethod != null)
            {
                var ResponseModel = JsonConvert.DeserializeObject<BookingCheckoutViewModel>(CompleteBookingMethod.Result);

                this.ErrorMessage = ResponseModel.ErrorMessage;
                this.MemberErrorName = ResponseModel.MemberErrorName;
                this.BookingID = ResponseModel.BookingID;
            }


        }

        #endregion
    }
}
