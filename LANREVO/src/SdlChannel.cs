/*
 * Holds every setting of one booking channel as plain get/set properties: contact people, banking
 * details, invoice and pro-forma texts, levies and tax, commission terms and website colours. It
 * has no logic, so defaults come from the language alone: strings are null, numbers zero, flags
 * false, dates DateTime.MinValue and colours Color.Empty. Binary serialization writes each backing
 * field by name, so a rename or type change on either side breaks the exchange until both sides
 * match.
 */
using System;
using System.Drawing;

namespace LANREVO
{
    /// <summary>
    /// A booking channel's settings as the central reservation web service stores them.
    /// BelraBex.SdlChannel maps to and from it field for field, so it stays [Serializable].
    /// </summary>
    [Serializable()]
    public class SdlChannel
    {
        /// <summary>
        /// Admin contact for the channel; the Techical group further down holds a second contact
        /// made of the same six parts.
        /// </summary>
        public string AdminCell { get; set; }
        public string AdminEmail { get; set; }
        public string AdminFax { get; set; }
        public string AdminFirstname { get; set; }
        public string AdminLastname { get; set; }
        public string AdminTell { get; set; }
        public bool AllowInvoiceCancel { get; set; }
        public bool ApplyLevy1OnPackageExtras { get; set; }
        public bool ApplyLevy2OnPackageExtras { get; set; }
        public bool Authorised { get; set; }
        /// <summary>
        /// Bank details for the channel, all free text with no format checks here.
        /// </summary>
        public string BankAccountHolder { get; set; }
        public string BankAccountNumber { get; set; }
        public string BankBranchCode { get; set; }
        public string BankBranchName { get; set; }
        public string BankName { get; set; }
        public string BankSwiftCode { get; set; }
        public string CancellationPolicy { get; set; }
        public int ChannelID { get; set; }
        public string Child1Label { get; set; }
        public string Child2Label { get; set; }
        public string Child3Label { get; set; }
        /// <summary>
        /// A date that was never set reads as DateTime.MinValue rather than as missing, so code
        /// comparing it with today sees it as long past.
        /// </summary>
        public DateTime CommencementDate { get; set; }
        public bool CommissionDeducted { get; set; }
        public string CompanyInvoiceName { get; set; }
        public string CompanyRegNo { get; set; }
        public int CompanySourceChannelID { get; set; }
        /// <summary>
        /// Percentages here are float while money amounts are decimal; mixing the two in a sum
        /// needs an explicit cast, and float cannot hold values such as 0.1 exactly.
        /// </summary>
        public float ConfirmationDepositPercentage { get; set; }
        public string ContactText1Label { get; set; }
        public string ContactText2Label { get; set; }
        public string CurrencySymbol { get; set; }
        public string DefaultCountry { get; set; }
        /// <summary>
        /// Day count for the deposit due date, read together with the flag that follows it.
        /// </summary>
        public int DepositDueDays { get; set; }
        public bool DepositDueFromDateCreated { get; set; }
        public float DepositPerc { get; set; }
        public string FacebookPageID { get; set; }
        public string Font { get; set; }
        public bool GuestPays { get; set; }
        public int IntegratorID { get; set; }
        public string IntegratorName { get; set; }
        public bool InvoiceBanking { get; set; }
        public bool InvoiceCancel { get; set; }
        public string InvoiceHeader { get; set; }
        public string InvoiceMessage { get; set; }
        public bool InvoiceSummaryDisplayed { get; set; }
        public bool IsLiteChannel { get; set; }
        public bool IsWhitelabel { get; set; }
        /// <summary>
        /// Each of the two levies has the same four parts: an accommodation-only flag, a name, a
        /// percentage and a rate type stored as a bare int.
        /// </summary>
        public bool Levy1AccomOnly { get; set; }
        public string Levy1Name { get; set; }
        public float Levy1Percentage { get; set; }
        public int Levy1RateType { get; set; }
        public bool Levy2AccomOnly { get; set; }
        public string Levy2Name { get; set; }
        public float Levy2Percentage { get; set; }
        public int Levy2RateType { get; set; }
        public string LevyHeading { get; set; }
        public string Name { get; set; }
        public bool OwnWebsiteChannel { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Stored as a long, unlike the other ids, which are int.
        /// </summary>
        public long PayGateCompanyID { get; set; }
        public string PayGatePassword { get; set; }
        public string PhysicalAddress { get; set; }
        public string PhysicalCity { get; set; }
        public string PhysicalCode { get; set; }
        public int PhysicalCountryID { get; set; }
        public string PhysicalProv { get; set; }
        public string PostalAddress { get; set; }
        public string PostalCity { get; set; }
        public string PostalCode { get; set; }
        public int PostalCountryID { get; set; }
        public string PostalProv { get; set; }
        public bool PrivateChannel { get; set; }
        public bool ProFormaBanking { get; set; }
        public bool ProFormaCancel { get; set; }
        public string ProFormaHeader { get; set; }
        public string ProFormaMessage { get; set; }
        public string ReservationText1 { get; set; }
        public string ReservationText2 { get; set; }
        public string ReservationText3 { get; set; }
        public string ReservationText4 { get; set; }
        /// <summary>
        /// Two parallel commission groups, each with a fixed amount, a currency stored as an int, a
        /// monthly amount and a percentage; VenueCommAmount and the three properties after it
        /// mirror these four.
        /// </summary>
        public decimal LordaliaCommAmount { get; set; }
        public int LordaliaCommCurrency { get; set; }
        public decimal LordaliaCommMontlyAmount { get; set; }
        public float LordaliaCommPerc { get; set; }
        public bool ShowExtraAvailability { get; set; }
        public bool ShowMultipleVenues { get; set; }
        public int SourceChannelID { get; set; }
        /// <summary>
        /// UseTax, further down, is the flag read together with this name and percentage.
        /// </summary>
        public string TaxName { get; set; }
        public float TaxPercentage { get; set; }
        public string TechicalCell { get; set; }
        public string TechicalEmail { get; set; }
        public string TechicalFax { get; set; }
        public string TechicalFirstname { get; set; }
        public string TechicalLastname { get; set; }
        public string TechicalTell { get; set; }
        /// <summary>
        /// Arrival and departure times are strings, so no time format is enforced here.
        /// </summary>
        public string TimeArrive { get; set; }
        public string TimeDepart { get; set; }
        public bool UseChannelColors { get; set; }
        public string UserName { get; set; }
        public bool UseTax { get; set; }
        public string VATRegNo { get; set; }
        public string VCSTerminal { get; set; }
        public decimal VenueCommAmount { get; set; }
        public int VenueCommCurrency { get; set; }
        public decimal VenueCommMontlyAmount { get; set; }
        public float VenueCommPerc { get; set; }
        public string Website { get; set; }
        /// <summary>
        /// Fourteen website colours; System.Drawing.Color is serializable, and an unset one equals
        /// Color.Empty, which code can test for in order to fall back to a default.
        /// </summary>
        public Color WebsiteBackgroundColor { get; set; }
        public Color WebsiteButtonBackgroundColor { get; set; }
        public Color WebsiteButtonFontColor { get; set; }
        public Color WebsiteButtonHoverBackgroundColor { get; set; }
        public Color WebsiteButtonHoverFontColor { get; set; }
        public Color WebsiteCalendarCurrentDateColor { get; set; }
        public Color WebsiteCalendarSoldColor { get; set; }
        public Color WebsiteCalendarSpecialsColor { get; set; }
        public Color WebsiteGridHeaderColor { get; set; }
        public Color WebsiteGridHeaderFontColor { get; set; }
        public Color WebsitePanelBodyColor { get; set; }
        public Color WebsitePanelBodyFontColor { get; set; }
        public Color WebsitePanelColor { get; set; }
        public Color WebsitePanelFontColor { get; set; }
    }
}

