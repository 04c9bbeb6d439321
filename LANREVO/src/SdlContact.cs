/*
 * Defines the guest, company and reservation data a property sends to the central system.
 * SdlContact holds one guest, AccountInfo holds one company, and the partial SdlReservation adds
 * the guest array, company list and rate details that travel with a reservation beyond its
 * database columns. None of the types has logic and defaults come from the language, so DateTime
 * fields start at DateTime.MinValue and the collections are null, except RateDetails.
 */
using System;
using System.Collections.Generic;

namespace LANREVO
{
    /// <summary>A guest of a central reservation, as the property sends it.</summary>
    [Serializable]
    public class SdlContact
    {
        /// <summary>
        /// Three ids for the guest, its company and its venue; each is 0 when not set.
        /// </summary>
        public int ContactID { get; set; }
        public int CompanyID { get; set; }
        public int VenueID { get; set; }
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Position { get; set; }
        public string Email { get; set; }
        public string Cell { get; set; }
        public string TellHome { get; set; }
        public string TellWork { get; set; }
        public string Address { get; set; }
        public string AddressCity { get; set; }
        public string AddressCode { get; set; }
        public string AddressCountry { get; set; }
        public string Nationality { get; set; }
        public string CarReg { get; set; }
        public string SpecialRequirements { get; set; }
        public string UserText1 { get; set; }
        public string UserText2 { get; set; }
        /// <summary>
        /// A birthday or anniversary that was never set reads as DateTime.MinValue, so code that
        /// shows or compares these must treat that value as absent.
        /// </summary>
        public DateTime BirthDate { get; set; }
        public DateTime AnniversaryDate { get; set; }
        public string CCardType { get; set; }
        public string CCardNumber { get; set; }
        public string CCardHolderName { get; set; }
        public string CCardCVVCode { get; set; }
        /// <summary>
        /// Expiry month and year are separate ints, each 0 when not set.
        /// </summary>
        public int CCardExpMonth { get; set; }
        public int CCardExpYear { get; set; }
        public bool IsBlackListed { get; set; }
        public bool IsCRSContact { get; set; }

        // The rest of a central guest, as the property's CRS sync reads it.
        public int Row_ContactID { get; set; }
        public string FaxHome { get; set; }
        public string IdentityNumber { get; set; }
        public string PassPortNumber { get; set; }
        public string AddressProvince { get; set; }
    }

    /// <summary>The central system's companies.</summary>
    public class SdlAccount
    {
        /// <summary>A company that booked or pays for a central reservation.</summary>
        [Serializable]
        public class AccountInfo
        {
            /// <summary>
            /// Nested inside SdlAccount; the outer class carries no attribute, but serializing a
            /// nested type does not depend on its container.
            /// </summary>
            public string CompanyName { get; set; }
            public string TaxNumber { get; set; }
            public string CellNo { get; set; }
            public string TelNo { get; set; }
            public string FaxNo { get; set; }
            public string EmailAddress { get; set; }
            /// <summary>
            /// A float percentage, unlike the decimal money fields on the reservation.
            /// </summary>
            public float DepositPercentage { get; set; }
            public string AddressAddress { get; set; }
            public string AddressCity { get; set; }
            public string AddressCode { get; set; }
            public string AddressProv { get; set; }
            public int AddressCntryID { get; set; }
            public string EresCompanyNum { get; set; }
        }
    }

    /// <summary>What the property sends with a reservation beyond the central database's own columns.</summary>
    public partial class SdlReservation
    {
        /// <summary>
        /// Contacts and AccountInfos have no initializer and stay null until set, while RateDetails
        /// starts as an empty list and can be added to at once.
        /// </summary>
        public SdlContact[] Contacts { get; set; }
        public List<SdlAccount.AccountInfo> AccountInfos { get; set; }
        public List<rateInfo> RateDetails { get; set; } = new List<rateInfo>();
        public int FromVenueID { get; set; }
        /// <summary>
        /// Two separate guest ids, one for each system, both 0 when not set.
        /// </summary>
        public int PMSContactID { get; set; }
        public int CRSContactID { get; set; }
        public int CRS_GroupID { get; set; }
        public int CRS_GlobalGroupID { get; set; }
        public bool CRS_MustBeCanceled { get; set; }
        public bool WebUpdated { get; set; }
        public bool IsInvoiced { get; set; }
        public bool IsTempStorage { get; set; }
        public bool NoMove { get; set; }
        public bool ChargeMasterRoom { get; set; }
        public bool HasVirtualCardPayment { get; set; }
        /// <summary>
        /// Seven no-charge flags, one per price kind: single, sharing and extra adult, unit price,
        /// and the three child tiers.
        /// </summary>
        public bool NoChargeSingleAdult { get; set; }
        public bool NoChargeSharingAdult { get; set; }
        public bool NoChargeExtraAdult { get; set; }
        public bool NoChargeUnitPrice { get; set; }
        public bool NoChargeChild1 { get; set; }
        public bool NoChargeChild2 { get; set; }
        public bool NoChargeChild3 { get; set; }
        public decimal AccommodationTotal { get; set; }
        public decimal DepositDue { get; set; }
        public string WebResNumber { get; set; }
        public string GroupName { get; set; }
        public string Voucher { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// Times are strings, so no format is enforced; the property keeps the spelling TimeArive,
        /// and renaming it changes what serialization writes.
        /// </summary>
        public string TimeArive { get; set; }
        public string TimeDepart { get; set; }
        public string RateName { get; set; }
        public string CreatedBy { get; set; }
        public string CancelReason { get; set; }
        public string CancelUser { get; set; }
        /// <summary>
        /// Holds DateTime.MinValue when never set.
        /// </summary>
        public DateTime CancelAmendedDate { get; set; }
        public string PayByName { get; set; }
        public string BookedByContactPerson { get; set; }
        public string BookedByTell { get; set; }
        public string BookedByEmail { get; set; }
        public string InternationalGroundHandler { get; set; }
        public string ReservationText1 { get; set; }
        public string ReservationText2 { get; set; }
        public string ReservationText3 { get; set; }
        public string ReservationText4 { get; set; }
    }
}
