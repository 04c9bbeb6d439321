/*
 * Converts a venue's settings for one channel, including its list of rate entries, between remote
 * LANREVO types and local types of the same names. The class-level Map overloads copy the scalar
 * fields in an object initializer. They then rebuild the Rates list element by element through the
 * nested struct's own Map overloads, calling the matching struct conversion once per rate. Both
 * directions return an object whose Rates list is non-null, and neither assigns to its argument.
 */
using System;
using System.Collections.Generic;

namespace BelraBex
{
    using LANREVO;

    /// <summary>
    /// Inside this class, an unqualified VenueChannelRatesStruct means the nested struct below,
    /// because nested types are found before names imported by a using directive. For that reason
    /// the remote struct always appears with its LANREVO prefix.
    /// </summary>
    public class SdlVenueChannel
    {
        /// <summary>
        /// The nested struct is a value type, so reading Rates[i] yields a copy. A statement such
        /// as Rates[i].RateName = x does not compile, and a change must be made on a copy that is
        /// then stored back into the list.
        /// </summary>
        [Serializable]
        public struct VenueChannelRatesStruct
        {
            /// <summary>
            /// These are plain public fields, not properties. A default struct has 0 for its IDs
            /// and null for its strings, and Map copies those defaults as they are.
            /// </summary>
            public int ChannelID;
            public int VenueID;
            public string RateName;
            public int RateNameID;
            public string RateCode;

            /// <summary>
            /// Copies all five fields by name with no checks. The outer Map that reads from a
            /// remote object calls this once for each rate entry.
            /// </summary>
            public static VenueChannelRatesStruct Map(LANREVO.VenueChannelRatesStruct pVenueChannelRatesStruct)
            {
                VenueChannelRatesStruct GarletorVenueChannelRatesStruct = new VenueChannelRatesStruct
                {
                    ChannelID = pVenueChannelRatesStruct.ChannelID,
                    RateCode = pVenueChannelRatesStruct.RateCode,
                    RateName = pVenueChannelRatesStruct.RateName,
                    RateNameID = pVenueChannelRatesStruct.RateNameID,
                    VenueID = pVenueChannelRatesStruct.VenueID
                };
                return GarletorVenueChannelRatesStruct;
            }

            /// <summary>
            /// Inside this class, the qualified parameter type is the same as the bare name.
            /// Overload resolution chooses this version whenever the argument is a local struct, as
            /// in the outer Map that builds a remote object.
            /// </summary>
            public static LANREVO.VenueChannelRatesStruct Map(SdlVenueChannel.VenueChannelRatesStruct pVenueChannelRatesStruct)
            {
                LANREVO.VenueChannelRatesStruct structChannel = new LANREVO.VenueChannelRatesStruct()
                {
                    ChannelID = pVenueChannelRatesStruct.ChannelID,
                    RateCode = pVenueChannelRatesStruct.RateCode,
                    RateName = pVenueChannelRatesStruct.RateName,
                    RateNameID = pVenueChannelRatesStruct.RateNameID,
                    VenueID = pVenueChannelRatesStruct.VenueID
                };
                return structChannel;
            }
        }

