/*
 * Converts one booking channel's settings between the remote LANREVO.SdlChannel type and a local
 * class of the same name. Data comes in through the first Map overload, which builds a fresh local
 * object from a remote one, and goes out through the second, which builds a fresh remote object
 * from a local one. Both are static and keep no state between calls, so they can be called in any
 * order and neither assigns to its argument. Every value is copied by plain assignment, with no
 * validation, rounding or defaulting, so whatever arrives is passed on unchanged.
 */
namespace BelraBex
{
    using System;
    using System.Drawing;

    using LANREVO;

    /// <summary>
    /// Local mirror of the remote service's LANREVO.SdlChannel, holding one booking channel's
    /// invoicing, banking, levy, commission, contact and website colour settings. Each property has
    /// a same-named counterpart on the remote type, and both Map overloads copy every one of them.
    /// A property added here and left out of either Map is silently dropped on that side of the
    /// round trip.
    /// </summary>
    public class SdlChannel
    {
        /// <summary>
        /// The four numbered reservation texts are independent strings, and each is copied to the
        /// slot with the same number. Reordering them here would not reorder them on the other
        /// side.
        /// </summary>
        public string ReservationText1 { get; set; }
        public string ReservationText2 { get; set; }
        public string ReservationText3 { get; set; }
        public string ReservationText4 { get; set; }
        /// <summary>
        /// Nothing in this class combines the due-from-creation flag with the day count. Map copies
        /// each one independently, so a day count is passed on whatever the flag says.
        /// </summary>
        public bool DepositDueFromDateCreated { get; set; }
        public int DepositDueDays { get; set; }
        /// <summary>
        /// SourceChannelID and CompanySourceChannelID are separate ints. An unset value stays 0,
        /// the int default, and is passed on as 0 because Map copies without checking.
        /// </summary>
        public int SourceChannelID { get; set; }
        /// <summary>
        /// Unset strings are null, since these auto-properties have no initializers. Map passes
        /// null through unchanged and does not turn it into an empty string.
        /// </summary>
        public string CompanyInvoiceName { get; set; }
        public string Website { get; set; }
        public string CompanyRegNo { get; set; }
        public string VATRegNo { get; set; }
        /// <summary>
        /// Invoice and pro forma settings come in parallel pairs: header, message, banking flag and
        /// cancel flag. Each member of a pair is copied on its own, so changing one never changes
        /// its partner.
        /// </summary>
        public string InvoiceHeader { get; set; }
        public string ProFormaHeader { get; set; }
        public string LevyHeading { get; set; }
        public string InvoiceMessage { get; set; }
        public string ProFormaMessage { get; set; }
        /// <summary>
        /// Banking details are all strings, including the account number and branch code. Leading
        /// zeros or spaces therefore survive the round trip exactly as given.
        /// </summary>
        public string BankName { get; set; }
        public string BankBranchName { get; set; }
        public string BankBranchCode { get; set; }
        public string BankAccountHolder { get; set; }
        public string BankAccountNumber { get; set; }
        public string BankSwiftCode { get; set; }
        public bool InvoiceBanking { get; set; }
        public bool ProFormaBanking { get; set; }
        public bool InvoiceCancel { get; set; }
        public bool ProFormaCancel { get; set; }
        public string CancellationPolicy { get; set; }
        public bool ApplyLevy1OnPackageExtras { get; set; }
        public bool ApplyLevy2OnPackageExtras { get; set; }
        public bool InvoiceSummaryDisplayed { get; set; }
        /// <summary>
        /// AllowInvoiceCancel is a separate flag from InvoiceCancel and ProFormaCancel, and all
        /// three are copied independently of one another.
        /// </summary>
        public bool AllowInvoiceCancel { get; set; }
        public string TaxName { get; set; }
        public string DefaultCountry { get; set; }
        /// <summary>
        /// ConfirmationDepositPercentage and the later DepositPerc are both float, and neither is
        /// computed from the other here. A value such as 12.5 is stored as given, while a figure
        /// like 0.1 can only be held approximately in a float.
        /// </summary>
        public float ConfirmationDepositPercentage { get; set; }
        /// <summary>
        /// Levy settings are duplicated for slot 1 and slot 2: name, percentage, accommodation-only
        /// flag, rate type and package-extras flag. Map copies slot 1 to slot 1 and slot 2 to slot
        /// 2 and never swaps or merges them.
        /// </summary>
        public string Levy1Name { get; set; }
        public string Levy2Name { get; set; }
        public float Levy1Percentage { get; set; }
        public float Levy2Percentage { get; set; }
        public bool Levy1AccomOnly { get; set; }
        public bool Levy2AccomOnly { get; set; }
        /// <summary>
        /// The rate types are plain ints with no enum or range check, so any integer, including a
        /// negative one, passes through Map unchanged.
        /// </summary>
        public int Levy1RateType { get; set; }
        public int Levy2RateType { get; set; }
        /// <summary>
        /// Color is a struct, so an unset colour property holds default(Color), which equals
        /// Color.Empty, and never null. UseChannelColors is a separate flag, and nothing here ties
        /// it to these values.
        /// </summary>
        public Color WebsiteButtonBackgroundColor { get; set; }
        public Color WebsiteButtonFontColor { get; set; }
        public Color WebsiteButtonHoverBackgroundColor { get; set; }
        public Color WebsiteButtonHoverFontColor { get; set; }
        public Color WebsiteCalendarSoldColor { get; set; }
        public Color WebsiteCalendarCurrentDateColor { get; set; }
        public Color WebsiteCalendarSpecialsColor { get; set; }
        public bool ShowExtraAvailability { get; set; }
        public bool UseChannelColors { get; set; }
        public string VCSTerminal { get; set; }
        public int CompanySourceChannelID { get; set; }
        /// <summary>
        /// These three channel-kind flags are independent bools. Nothing in this class stops more
        /// than one of them being true, and Map copies each as it stands.
        /// </summary>
        public bool IsLiteChannel { get; set; }
        public bool IsWhitelabel { get; set; }
        public bool OwnWebsiteChannel { get; set; }
        public string Font { get; set; }
        public Color WebsiteBackgroundColor { get; set; }
        public Color WebsitePanelColor { get; set; }
        public Color WebsitePanelFontColor { get; set; }
        public Color WebsitePanelBodyColor { get; set; }
        public Color WebsitePanelBodyFontColor { get; set; }
        public Color WebsiteGridHeaderColor { get; set; }
        public Color WebsiteGridHeaderFontColor { get; set; }
        public string CurrencySymbol { get; set; }
        public bool ShowMultipleVenues { get; set; }
        public bool UseTax { get; set; }
        /// <summary>
        /// Map does not consult UseTax when it copies TaxPercentage, so a non-zero percentage is
        /// passed on even when UseTax is false.
        /// </summary>
        public float DepositPerc { get; set; }
        public float TaxPercentage { get; set; }
        public string Child3Label { get; set; }
        public string Child2Label { get; set; }
        public string Child1Label { get; set; }
        public string ContactText1Label { get; set; }
        public string ContactText2Label { get; set; }
        /// <summary>
        /// Arrival and departure times are strings rather than TimeSpan or DateTime, so no format
        /// is checked or normalised during mapping.
        /// </summary>
        public string TimeArrive { get; set; }
        public string TimeDepart { get; set; }
        public string IntegratorName { get; set; }
        public bool Authorised { get; set; }
        public bool CommissionDeducted { get; set; }
        public bool GuestPays { get; set; }
        public bool PrivateChannel { get; set; }
        /// <summary>
        /// ChannelID is copied like every other field. A local object built with new and left with
        /// ChannelID at 0 therefore maps to a remote object whose ChannelID is 0.
        /// </summary>
        public int ChannelID { get; set; }
        public int IntegratorID { get; set; }
        public string Name { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// UserName and Password, like the second password further down, are copied as plain
        /// strings in both directions. Each instance holds them exactly as its source supplied
        /// them.
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Venue commission and Lordalia commission each have a float percentage, a decimal amount,
        /// a decimal monthly amount and an int currency. Map copies each of these into its own
        /// counterpart and never combines a percentage with an amount.
        /// </summary>
        public float VenueCommPerc { get; set; }
        public decimal VenueCommAmount { get; set; }
        public decimal VenueCommMontlyAmount { get; set; }
        public int VenueCommCurrency { get; set; }
        public float LordaliaCommPerc { get; set; }
        public decimal LordaliaCommAmount { get; set; }
        public decimal LordaliaCommMontlyAmount { get; set; }
        public int LordaliaCommCurrency { get; set; }
        /// <summary>
        /// An unset CommencementDate is DateTime.MinValue, the struct default, and Map copies that
        /// value as it is.
        /// </summary>
        public DateTime CommencementDate { get; set; }
        /// <summary>
        /// Postal and physical addresses have the same five parts, with the country held as an int
        /// ID rather than a name. The two addresses are copied separately, so one is never filled
        /// from the other.
        /// </summary>
        public string PostalAddress { get; set; }
        public string PostalProv { get; set; }
        public string PostalCode { get; set; }
        public string PostalCity { get; set; }
        public int PostalCountryID { get; set; }
        public string PhysicalAddress { get; set; }
        public string PhysicalProv { get; set; }
        public string PhysicalCode { get; set; }
        public string PhysicalCity { get; set; }
        public int PhysicalCountryID { get; set; }
        /// <summary>
        /// The admin and Techical contact groups mirror each other field for field. Phone and fax
        /// numbers are strings, so their formatting is kept verbatim.
        /// </summary>
        public string AdminLastname { get; set; }
        public string AdminFirstname { get; set; }
        public string AdminCell { get; set; }
        public string AdminTell { get; set; }
        public string AdminFax { get; set; }
        public string AdminEmail { get; set; }
        public string TechicalLastname { get; set; }
        public string TechicalFirstname { get; set; }
        public string TechicalCell { get; set; }
        public string TechicalTell { get; set; }
        public string TechicalFax { get; set; }
        public string TechicalEmail { get; set; }
        public string FacebookPageID { get; set; }
        /// <summary>
        /// This ID is a long, unlike the int IDs above, so values beyond the int range are kept
        /// intact. The password beside it is a plain string.
        /// </summary>
        public long PayGateCompanyID { get; set; }
        public string PayGatePassword { get; set; }

        /// <summary>
        /// Builds a local channel from the remote service's object. Unqualified SdlChannel
        /// means this class, because types declared in the enclosing namespace take precedence over
        /// the LANREVO using directive. The remote type therefore has to be written with its
        /// namespace. A null pChannel throws NullReferenceException on the first property read, and
        /// nothing is checked or defaulted beforehand.
        /// </summary>
        public static SdlChannel Map(LANREVO.SdlChannel pChannel)
        {
            // The initializer lists the assignments in an order of their own, not in declaration
            // order. Each assignment reads one source property and writes one target property, so
            // their order has no effect on the result.
            SdlChannel channel = new SdlChannel
            {
                AdminCell = pChannel.AdminCell,
                AdminEmail = pChannel.AdminEmail,
                AdminFax = pChannel.AdminFax,
                AdminFirstname = pChannel.AdminFirstname,
                AdminLastname = pChannel.AdminLastname,
                AdminTell = pChannel.AdminTell,
                AllowInvoiceCancel = pChannel.AllowInvoiceCancel,
                ApplyLevy1OnPackageExtras = pChannel.ApplyLevy1OnPackageExtras,
                ApplyLevy2OnPackageExtras = pChannel.ApplyLevy2OnPackageExtras,
                Authorised = pChannel.Authorised,
                BankAccountHolder = pChannel.BankAccountHolder,
                BankAccountNumber = pChannel.BankAccountNumber,
                BankBranchCode = pChannel.BankBranchCode,
                BankBranchName = pChannel.BankBranchName,
                BankName = pChannel.BankName,
                BankSwiftCode = pChannel.BankSwiftCode,
                CancellationPolicy = pChannel.CancellationPolicy,
                ChannelID = pChannel.ChannelID,
                Child1Label = pChannel.Child1Label,
                Child2Label = pChannel.Child2Label,
                Child3Label = pChannel.Child3Label,
                CommencementDate = pChannel.CommencementDate,
                CommissionDeducted = pChannel.CommissionDeducted,
                CompanyInvoiceName = pChannel.CompanyInvoiceName,
                CompanyRegNo = pChannel.CompanyRegNo,
                CompanySourceChannelID = pChannel.CompanySourceChannelID,
                ConfirmationDepositPercentage = pChannel.ConfirmationDepositPercentage,
                ContactText1Label = pChannel.ContactText1Label,
                ContactText2Label = pChannel.ContactText2Label,
                CurrencySymbol = pChannel.CurrencySymbol,
                DefaultCountry = pChannel.DefaultCountry,
                DepositDueDays = pChannel.DepositDueDays,
                DepositDueFromDateCreated = pChannel.DepositDueFromDateCreated,
                DepositPerc = pChannel.DepositPerc,
                FacebookPageID = pChannel.FacebookPageID,
                Font = pChannel.Font,
                GuestPays = pChannel.GuestPays,
                IntegratorID = pChannel.IntegratorID,
                IntegratorName = pChannel.IntegratorName,
                InvoiceBanking = pChannel.InvoiceBanking,
                InvoiceCancel = pChannel.InvoiceCancel,
                InvoiceHeader = pChannel.InvoiceHeader,
                InvoiceMessage = pChannel.InvoiceMessage,
                InvoiceSummaryDisplayed = pChannel.InvoiceSummaryDisplayed,
                IsLiteChannel = pChannel.IsLiteChannel,
                IsWhitelabel = pChannel.IsWhitelabel,
                Levy1AccomOnly = pChannel.Levy1AccomOnly,
                Levy1Name = pChannel.Levy1Name,
                Levy1Percentage = pChannel.Levy1Percentage,
                Levy1RateType = pChannel.Levy1RateType,
                Levy2AccomOnly = pChannel.Levy2AccomOnly,
                Levy2Name = pChannel.Levy2Name,
                Levy2Percentage = pChannel.Levy2Percentage,
                Levy2RateType = pChannel.Levy2RateType,
                LevyHeading = pChannel.LevyHeading,
                Name = pChannel.Name,
                OwnWebsiteChannel = pChannel.OwnWebsiteChannel,
                Password = pChannel.Password,
                PayGateCompanyID = pChannel.PayGateCompanyID,
                PayGatePassword = pChannel.PayGatePassword,
                PhysicalAddress = pChannel.PhysicalAddress,
                PhysicalCity = pChannel.PhysicalCity,
                PhysicalCode = pChannel.PhysicalCode,
                PhysicalCountryID = pChannel.PhysicalCountryID,
                PhysicalProv = pChannel.PhysicalProv,
                PostalAddress = pChannel.PostalAddress,
                PostalCity = pChannel.PostalCity,
                PostalCode = pChannel.PostalCode,
                PostalCountryID = pChannel.PostalCountryID,
                PostalProv = pChannel.PostalProv,
                PrivateChannel = pChannel.PrivateChannel,
                ProFormaBanking = pChannel.ProFormaBanking,
                ProFormaCancel = pChannel.ProFormaCancel,
                ProFormaHeader = pChannel.ProFormaHeader,
                ProFormaMessage = pChannel.ProFormaMessage,
                ReservationText1 = pChannel.ReservationText1,
                ReservationText2 = pChannel.ReservationText2,
                ReservationText3 = pChannel.ReservationText3,
                ReservationText4 = pChannel.ReservationText4,
                LordaliaCommAmount = pChannel.LordaliaCommAmount,
                LordaliaCommCurrency = pChannel.LordaliaCommCurrency,
                LordaliaCommMontlyAmount = pChannel.LordaliaCommMontlyAmount,
                LordaliaCommPerc = pChannel.LordaliaCommPerc,
                ShowExtraAvailability = pChannel.ShowExtraAvailability,
                ShowMultipleVenues = pChannel.ShowMultipleVenues,
                SourceChannelID = pChannel.SourceChannelID,
                TaxName = pChannel.TaxName,
                TaxPercentage = pChannel.TaxPercentage,
                TechicalCell = pChannel.TechicalCell,
                TechicalEmail = pChannel.TechicalEmail,
                TechicalFax = pChannel.TechicalFax,
                TechicalFirstname = pChannel.TechicalFirstname,
                TechicalLastname = pChannel.TechicalLastname,
                TechicalTell = pChannel.TechicalTell,
                TimeArrive = pChannel.TimeArrive,
                TimeDepart = pChannel.TimeDepart,
                UseChannelColors = pChannel.UseChannelColors,
                UserName = pChannel.UserName,
                UseTax = pChannel.UseTax,
                VATRegNo = pChannel.VATRegNo,
                VCSTerminal = pChannel.VCSTerminal,
                VenueCommAmount = pChannel.VenueCommAmount,
                VenueCommCurrency = pChannel.VenueCommCurrency,
                VenueCommMontlyAmount = pChannel.VenueCommMontlyAmount,
                VenueCommPerc = pChannel.VenueCommPerc,
                Website = pChannel.Website,
                WebsiteBackgroundColor = pChannel.WebsiteBackgroundColor,
                WebsiteButtonBackgroundColor = pChannel.WebsiteButtonBackgroundColor,
                WebsiteButtonFontColor = pChannel.WebsiteButtonFontColor,
                WebsiteButtonHoverBackgroundColor = pChannel.WebsiteButtonHoverBackgroundColor,
                WebsiteButtonHoverFontColor = pChannel.WebsiteButtonHoverFontColor,
                WebsiteCalendarCurrentDateColor = pChannel.WebsiteCalendarCurrentDateColor,
                WebsiteCalendarSoldColor = pChannel.WebsiteCalendarSoldColor,
                WebsiteCalendarSpecialsColor = pChannel.WebsiteCalendarSpecialsColor,
                WebsiteGridHeaderColor = pChannel.WebsiteGridHeaderColor,
                WebsiteGridHeaderFontColor = pChannel.WebsiteGridHeaderFontColor,
                WebsitePanelBodyColor = pChannel.WebsitePanelBodyColor,
                WebsitePanelBodyFontColor = pChannel.WebsitePanelBodyFontColor,
                WebsitePanelColor = pChannel.WebsitePanelColor,
                WebsitePanelFontColor = pChannel.WebsitePanelFontColor
            };
            // A new instance is returned on each call, and later assignments to pChannel's
            // properties do not reach it. For string fields, both objects refer to the same
            // immutable strings.
            return channel;
        }

        /// <summary>
        /// This overload works in the reverse direction: it builds a new remote LANREVO.SdlChannel
        /// from a local one. The compiler picks between the two overloads by argument type, so a
        /// local argument always lands here. A null pChannel throws NullReferenceException on the
        /// first property read.
        /// </summary>
        public static LANREVO.SdlChannel Map(SdlChannel pChannel)
        {
            // The target must be written LANREVO.SdlChannel, because the bare name would create
            // another local object. The assignment list has the same entries as the one above, so
            // the two lists have to be edited together.
            LANREVO.SdlChannel channel = new LANREVO.SdlChannel
            {
                AdminCell = pChannel.AdminCell,
                AdminEmail = pChannel.AdminEmail,
                AdminFax = pChannel.AdminFax,
                AdminFirstname = pChannel.AdminFirstname,
                AdminLastname = pChannel.AdminLastname,
                AdminTell = pChannel.AdminTell,
                AllowInvoiceCancel = pChannel.AllowInvoiceCancel,
                ApplyLevy1OnPackageExtras = pChannel.ApplyLevy1OnPackageExtras,
                ApplyLevy2OnPackageExtras = pChannel.ApplyLevy2OnPackageExtras,
                Authorised = pChannel.Authorised,
                BankAccountHolder = pChannel.BankAccountHolder,
                BankAccountNumber = pChannel.BankAccountNumber,
                BankBranchCode = pChannel.BankBranchCode,
                BankBranchName = pChannel.BankBranchName,
                BankName = pChannel.BankName,
                BankSwiftCode = pChannel.BankSwiftCode,
                CancellationPolicy = pChannel.CancellationPolicy,
                ChannelID = pChannel.ChannelID,
                Child1Label = pChannel.Child1Label,
                Child2Label = pChannel.Child2Label,
                Child3Label = pChannel.Child3Label,
                CommencementDate = pChannel.CommencementDate,
                CommissionDeducted = pChannel.CommissionDeducted,
                CompanyInvoiceName = pChannel.CompanyInvoiceName,
                CompanyRegNo = pChannel.CompanyRegNo,
                CompanySourceChannelID = pChannel.CompanySourceChannelID,
                ConfirmationDepositPercentage = pChannel.ConfirmationDepositPercentage,
                ContactText1Label = pChannel.ContactText1Label,
                ContactText2Label = pChannel.ContactText2Label,
                CurrencySymbol = pChannel.CurrencySymbol,
                DefaultCountry = pChannel.DefaultCountry,
                DepositDueDays = pChannel.DepositDueDays,
                DepositDueFromDateCreated = pChannel.DepositDueFromDateCreated,
                DepositPerc = pChannel.DepositPerc,
                FacebookPageID = pChannel.FacebookPageID,
                Font = pChannel.Font,
                GuestPays = pChannel.GuestPays,
                IntegratorID = pChannel.IntegratorID,
                IntegratorName = pChannel.IntegratorName,
                InvoiceBanking = pChannel.InvoiceBanking,
                InvoiceCancel = pChannel.InvoiceCancel,
                InvoiceHeader = pChannel.InvoiceHeader,
                InvoiceMessage = pChannel.InvoiceMessage,
                InvoiceSummaryDisplayed = pChannel.InvoiceSummaryDisplayed,
                IsLiteChannel = pChannel.IsLiteChannel,
                IsWhitelabel = pChannel.IsWhitelabel,
                Levy1AccomOnly = pChannel.Levy1AccomOnly,
                Levy1Name = pChannel.Levy1Name,
                Levy1Percentage = pChannel.Levy1Percentage,
                Levy1RateType = pChannel.Levy1RateType,
                Levy2AccomOnly = pChannel.Levy2AccomOnly,
                Levy2Name = pChannel.Levy2Name,
                Levy2Percentage = pChannel.Levy2Percentage,
                Levy2RateType = pChannel.Levy2RateType,
                LevyHeading = pChannel.LevyHeading,
                Name = pChannel.Name,
                OwnWebsiteChannel = pChannel.OwnWebsiteChannel,
                Password = pChannel.Password,
                PayGateCompanyID = pChannel.PayGateCompanyID,
                PayGatePassword = pChannel.PayGatePassword,
                PhysicalAddress = pChannel.PhysicalAddress,
                PhysicalCity = pChannel.PhysicalCity,
                PhysicalCode = pChannel.PhysicalCode,
                PhysicalCountryID = pChannel.PhysicalCountryID,
                PhysicalProv = pChannel.PhysicalProv,
                PostalAddress = pChannel.PostalAddress,
                PostalCity = pChannel.PostalCity,
                PostalCode = pChannel.PostalCode,
                PostalCountryID = pChannel.PostalCountryID,
                PostalProv = pChannel.PostalProv,
                PrivateChannel = pChannel.PrivateChannel,
                ProFormaBanking = pChannel.ProFormaBanking,
                ProFormaCancel = pChannel.ProFormaCancel,
                ProFormaHeader = pChannel.ProFormaHeader,
                ProFormaMessage = pChannel.ProFormaMessage,
                ReservationText1 = pChannel.ReservationText1,
                ReservationText2 = pChannel.ReservationText2,
                ReservationText3 = pChannel.ReservationText3,
                ReservationText4 = pChannel.ReservationText4,
                LordaliaCommAmount = pChannel.LordaliaCommAmount,
                LordaliaCommCurrency = pChannel.LordaliaCommCurrency,
                LordaliaCommMontlyAmount = pChannel.LordaliaCommMontlyAmount,
                LordaliaCommPerc = pChannel.LordaliaCommPerc,
                ShowExtraAvailability = pChannel.ShowExtraAvailability,
                ShowMultipleVenues = pChannel.ShowMultipleVenues,
                SourceChannelID = pChannel.SourceChannelID,
                TaxName = pChannel.TaxName,
                TaxPercentage = pChannel.TaxPercentage,
                TechicalCell = pChannel.TechicalCell,
                TechicalEmail = pChannel.TechicalEmail,
                TechicalFax = pChannel.TechicalFax,
                TechicalFirstname = pChannel.TechicalFirstname,
                TechicalLastname = pChannel.TechicalLastname,
                TechicalTell = pChannel.TechicalTell,
                TimeArrive = pChannel.TimeArrive,
                TimeDepart = pChannel.TimeDepart,
                UseChannelColors = pChannel.UseChannelColors,
                UserName = pChannel.UserName,
                UseTax = pChannel.UseTax,
                VATRegNo = pChannel.VATRegNo,
                VCSTerminal = pChannel.VCSTerminal,
                VenueCommAmount = pChannel.VenueCommAmount,
                VenueCommCurrency = pChannel.VenueCommCurrency,
                VenueCommMontlyAmount = pChannel.VenueCommMontlyAmount,
                VenueCommPerc = pChannel.VenueCommPerc,
                Website = pChannel.Website,
                WebsiteBackgroundColor = pChannel.WebsiteBackgroundColor,
                WebsiteButtonBackgroundColor = pChannel.WebsiteButtonBackgroundColor,
                WebsiteButtonFontColor = pChannel.WebsiteButtonFontColor,
                WebsiteButtonHoverBackgroundColor = pChannel.WebsiteButtonHoverBackgroundColor,
                WebsiteButtonHoverFontColor = pChannel.WebsiteButtonHoverFontColor,
                WebsiteCalendarCurrentDateColor = pChannel.WebsiteCalendarCurrentDateColor,
                WebsiteCalendarSoldColor = pChannel.WebsiteCalendarSoldColor,
                WebsiteCalendarSpecialsColor = pChannel.WebsiteCalendarSpecialsColor,
                WebsiteGridHeaderColor = pChannel.WebsiteGridHeaderColor,
                WebsiteGridHeaderFontColor = pChannel.WebsiteGridHeaderFontColor,
                WebsitePanelBodyColor = pChannel.WebsitePanelBodyColor,
                WebsitePanelBodyFontColor = pChannel.WebsitePanelBodyFontColor,
                WebsitePanelColor = pChannel.WebsitePanelColor,
                WebsitePanelFontColor = pChannel.WebsitePanelFontColor
            };
            // The new remote object is only built and returned here, and this method makes no
            // further use of it.
            return channel;
        }
    }
}
