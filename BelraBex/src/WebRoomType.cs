using System;
using System.Collections.Generic;
using LANREVO;

namespace BelraBex
{
    /**
     * This is the class used by web and the integration team
     * */
    public class WebRoomType
    {
        #region properties

        /// <summary>
        /// Unique Id
        /// </summary>
        public int ChannelPropertyID { get; set; }

        /// <summary>
        /// Magic ID used by Booking.com to link room to rate
        /// </summary>
        public string BookingComRoomCode { get; set; }

        public int BookingComRoomTypeID { get; set; }

        public string BookingComName { get; set; }

        /// <summary>
        /// Magic ID used by Booking.com to link room to rate
        /// </summary>
        public string BookingComRate1Code { get; set; }

        /// <summary>
        /// Magic ID used by Booking.com to link room to rate
        /// </summary>
        public string BookingComRate2Code { get; set; }

        /// <summary>
        /// Magic ID used by Booking.com to link room to rate
        /// </summary>
        public string BookingComRate3Code { get; set; }

        public int RoomCount { get; set; }

        public int RoomTypeID { get; set; }

        public int DisplaySequence { get; set; }

        public bool ShowCRS { get; set; }

        public bool ShowWebsite { get; set; }

        public bool ShowIntegrator { get; set; }

        public List<int> ImagesLoaded { get; set; }

        public bool AlwaysVisible { get; set; }

        public string DisplayTime { get; set; }

        

        


        public string ProductTypeDescription { get; set; }

        public int MaxPax { get; set; }

        public int MaxPaxAdults { get; set; }

        public int MaxPaxChild1 { get; set; }

        public int MaxPaxChild2 { get; set; }

