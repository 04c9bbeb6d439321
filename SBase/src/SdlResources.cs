/*
 * Keeps a fixed table from message keys to English texts and offers a lookup that falls back to
 * the key itself, so a non-null key never yields null. The table is built once, when the class is
 * first used, and is only read afterwards. Some texts hold a {0} placeholder that the lookup
 * leaves as it is; the caller fills it, for example with string.Format.
 */
using System.Collections.Generic;

namespace SBase
{
    /// <summary>
    /// The server's message texts, looked up by key. A key that is not held is returned as it
    /// is, so a caller that passes a ready text gets it back.
    /// </summary>
    public class SdlResources
    {
        /// <summary>
        /// The default comparer is ordinal and case-sensitive, so "strrate" misses "strRate" and
        /// comes back unchanged. The initializer adds each entry with Add, so a repeated key would
        /// throw when the class is first touched. Both "strConctactProfile" and "strContactProfile"
        /// are held, so either spelling finds the text.
        /// </summary>
        private static readonly Dictionary<string, string> mTexts = new Dictionary<string, string>
        {
            { "strAccounts", "Accounts" },
            { "strConctactProfile", "Contact Profile" },
            { "strContactProfile", "Contact Profile" },
            { "strCorrReSelect", "Please correct the rate table or select another rate." },
            { "strDADefRate", "A default rate of the venue cannot be deactivated." },
            { "strDatesLocked", "The dates of this booking are locked by its conference." },
            { "strDefaultRate", "Default Rate" },
            { "strErrDepDateIncorr", "The departure date must be after the arrival date." },
            { "strErrInHouseRes", "There is already a checked-in reservation in this room." },
            { "strErrNoLink", "No contact is linked to this reservation." },
            { "strErrRateNotValid", "The rate is not valid for the selected room." },
            { "strErrRoomNotAvail", "The room is not available for these dates." },
            { "strErrRoomRes", "The room is already reserved for these dates." },
            { "strErrSelectContact", "Please select a contact." },
            { "strErrSpecDesc", "Please specify a description." },
            { "strErrSpecName", "Please specify a name." },
            { "strFirstActRate", "Please activate the rate first." },
            { "strHighRate", "Please select a rate." },
            { "strMaxPax", "Maximum Pax" },
            { "strMaxPaxRooms", "The number of guests is more than the rooms allow." },
            { "strMoveBooking", "Move Booking" },
            { "strNoName", "Please enter a name." },
            { "strNoOfAdults", "Please enter the number of guests." },
            { "strNotRemVen", "The venue could not be removed from the internet." },
            { "strNotSaveRate", "The rate could not be saved." },
            { "strPack", "Package" },
            { "strPackCopied", "The package was copied." },
            { "strPackNotFound", "The package was not found." },
            { "strPackageImp", "The package was imported." },
            { "strRate", "Rate" },
            { "strRateCopied", "The rate was copied." },
            { "strRateImp", "The rate was imported." },
            { "strRateNotFound", "The rate was not found." },
            { "strResDefRateTable", "The rate has no rate table for the product types of this month." },
            { "strResLockConf", "The rooms of this booking are locked by its conference." },
            { "strResLocked", "This reservation is locked and cannot be moved." },
            { "strRespPayment", "Please select who is responsible for payment." },
            { "strRestartServ", "Please restart the server." },
            { "strResult", "Result" },
            { "strResUpdateSucc", "The reservations were uploaded." },
            { "strSelDisContacts", "Please select the {0} of every contact." },
            { "strSelDisplay", "Please enter the {0}." },
            { "strSelectBookedBy", "Please select who booked the reservation." },
            { "strSelectRate", "Please select a rate for this reservation." },
            { "strSelectRate2", "Select Rate" },
            { "strSpecifyCrit", "Please specify the search criteria." },
            { "strVenInfoRem", "The venue was removed from the internet." },
        };

        public static string getValue(string pKey)
        {
            string lText;
            // The null test comes first because TryGetValue throws ArgumentNullException on a null
            // key, so null returns null. For example, "strRate" gives "Rate", while "Saved" is not
            // held and gives "Saved".
            if (pKey != null && mTexts.TryGetValue(pKey, out lText))
                return lText;
            return pKey;
        }

        /// <summary>
        /// Gives exactly what getValue gives for the same key.
        /// </summary>
        public static string GetStringValue(string pKey)
        {
            return getValue(pKey);
        }
    }
}