        public bool SaveComms { get; set; }
        public bool AcceptedContract { get; set; }
        public string FacebookPageID { get; set; }
        public int CompanyRateNameID { get; set; }
        public int RateNameID { get; set; }
        public int VenueID { get; set; }
        public int ChannelID { get; set; }
        public int IntegratorID { get; set; }
        /// <summary>
        /// CommissionPerc and DepositPerc are float, while CommAmount and CommMonthly are decimal.
        /// Map copies each into its counterpart without rounding or combining them.
        /// </summary>
        public float CommissionPerc { get; set; }
        public decimal CommAmount { get; set; }
        public decimal CommMonthly { get; set; }
        public float DepositPerc { get; set; }
        public string CurrencySymbol { get; set; }
        public string RateName { get; set; }
        public string CompanyRateName { get; set; }
        public string IncludedPriceText { get; set; }
        public string CompanyIncludedPriceText { get; set; }
        /// <summary>
        /// Rate slots 2 to 4 each repeat the first slot's name, included-price text, ID and
        /// specials flag, and each has a company variant. Map pairs every slot with its
        /// same-numbered counterpart.
        /// </summary>
        public bool SpecialsApply { get; set; }
        public bool SpecialsApply2 { get; set; }
        public bool SpecialsApply3 { get; set; }
        public bool SpecialsApply4 { get; set; }
        public string RateName2 { get; set; }
        public string IncludedPriceText2 { get; set; }
        public int RateNameID2 { get; set; }
        public string RateName3 { get; set; }
        public string IncludedPriceText3 { get; set; }
        public int RateNameID3 { get; set; }
        public string RateName4 { get; set; }
        public string IncludedPriceText4 { get; set; }
        public int RateNameID4 { get; set; }
        public string CompanyRateName2 { get; set; }
        public string CompanyIncludedPriceText2 { get; set; }
        public int CompanyRateNameID2 { get; set; }
        public string CompanyRateName3 { get; set; }
        public string CompanyIncludedPriceText3 { get; set; }
        public int CompanyRateNameID3 { get; set; }
        public string CompanyRateName4 { get; set; }
        public string CompanyIncludedPriceText4 { get; set; }
        public int CompanyRateNameID4 { get; set; }
        /// <summary>
        /// Rates has no initializer, so it is null on an object built with new. Objects produced by
        /// the first Map always carry a list.
        /// </summary>
        public List<VenueChannelRatesStruct> Rates { get; set; }

        public static SdlVenueChannel Map(LANREVO.SdlVenueChannel pVenueChannel)
        {
            SdlVenueChannel channel = new SdlVenueChannel
            {
                AcceptedContract = pVenueChannel.AcceptedContract,
                ChannelID = pVenueChannel.ChannelID,
                CommAmount = pVenueChannel.CommAmount,
                CommissionPerc = pVenueChannel.CommissionPerc,
                CommMonthly = pVenueChannel.CommMonthly,
                CompanyIncludedPriceText = pVenueChannel.CompanyIncludedPriceText,
                CompanyIncludedPriceText2 = pVenueChannel.CompanyIncludedPriceText2,
                CompanyIncludedPriceText3 = pVenueChannel.CompanyIncludedPriceText3,
                CompanyIncludedPriceText4 = pVenueChannel.CompanyIncludedPriceText4,
                CompanyRateName = pVenueChannel.CompanyRateName,
                CompanyRateName2 = pVenueChannel.CompanyRateName2,
                CompanyRateName3 = pVenueChannel.CompanyRateName3,
                CompanyRateName4 = pVenueChannel.CompanyRateName4,
                CompanyRateNameID = pVenueChannel.CompanyRateNameID,
                CompanyRateNameID2 = pVenueChannel.CompanyRateNameID2,
                CompanyRateNameID3 = pVenueChannel.CompanyRateNameID3,
                CompanyRateNameID4 = pVenueChannel.CompanyRateNameID4,
                CurrencySymbol = pVenueChannel.CurrencySymbol,
                DepositPerc = pVenueChannel.DepositPerc,
                FacebookPageID = pVenueChannel.FacebookPageID,
                IncludedPriceText = pVenueChannel.IncludedPriceText,
                IncludedPriceText2 = pVenueChannel.IncludedPriceText2,
                IncludedPriceText3 = pVenueChannel.IncludedPriceText3,
                IncludedPriceText4 = pVenueChannel.IncludedPriceText4,
                IntegratorID = pVenueChannel.IntegratorID,
                RateName = pVenueChannel.RateName,
                RateName2 = pVenueChannel.RateName2,
                RateName3 = pVenueChannel.RateName3,
                RateName4 = pVenueChannel.RateName4,
                RateNameID = pVenueChannel.RateNameID,
                RateNameID2 = pVenueChannel.RateNameID2,
                RateNameID3 = pVenueChannel.RateNameID3,
                RateNameID4 = pVenueChannel.RateNameID4,
                SaveComms = pVenueChannel.SaveComms,
                SpecialsApply = pVenueChannel.SpecialsApply,
                SpecialsApply2 = pVenueChannel.SpecialsApply2,
                SpecialsApply3 = pVenueChannel.SpecialsApply3,
                SpecialsApply4 = pVenueChannel.SpecialsApply4,
                VenueID = pVenueChannel.VenueID
            };
            // The list is created before the check, so the result never carries a null Rates, even
            // when the loop is skipped.
            channel.Rates = new List<VenueChannelRatesStruct>();
            // For example, a source list with 3 entries yields 3 converted structs, added in index
            // order 0, 1, 2, so the order of rates is kept. When the helper reports the list as
            // null or empty, the loop is skipped and Rates stays empty.
            if (!GarletorCache.ListIsNullOrEmpty(pVenueChannel.Rates))
            {
                for (int i = 0; i < pVenueChannel.Rates.Count; i++)
                {
                    // The element is a remote struct, so the first struct overload is chosen. If
                    // any conversion throws, the whole Map throws and returns nothing.
                    channel.Rates.Add(VenueChannelRatesStruct.Map(pVenueChannel.Rates[i]));
                }
            }
            return channel;
        }