        public int MaxPaxChild3 { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string eResRoomCode { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string eResRate1Code { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string eResRate2Code { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string eResRate3Code { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string AgodaRoomCode { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string AgodaRate1Code { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string AgodaRate2Code { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string AgodaRate3Code { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string SabreRoomCode { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string MyAllocatorRoomCode { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string HostelWorldRoomCode { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string In1RoomCode { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string StaahRoomCode { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string SiteMinderRoomCode { get; set; }

        /// <summary>
        /// Magic ID used by Site Minder to link room to rate
        /// </summary>
        public string SiteMinderRate1Code { get; set; }

        /// <summary>
        /// Magic ID used by Site Minder to link room to rate
        /// </summary>
        public string SiteMinderRate2Code { get; set; }

        /// <summary>
        /// Magic ID used by Site Minder to link room to rate
        /// </summary>
        public string SiteMinderRate3Code { get; set; }

        /// <summary>
        /// Magic ID used to link room to rate
        /// </summary>
        public string NBridgeRoomCode { get; set; }

        /// <summary>
        /// Magic ID used by Expedia, EPS and Expedia Central
        /// </summary>
        public string ExpediaRoomCode { get; set; }


        /// <summary>
        /// Magic ID used by Expedia, EPS and Expedia Central
        /// </summary>
        public string ExpediaRate1Code { get; set; }

        /// <summary>
        /// Magic ID used by Expedia, EPS and Expedia Central
        /// </summary>
        public string ExpediaRate2Code { get; set; }

        /// <summary>
        /// Magic ID used by Expedia, EPS and Expedia Central
        /// </summary>
        public string ExpediaRate3Code { get; set; }


        /// <summary>
        /// Magic ID used by Tripadvisor
        /// </summary>
        public string TripAdvisorRoomCode { get; set; }

        /// <summary>
        /// Magic ID used by Tripadvisor
        /// </summary>
        public string TripAdvisorRate1Code { get; set; }

        /// <summary>
        /// Magic ID used by Tripadvisor
        /// </summary>
        public string TripAdvisorRate2Code { get; set; }

        /// <summary>
        /// Magic ID used by Tripadvisor
        /// </summary>
        public string TripAdvisorRate3Code { get; set; }

        /// <summary>
        /// Magic ID used by Agoda
        /// </summary>
        public string AgodaHotelCode { get; set; }

        /// <summary>
        /// Magic ID used to link room to product type
        /// </summary>
        public string SabreHotelCode { get; set; }

        /// <summary>
        /// Magic ID used to link room to product type
        /// </summary>
        public string MyAllocatorHotelCode { get; set; }

        /// <summary>
        /// Magic ID used to link room to product type
        /// </summary>
        public string HostelWorldHotelCode { get; set; }

        /// <summary>
        /// Magic ID used to link room to product type
        /// </summary>
        public string BookingComHotelCode { get; set; }

        /// <summary>
        /// Magic ID used to link room to product type
        /// </summary>
        public string eResHotelCode { get; set; }

        /// <summary>
        /// Magic ID used by Expedia Europe (EPS)
        /// </summary>
        public string ExpediaHotelCode { get; set; }

        /// <summary>
        /// Magic ID used by In1
        /// </summary>
        public string In1HotelCode { get; set; }

        /// <summary>
        /// Magic ID used by NBridge
        /// </summary>
        public string NBridgeHotelCode { get; set; }

        /// <summary>
        /// Magic ID used by SiteMinder
        /// </summary>
        public string SiteMinderHotelCode { get; set; }

        /// <summary>
        /// Magic ID used by Staah
        /// </summary>
        public string StaahHotelCode { get; set; }

        /// <summary>
        /// Magic ID used to link room to product type
        /// </summary>
        public string TripAdvisorHotelCode { get; set; }

        public int ProductTypeID { get; set; }

        public int VenueID { get; set; }
            


        public string ProductTypeName { get; set; }

        public string ChildPolicy { get; set; }
        public List<RoomTypeFacility> Facilities { get; set; }
        public List<RoomTypeBedSetup> BedSetups { get; set; }

        public string VideoLink { get; set; }




        /// <summary>
        /// Is the room smoking?
        /// </summary>
        public bool Smoking { get; set; }

        /// <summary>
        /// The room's size given in meters squared.
        /// </summary>
        public double FloorSize { get; set; }

        #endregion

        /// <summary>
        /// Builds the web and integration view of a room type from the booking system's record. The
        /// parameter must not be null, since its members are read directly.
        /// </summary>
        public static WebRoomType Map(SdlRoomType pRoomType)
        {
            // Every scalar and code field is copied one to one with no conversion or defaulting,
            // so a null code on the source stays null here. When a field is added to either type,
            // it must be added to both Map methods or it is silently dropped in one direction.
            WebRoomType retVal = new WebRoomType
            {
                AgodaHotelCode = pRoomType.AgodaHotelCode,
                AgodaRate1Code = pRoomType.AgodaRate1Code,
                AgodaRate2Code = pRoomType.AgodaRate2Code,
                AgodaRate3Code = pRoomType.AgodaRate3Code,
                AgodaRoomCode = pRoomType.AgodaRoomCode,
                AlwaysVisible = pRoomType.AlwaysVisible,
                BookingComHotelCode = pRoomType.BookingComHotelCode,
                BookingComName = pRoomType.BookingComName,
                BookingComRate1Code = pRoomType.BookingComRate1Code,
                BookingComRate2Code = pRoomType.BookingComRate2Code,
                BookingComRate3Code = pRoomType.BookingComRate3Code,
                BookingComRoomCode = pRoomType.BookingComRoomCode,
                BookingComRoomTypeID = pRoomType.BookingComRoomTypeID,
                ChannelPropertyID = pRoomType.ChannelPropertyID,
                ChildPolicy = pRoomType.ChildPolicy,
                DisplaySequence = pRoomType.DisplaySequence,
                DisplayTime = pRoomType.DisplayTime,
                eResHotelCode = pRoomType.eResHotelCode,
                eResRate1Code = pRoomType.eResRate1Code,
                eResRate2Code = pRoomType.eResRate2Code,
                eResRate3Code = pRoomType.eResRate3Code,
                eResRoomCode = pRoomType.eResRoomCode,
                ExpediaHotelCode = pRoomType.ExpediaHotelCode,
                ExpediaRate1Code = pRoomType.ExpediaRate1Code,
                ExpediaRate2Code = pRoomType.ExpediaRate2Code,
                ExpediaRate3Code = pRoomType.ExpediaRate3Code,
                ExpediaRoomCode = pRoomType.ExpediaRoomCode,
                FloorSize = pRoomType.FloorSize,
                HostelWorldHotelCode = pRoomType.HostelWorldHotelCode,
                HostelWorldRoomCode = pRoomType.HostelWorldRoomCode,
                ImagesLoaded = pRoomType.ImagesLoaded,
                In1HotelCode = pRoomType.In1HotelCode,
                In1RoomCode = pRoomType.In1RoomCode,
                MaxPax = pRoomType.MaxPax,
                MaxPaxAdults = pRoomType.MaxPaxAdults,
                MaxPaxChild1 = pRoomType.MaxPaxChild1,
                MaxPaxChild2 = pRoomType.MaxPaxChild2,
                MaxPaxChild3 = pRoomType.MaxPaxChild3,
                MyAllocatorHotelCode = pRoomType.MyAllocatorHotelCode,
                MyAllocatorRoomCode = pRoomType.MyAllocatorRoomCode,
                NBridgeHotelCode = pRoomType.NBridgeHotelCode,
                NBridgeRoomCode = pRoomType.NBridgeRoomCode,
                ProductTypeDescription = pRoomType.ProductTypeDescription,
                ProductTypeID = pRoomType.ProductTypeID,
                ProductTypeName = pRoomType.ProductTypeName,
                RoomCount = pRoomType.RoomCount,
                RoomTypeID = pRoomType.RoomTypeID,
                SabreHotelCode = pRoomType.SabreHotelCode,
                SabreRoomCode = pRoomType.SabreRoomCode,
                ShowCRS = pRoomType.ShowCRS,
                ShowIntegrator = pRoomType.ShowIntegrator,
                ShowWebsite = pRoomType.ShowWebsite,
                SiteMinderHotelCode = pRoomType.SiteMinderHotelCode,
                SiteMinderRate1Code = pRoomType.SiteMinderRate1Code,
                SiteMinderRate2Code = pRoomType.SiteMinderRate2Code,
                SiteMinderRate3Code = pRoomType.SiteMinderRate3Code,
                SiteMinderRoomCode = pRoomType.SiteMinderRoomCode,
                Smoking = pRoomType.Smoking,
                StaahHotelCode = pRoomType.StaahHotelCode,
                StaahRoomCode = pRoomType.StaahRoomCode,
                TripAdvisorHotelCode = pRoomType.TripAdvisorHotelCode,
                TripAdvisorRate1Code = pRoomType.TripAdvisorRate1Code,
                TripAdvisorRate2Code = pRoomType.TripAdvisorRate2Code,
                TripAdvisorRate3Code = pRoomType.TripAdvisorRate3Code,
                TripAdvisorRoomCode = pRoomType.TripAdvisorRoomCode,
                VenueID = pRoomType.VenueID,
                VideoLink = pRoomType.VideoLink
            };
            // BedSetups is always replaced with a new list, so the result never carries a null
            // list even when the source is null or empty; callers may iterate it without a null
            // check.
            retVal.BedSetups = new List<RoomTypeBedSetup>();
            // A null or empty source list leaves the new list empty rather than null, which keeps
            // the web object consistent for serialization and display.
            if (!SdlCache.ListIsNullOrEmpty<SdlRoomType.RoomTypeBedSetup>(pRoomType.BedSetups))
            {
                for (int i = 0; i < pRoomType.BedSetups.Count; i++)
                {
                    // Each bed setup is copied field by field into a separate struct, so the
                    // result holds values, not references to the source entries; the source order
                    // is kept.
                    retVal.BedSetups.Add(RoomTypeBedSetup.Map(pRoomType.BedSetups[i]));
                }
            }

            // Facilities follows the same rule as BedSetups: always a new list, empty when the
            // source list is null or empty.
            retVal.Facilities = new List<RoomTypeFacility>();
            if (!SdlCache.ListIsNullOrEmpty<SdlRoomType.RoomTypeFacility>(pRoomType.Facilities))
            {
                for (int i = 0; i < pRoomType.Facilities.Count; i++)
                {
                    retVal.Facilities.Add(RoomTypeFacility.Map(pRoomType.Facilities[i]));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reverse of the mapping above, building the booking system's record from the web object.
        /// It must stay field for field in step with the other Map so that a round trip keeps every
        /// value.
        /// </summary>
        public static SdlRoomType Map(WebRoomType pRoomType)
        {
            SdlRoomType retVal = new SdlRoomType
            {
                AgodaHotelCode = pRoomType.AgodaHotelCode,
                AgodaRate1Code = pRoomType.AgodaRate1Code,
                AgodaRate2Code = pRoomType.AgodaRate2Code,
                AgodaRate3Code = pRoomType.AgodaRate3Code,
                AgodaRoomCode = pRoomType.AgodaRoomCode,
                AlwaysVisible = pRoomType.AlwaysVisible,
                BookingComHotelCode = pRoomType.BookingComHotelCode,
                BookingComName = pRoomType.BookingComName,
                BookingComRate1Code = pRoomType.BookingComRate1Code,
                BookingComRate2Code = pRoomType.BookingComRate2Code,
                BookingComRate3Code = pRoomType.BookingComRate3Code,
                BookingComRoomCode = pRoomType.BookingComRoomCode,
                BookingComRoomTypeID = pRoomType.BookingComRoomTypeID,
                ChannelPropertyID = pRoomType.ChannelPropertyID,
                ChildPolicy = pRoomType.ChildPolicy,
                DisplaySequence = pRoomType.DisplaySequence,
                DisplayTime = pRoomType.DisplayTime,
                eResHotelCode = pRoomType.eResHotelCode,
                eResRate1Code = pRoomType.eResRate1Code,
                eResRate2Code = pRoomType.eResRate2Code,
                eResRate3Code = pRoomType.eResRate3Code,
                eResRoomCode = pRoomType.eResRoomCode,
                ExpediaHotelCode = pRoomType.ExpediaHotelCode,
                ExpediaRate1Code = pRoomType.ExpediaRate1Code,
                ExpediaRate2Code = pRoomType.ExpediaRate2Code,
                ExpediaRate3Code = pRoomType.ExpediaRate3Code,
                ExpediaRoomCode = pRoomType.ExpediaRoomCode,
                FloorSize = pRoomType.FloorSize,
                HostelWorldHotelCode = pRoomType.HostelWorldHotelCode,
                HostelWorldRoomCode = pRoomType.HostelWorldRoomCode,
                ImagesLoaded = pRoomType.ImagesLoaded,
                In1HotelCode = pRoomType.In1HotelCode,
                In1RoomCode = pRoomType.In1RoomCode,
                MaxPax = pRoomType.MaxPax,
                MaxPaxAdults = pRoomType.MaxPaxAdults,
                MaxPaxChild1 = pRoomType.MaxPaxChild1,
                MaxPaxChild2 = pRoomType.MaxPaxChild2,
                MaxPaxChild3 = pRoomType.MaxPaxChild3,
                MyAllocatorHotelCode = pRoomType.MyAllocatorHotelCode,
                MyAllocatorRoomCode = pRoomType.MyAllocatorRoomCode,
                NBridgeHotelCode = pRoomType.NBridgeHotelCode,
                NBridgeRoomCode = pRoomType.NBridgeRoomCode,
                ProductTypeDescription = pRoomType.ProductTypeDescription,
                ProductTypeID = pRoomType.ProductTypeID,
                ProductTypeName = pRoomType.ProductTypeName,
                RoomCount = pRoomType.RoomCount,
                RoomTypeID = pRoomType.RoomTypeID,
                SabreHotelCode = pRoomType.SabreHotelCode,
                SabreRoomCode = pRoomType.SabreRoomCode,
                ShowCRS = pRoomType.ShowCRS,
                ShowIntegrator = pRoomType.ShowIntegrator,
                ShowWebsite = pRoomType.ShowWebsite,
                SiteMinderHotelCode = pRoomType.SiteMinderHotelCode,
                SiteMinderRate1Code = pRoomType.SiteMinderRate1Code,
                SiteMinderRate2Code = pRoomType.SiteMinderRate2Code,
                SiteMinderRate3Code = pRoomType.SiteMinderRate3Code,
                SiteMinderRoomCode = pRoomType.SiteMinderRoomCode,
                Smoking = pRoomType.Smoking,
                StaahHotelCode = pRoomType.StaahHotelCode,
                StaahRoomCode = pRoomType.StaahRoomCode,
                TripAdvisorHotelCode = pRoomType.TripAdvisorHotelCode,
                TripAdvisorRate1Code = pRoomType.TripAdvisorRate1Code,
                TripAdvisorRate2Code = pRoomType.TripAdvisorRate2Code,
                TripAdvisorRate3Code = pRoomType.TripAdvisorRate3Code,
                TripAdvisorRoomCode = pRoomType.TripAdvisorRoomCode,
                VenueID = pRoomType.VenueID,
                VideoLink = pRoomType.VideoLink
            };
            // The booking system record always gets a fresh bed setup list, empty when the web
            // object has none, so a null list from a web or partner caller becomes an empty one.
            retVal.BedSetups = new List<SdlRoomType.RoomTypeBedSetup>();
            if (!SdlCache.ListIsNullOrEmpty<RoomTypeBedSetup>(pRoomType.BedSetups))
            {
                for (int i = 0; i < pRoomType.BedSetups.Count; i++)
                {
                    retVal.BedSetups.Add(RoomTypeBedSetup.Map(pRoomType.BedSetups[i]));
                }
            }

            // Facilities likewise always comes back as a new list, empty when the web object's
            // list is null or empty.
            retVal.Facilities = new List<SdlRoomType.RoomTypeFacility>();
            if (!SdlCache.ListIsNullOrEmpty<RoomTypeFacility>(pRoomType.Facilities))
            {
                for (int i = 0; i < pRoomType.Facilities.Count; i++)
                {
                    retVal.Facilities.Add(RoomTypeFacility.Map(pRoomType.Facilities[i]));
                }
            }

            return retVal;
        }


        /// <summary>
        /// Value type marked serializable so it can be sent to the web and partners; copying it
        /// copies all four fields.
        /// </summary>
        [Serializable()]
        public struct RoomTypeFacility
        {
            public int BookingComFacilityID;
            public int TripAdvisorFacilityID;
            public int RoomTypeFacilityID;
            public string Description;

            /// <summary>
            /// Maps one facility from the booking system's form; both partner facility IDs and the
            /// description pass through unchanged.
            /// </summary>
            public static RoomTypeFacility Map(SdlRoomType.RoomTypeFacility pRoomTypeFacility)
            {
                return new RoomTypeFacility
                {
                    BookingComFacilityID = pRoomTypeFacility.BookingComFacilityID,
                    Description = pRoomTypeFacility.Description,
                    RoomTypeFacilityID = pRoomTypeFacility.RoomTypeFacilityID,
                    TripAdvisorFacilityID = pRoomTypeFacility.TripAdvisorFacilityID
                };
            }
            /// <summary>
            /// Reverse of the facility mapping; both Map overloads must list the same fields.
            /// </summary>
            public static SdlRoomType.RoomTypeFacility Map(RoomTypeFacility pRoomTypeFacility)
            {
                return new SdlRoomType.RoomTypeFacility
                {
                    BookingComFacilityID = pRoomTypeFacility.BookingComFacilityID,
                    Description = pRoomTypeFacility.Description,
                    RoomTypeFacilityID = pRoomTypeFacility.RoomTypeFacilityID,
                    TripAdvisorFacilityID = pRoomTypeFacility.TripAdvisorFacilityID
                };
            }
        }
        /// <summary>
        /// One bed arrangement inside a room type, as a serializable value type. Quantity and Pax
        /// are copied as they stand, with no range checks.
        /// </summary>
        [Serializable()]
        public struct RoomTypeBedSetup
        {
            public int BedSetupID;
            public int VenueID;
            public int ProductTypeID;
            public string Description;
            public int Quantity;
            public int Pax;
            public string SubRoomNo;
            public string SubRoomType;
            public bool PrivateBathroom;

            /// <summary>
            /// Copies all nine fields from the booking system's bed setup; SubRoomNo and
            /// SubRoomType stay strings and may be null.
            /// </summary>
            public static RoomTypeBedSetup Map(SdlRoomType.RoomTypeBedSetup pRoomTypeBedSetup)
            {
                return new RoomTypeBedSetup
                {
                    BedSetupID = pRoomTypeBedSetup.BedSetupID,
                    Description = pRoomTypeBedSetup.Description,
                    Pax = pRoomTypeBedSetup.Pax,
                    PrivateBathroom = pRoomTypeBedSetup.PrivateBathroom,
                    ProductTypeID = pRoomTypeBedSetup.ProductTypeID,
                    Quantity = pRoomTypeBedSetup.Quantity,
                    SubRoomNo = pRoomTypeBedSetup.SubRoomNo,
                    SubRoomType = pRoomTypeBedSetup.SubRoomType,
                    VenueID = pRoomTypeBedSetup.VenueID
                };
            }

            /// <summary>
            /// Reverse of the bed setup mapping; keep its field list the same as the one above.
            /// </summary>
            public static SdlRoomType.RoomTypeBedSetup Map(RoomTypeBedSetup pRoomTypeBedSetup)
            {
                return new SdlRoomType.RoomTypeBedSetup
                {
                    BedSetupID = pRoomTypeBedSetup.BedSetupID,
                    Description = pRoomTypeBedSetup.Description,
                    Pax = pRoomTypeBedSetup.Pax,
                    PrivateBathroom = pRoomTypeBedSetup.PrivateBathroom,
                    ProductTypeID = pRoomTypeBedSetup.ProductTypeID,
                    Quantity = pRoomTypeBedSetup.Quantity,
                    SubRoomNo = pRoomTypeBedSetup.SubRoomNo,
                    SubRoomType = pRoomTypeBedSetup.SubRoomType,
                    VenueID = pRoomTypeBedSetup.VenueID
                };
            }
        }

        /// <summary>
        /// Cancellation and meal plan terms for one rate of a product type at a venue. The cancel
        /// values are kept as free strings and are not parsed here.
        /// </summary>
        [Serializable()]
        public struct PolicySetup
        {
            public int PolicySetupID;
            public int VenueID;
            public int ProductTypeID;
            public int RateNameID;
            public string CancelChargeBefore;
            public string CancelUntil;
            public string CancelChargeAfter;
            public string MealPlan;

            /// <summary>
            /// Copies a policy from the booking system's form with no change to its strings.
            /// </summary>
            public static PolicySetup Map(SdlRoomType.PolicySetup pPolicySetup)
            {
                return new PolicySetup
                {
                    CancelChargeAfter = pPolicySetup.CancelChargeAfter,
                    CancelChargeBefore = pPolicySetup.CancelChargeBefore,
                    CancelUntil = pPolicySetup.CancelUntil,
                    MealPlan = pPolicySetup.MealPlan,
                    PolicySetupID = pPolicySetup.PolicySetupID,
                    ProductTypeID = pPolicySetup.ProductTypeID,
                    RateNameID = pPolicySetup.RateNameID,
                    VenueID = pPolicySetup.VenueID
                };
            }

            /// <summary>
            /// Reverse of the policy mapping; a new field must be added to both overloads.
            /// </summary>
            public static SdlRoomType.PolicySetup Map(PolicySetup pPolicySetup)
            {
                return new SdlRoomType.PolicySetup
                {
                    CancelChargeAfter = pPolicySetup.CancelChargeAfter,
                    CancelChargeBefore = pPolicySetup.CancelChargeBefore,
                    CancelUntil = pPolicySetup.CancelUntil,
                    MealPlan = pPolicySetup.MealPlan,
                    PolicySetupID = pPolicySetup.PolicySetupID,
                    ProductTypeID = pPolicySetup.ProductTypeID,
                    RateNameID = pPolicySetup.RateNameID,
                    VenueID = pPolicySetup.VenueID
                };
            }
        }

        /// <summary>
        /// Four image tag slots, each with its own main image flag; neither Map method reads or
        /// sets this struct.
        /// </summary>
        [Serializable()]
        public struct BDCImageTags
        {
            public int Image1TagID;
            public int Image2TagID;
            public int Image3TagID;
            public int Image4TagID;
            public bool IsMain1;
            public bool IsMain2;
            public bool IsMain3;
            public bool IsMain4;
        }
    }
}