        public static LANREVO.SdlVenueChannel Map(SdlVenueChannel pVenueChannel)
        {
            LANREVO.SdlVenueChannel channel = new LANREVO.SdlVenueChannel
            {
                AcceptedContract = pVenueChannel.AcceptedContract,
                ChannelID = pVenueChannel.ChannelID,
                CommAmount = pVenueChannel.CommAmount,
                CommissionPerc = pVenueChannel.CommissionPerc,
                CommMonthly = pVenueChannel.CommMonthly,
                CompanyIncludedPriceText = pVenueChannel.CompanyIncludedPriceText,
                CompanyIncludedPriceText2 = pVenueChannel.CompanyIncludedPriceText2,
                CompanyIncludedPriceText3 = pVenueChannel.CompanyIncludedPriceText3,
                CompanyIncludedPriceText4 = pVenueChannel.CompanyIncludedPriceText4,
                CompanyRateName = pVenueChannel.CompanyRateName,
                CompanyRateName2 = pVenueChannel.CompanyRateName2,
                CompanyRateName3 = pVenueChannel.CompanyRateName3,
                CompanyRateName4 = pVenueChannel.CompanyRateName4,
                CompanyRateNameID = pVenueChannel.CompanyRateNameID,
                CompanyRateNameID2 = pVenueChannel.CompanyRateNameID2,
                CompanyRateNameID3 = pVenueChannel.CompanyRateNameID3,
                CompanyRateNameID4 = pVenueChannel.CompanyRateNameID4,
                CurrencySymbol = pVenueChannel.CurrencySymbol,
                DepositPerc = pVenueChannel.DepositPerc,
                FacebookPageID = pVenueChannel.FacebookPageID,
                IncludedPriceText = pVenueChannel.IncludedPriceText,
                IncludedPriceText2 = pVenueChannel.IncludedPriceText2,
                IncludedPriceText3 = pVenueChannel.IncludedPriceText3,
                IncludedPriceText4 = pVenueChannel.IncludedPriceText4,
                IntegratorID = pVenueChannel.IntegratorID,
                RateName = pVenueChannel.RateName,
                RateName2 = pVenueChannel.RateName2,
                RateName3 = pVenueChannel.RateName3,
                RateName4 = pVenueChannel.RateName4,
                RateNameID = pVenueChannel.RateNameID,
                RateNameID2 = pVenueChannel.RateNameID2,
                RateNameID3 = pVenueChannel.RateNameID3,
                RateNameID4 = pVenueChannel.RateNameID4,
                SaveComms = pVenueChannel.SaveComms,
                SpecialsApply = pVenueChannel.SpecialsApply,
                SpecialsApply2 = pVenueChannel.SpecialsApply2,
                SpecialsApply3 = pVenueChannel.SpecialsApply3,
                SpecialsApply4 = pVenueChannel.SpecialsApply4,
                VenueID = pVenueChannel.VenueID
            };
            // A List of the remote struct type is assigned to the remote Rates property. As above,
            // it exists even when nothing is added to it.
            channel.Rates = new List<LANREVO.VenueChannelRatesStruct>();
            if (!GarletorCache.ListIsNullOrEmpty(pVenueChannel.Rates))
            {
                for (int i = 0; i < pVenueChannel.Rates.Count; i++)
                {
                    // Here the element is a local struct, so the second struct overload runs and
                    // converts it to the remote type.
                    channel.Rates.Add(VenueChannelRatesStruct.Map(pVenueChannel.Rates[i]));
                }
            }
            return channel;
        }
    }
}
