/*
 * Keeps a venue's local property-management data in step with a remote web service reached through
 * GarletorCache.PMS2WEB, for each of the venue's sales channels. Every exchange is a
 * BinaryFormatter byte array. Downloads are read back through LANREVO.ServiceDataBinder into
 * LANREVO types and then mapped to local structs. Uploads build LANREVO objects from cached local
 * products, rates, images and venue records. Nested helper classes bind to one venue and channel:
 * one for venue details, one for rooms and one for rates, plus a static group for a channel's
 * own-site content and BookingCom. The outer static methods create a helper for each call and
 * forward to it, so no state outlives a call. Errors are either logged and rethrown wrapped, or
 * logged and turned into false or a ResponseStruct message, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using SBase;
using LANREVO;
using static BelraBex.Structs;

namespace BelraBex
{
    /// <summary>
    /// Outer class that holds the nested helpers and the static entry points. It keeps no fields of
    /// its own, so each static call builds whatever helper it needs from its arguments, and that
    /// helper downloads fresh channel data from the service.
    /// </summary>
    public class ChannelManagement
    {
        #region Structs

        /// <summary>
        /// Rate entry built by GetVenueChannelsRates. RateNameID and Channels come from the
        /// caller's "ID-text" strings, and the remaining fields are copied from the matching
        /// SdhRateNames row. An entry whose ID matches no row keeps default values for those
        /// fields.
        /// </summary>
        public struct Rates
        {
            public int RateNameID;
            /// <summary>
            /// True when this rate's ID is one of the IDs held in the active venue's
            /// CalendarDisplay setting.
            /// </summary>
            public bool Display;
            public string RateName;
            public string RateDescription;
            public DateTime LastDate;
            public bool IsPackage;
            /// <summary>
            /// Trimmed text after the first '-' in the source string. It is stored as given and is
            /// not parsed here.
            /// </summary>
            public string Channels;
        }

        /// <summary>
        /// Flat copy of one web room type, returned by GetInternetRoomTypeDetails. BedSetups and
        /// Facilities hold the same list references the downloaded room type carried, so changes to
        /// them are visible through both.
        /// </summary>
        public struct InternetRoomTypeDetails
        {
            public int ProductTypeID;
            public string Name;
            public string Description;
            public string ChildPolicy;
            public double FloorSize;
            public bool Smoking;
            public int BookingComRoomTypeID;
            public List<LANREVO.SdlRoomType.RoomTypeBedSetup> BedSetups;
            public List<LANREVO.SdlRoomType.RoomTypeFacility> Facilities;

        }

        /// <summary>
        /// Venue-level operations bound to one venue ID: rate lookups, venue detail upload, venue
        /// channel commission settings, reservation resend and removal of the venue from the
        /// service.
        /// </summary>
        public class ChannelManagementVenue
        {
            /// <summary>
            /// Venue that the channel upload, reservation and removal calls act on.
            /// GetVenueChannelsRates and UploadVenueDetails take their venue from the cache and
            /// from pVenue instead.
            /// </summary>
            private int mVenueID;
            private int mChannelID;

            public ChannelManagementVenue(int pVenueID, int pChannelID)
            {
                mVenueID = pVenueID;
                mChannelID = pChannelID;
            }

            /// <summary>
            /// Turns strings of the form "ID-text" into Rates entries enriched from the rate-name
            /// table. For example, "7-A,B" splits on '-' into "7" and "A,B", giving RateNameID 7
            /// and Channels "A,B". An entry with a non-numeric or non-positive ID, or with no '-',
            /// is dropped. Null or empty input returns an empty list before any cache or database
            /// read. Any later failure is logged and rethrown wrapped with the original as
            /// InnerException.
            /// </summary>
            public List<Rates> GetVenueChannelsRates(string[] pRates)
            {
                try
                {
                    if (pRates == null || pRates.Length == 0)
                        return new List<Rates>();

                    var xRetVal = new List<Rates>();
                    for (int i = 0; i < pRates.Length; i++)
                    {
                        // Only the first two pieces are used, so text after a second '-' is
                        // ignored: "7-A-B" gives Channels "A".
                        var xStrings = pRates[i].Split('-');
                        // The checks short-circuit, so xRateID is read only after a successful
                        // parse. Zero and negative IDs are rejected, which means every kept entry
                        // has a positive ID.
                        if (xStrings != null && xStrings.Length > 1 && int.TryParse(xStrings[0], out var xRateID) && xRateID > 0 &&
                            xStrings[1] != null)
                        {
                            var xChannelRate = new Rates {RateNameID = xRateID, Channels = xStrings[1].Trim()};
                            xRetVal.Add(xChannelRate);
                        }
                    }

                    // CalendarDisplay is a comma-separated ID list. The fixed two-slot array
                    // matches the at-most-two IDs that UpdateCalendarDisplayRates writes. A slot
                    // whose text fails to parse stays 0.
                    var xDisplays = GarletorCache.ActiveVenueFromDB.CalendarDisplay.Split(',');
                    var xCalendarDisplay = new int[2];
                    if (xDisplays != null && xDisplays.Length > 0)
                    {
                        for (int i = 0; i < xDisplays.Length; i++)
                        {
                            int.TryParse(xDisplays[i], out xCalendarDisplay[i]);
                        }
                    }

                    // Rate names are loaded once and each entry is matched against them. Rates is
                    // a struct, so each match edits the copy in xTemp and writes it back into the
                    // list at index i; without that write-back the enrichment would be lost.
                    var xRateNames = SdhRateNames.LoadAll(false);
                    for (int i = 0; i < xRetVal.Count; i++)
                    {
                        var xTemp = xRetVal[i];
                        for (int j = 0; j < xRateNames.Count; j++)
                        {
                            if (xRetVal[i].RateNameID == xRateNames[j].RateNameID)
                            {
                                bool xDisplay = false;
                                // Display becomes true when either calendar slot equals this rate
                                // ID. Slots left at 0 never match, because only positive IDs reach
                                // this point.
                                for (int k = 0; k < xCalendarDisplay.Length; k++)
                                {
                                    if (xCalendarDisplay[k] == xRateNames[j].RateNameID)
                                        xDisplay = true;
                                }

                                xTemp.Display = xDisplay;
                                xTemp.RateName = xRateNames[j].Name;
                                xTemp.RateDescription = xRateNames[j].Description;
                                xTemp.LastDate = xRateNames[j].LastDate;
                                xTemp.IsPackage = xRateNames[j].IsPackage;
                                xRetVal[i] = xTemp;
                            }
                        }
                    }

                    return xRetVal;
                }
                catch (Exception ex)
                {
                    // Failures are logged, then rethrown with a fixed message. The original
                    // exception is kept as InnerException for the caller.
                    Utils.WriteLog(ex);
                    throw new Exception("Could not Get Venue Channels Rates", ex);
                }
            }

            /// <summary>
            /// Pushes the local venue record to the service as a LANREVO.SdlVenue, then sends the
            /// logo image on its own. It first downloads the service's current copy, so fields this
            /// method never sets keep their remote values. It then overwrites the rest from pVenue
            /// and the caches, uploads, and marks the local venue CRS-active on success. The
            /// ResponseStruct carries the message of the last check that failed. Exceptions are
            /// logged and rethrown.
            /// </summary>
            public ResponseStruct UploadVenueDetails(GarletorVenueInfo pVenue, int pActiveUserID)
            {
                var xRetVal = new ResponseStruct();
                try
                {
                    var xStream = new MemoryStream();

                    bool xOK = true;
                    // Room count sent to the service: the active, non-hidden accommodation
                    // products in the cache. A null product cache leaves it at 0.
                    int xRooms = 0;
                    var xPMSProds = GarletorCache.Products;
                    if (xPMSProds != null)
                    {
                        foreach (var xPMSProd in xPMSProds)
                        {
                            if (xPMSProd.IsActive && !xPMSProd.IsHidden && GarletorCache.IsAccommodation(xPMSProd.ProductID))
                                xRooms++;
                        }
                    }

                    var xGetData = new byte[] { };
                    GarletorImage xImage;
                    var xVenue = new LANREVO.SdlVenue();

                    // If the download returns false, xVenue stays a fresh SdlVenue, so only the
                    // fields assigned below are filled in the upload.
                    if (GarletorCache.PMS2WEB.DownloadVenue(pVenue.VenueID, out xGetData))
                    {
                        using (xStream = new MemoryStream(xGetData))
                        {
                            // Downloads are always read through ServiceDataBinder, the
                            // serialization binder that resolves the type names in the stream to
                            // local types. Uploads in this file use a plain formatter.
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xVenue = (LANREVO.SdlVenue)xBinaryFormatter.Deserialize(xStream);
                        }
                    }

                    // VenueID, room count and name come first. Most assignments that follow copy
                    // venue fields one to one, with a few renamed: for example, AdminCell comes
                    // from TelAfterHours and AdminTell from TelBusiness.
                    xVenue.VenueID = pVenue.VenueID;
                    xVenue.Rooms = xRooms;
                    xVenue.Name = pVenue.Name;
                    // Group names, technical contact fields and commission values are blanked or
                    // zeroed on every upload. This overrides whatever the downloaded copy held.
                    xVenue.Groupname1 = "";
                    xVenue.Groupname2 = "";
                    xVenue.Groupname3 = "";
                    xVenue.PostalAddress = pVenue.AddressPostalAddress;
                    xVenue.PostalProv = pVenue.AddressPostalProv;
                    xVenue.PostalCode = pVenue.AddressPostalCode;
                    xVenue.PostalCity = pVenue.AddressPostalCity;
                    xVenue.PostalCountryID = pVenue.AddressPostalCntryID;
                    xVenue.PhysicalAddress = pVenue.AddressWorkAddress;
                    xVenue.PhysicalProv = pVenue.AddressWorkProv;
                    xVenue.PhysicalCode = pVenue.AddressWorkCode;
                    xVenue.PhysicalCity = pVenue.AddressWorkCity;
                    xVenue.PhysicalCountryID = pVenue.AddressWorkCntryID;
                    xVenue.AdminLastname = pVenue.AdminLastName;
                    xVenue.Child1Text = pVenue.Child1Text;
                    xVenue.Child2Text = pVenue.Child2Text;
                    xVenue.Child3Text = pVenue.Child3Text;
                    xVenue.TechicalLastname = "";
                    xVenue.TechicalFirstname = "";
                    xVenue.TechicalCell = "";
                    xVenue.TechicalTell = "";
                    xVenue.TechicalFax = "";
                    xVenue.TechicalEmail = "";
                    xVenue.CommPerc = 0;
                    xVenue.CommAmount = 0;
                    xVenue.CommMontlyAmount = 0;
                    xVenue.CommCurrency = 0;
                    xVenue.CommAuthorised = 0;
                    xVenue.Location = new System.Collections.ArrayList(pVenue.Location);
                    xVenue.VenueType = pVenue.VenueType;
                    xVenue.SinglesFrom = pVenue.SinglesFrom;
                    xVenue.DormsFrom = pVenue.DormsFrom;
                    xVenue.SharingFrom = pVenue.SharingFrom;
                    xVenue.StarGrading = pVenue.StarGrading;
                    // Tax is switched on only when the venue has a VAT registration number. The
                    // percentage then comes from the default tax entry. Any failure reading it is
                    // swallowed, which leaves whatever TaxPercentage the downloaded copy had.
                    xVenue.UseTax = (!string.IsNullOrEmpty(pVenue.VATRegNo)) ? true : false;
                    if (xVenue.UseTax)
                    {
                        try
                        {
                            xVenue.TaxPercentage = (float)GarletorCache.GetTaxInfo(GarletorCache.GetDefaultTaxID()).mPercentage;
                        }
                        catch { }
                    }
                    xVenue.AdminFirstname = pVenue.AdminFirstName;
                    xVenue.AdminCell = pVenue.TelAfterHours;
                    xVenue.AdminTell = pVenue.TelBusiness;
                    xVenue.AdminFax = pVenue.TelFax;
                    xVenue.AdminEmail = pVenue.EmailManager;
                    xVenue.Website = pVenue.WebSite;
                    xVenue.ChildPolicy = pVenue.ChildPolicy;
                    xVenue.MaxGuests = pVenue.MaxGuests;
                    xVenue.WebDescriptionShort = pVenue.WebDescriptionShort;
                    xVenue.TermsAndConditions = pVenue.TermsAndConditions;
                    xVenue.Attractions = pVenue.Attractions;
                    xVenue.EventsAcivities = pVenue.EventsActivities;
                    xVenue.LanguagesSpoken = pVenue.LanguagesSpoken;
                    xVenue.TimeArrive = pVenue.TimeArrive;
                    xVenue.TimeDepart = pVenue.TimeDepart;
                    xVenue.Directions = pVenue.Directions;
                    xVenue.WebCancellationPolicy = pVenue.WebCancellationPolicy;
                    xVenue.DistFromAirport = pVenue.DistFromAirport;
                    xVenue.AirportName = pVenue.AirportName;
                    xVenue.Longitude = pVenue.Longitude;
                    xVenue.Latitude = pVenue.Latitude;
                    // Only the mode-of-travel and business-source enforcement flags are set here.
                    // The other guest-field flags keep their downloaded values and are managed by
                    // UploadEnforcedFieldSettings.
                    xVenue.EnforceModeOfTravel = pVenue.EnforceOnlineModeOfTravel;
                    xVenue.EnforceBusinessSource = pVenue.EnforceBussinessSource;
                    // Reservation statuses 0 to 4 map to the five font and fill colour pairs, and
                    // any other status ID is ignored. Colours are sent as HTML colour strings
                    // produced by ToHtmlColor.
                    foreach (var xReservationStatus in GarletorCache.ReservationStatuses)
                    {
                        var xFontColor = xReservationStatus.FontColor.ToHtmlColor();
                        var xFillColor = xReservationStatus.FillColor.ToHtmlColor();

                        switch (xReservationStatus.ReservationStatusID)
                        {
                            case 0:
                                xVenue.ProvisionalStatusFontColour = xFontColor;
                                xVenue.ProvisionalStatusFillColour = xFillColor;
                                break;
                            case 1:
                                xVenue.ConfirmedStatusFontColour = xFontColor;
                                xVenue.ConfirmedStatusFillColour = xFillColor;
                                break;
                            case 2:
                                xVenue.InHouseStatusFontColour = xFontColor;
                                xVenue.InHouseStatusFillColour = xFillColor;
                                break;
                            case 3:
                                xVenue.CheckedOutStatusFontColour = xFontColor;
                                xVenue.CheckedOutStatusFillColour = xFillColor;
                                break;
                            case 4:
                                xVenue.ActiveOutStatusFontColour = xFontColor;
                                xVenue.ActiveOutStatusFillColour = xFillColor;
                                break;
                        }
                    }

                    // Location and FacilitiesProvided are rebuilt as lists of strings using each
                    // element's ToString, so the service receives text whatever element type the
                    // venue holds.
                    xVenue.Location = new System.Collections.ArrayList();
                    for (int i = 0; i < pVenue.Location.Count; i++)
                    {
                        xVenue.Location.Add(pVenue.Location[i].ToString());
                    }

                    xVenue.FacilitiesProvided = new System.Collections.ArrayList();
                    for (int i = 0; i < pVenue.FacilitiesProvided.Count; i++)
                    {
                        xVenue.FacilitiesProvided.Add(pVenue.FacilitiesProvided[i].ToString());
                    }

                    xVenue.WebCancellationPolicy2 = pVenue.WebCancellationPolicy2;
                    xVenue.GuestIdentification = pVenue.GuestIdentification;
                    xVenue.InformArrivalTime = pVenue.InformArrivalTime;
                    xVenue.Renovation = pVenue.Renovation;
                    xVenue.RenovationFrom = pVenue.RenovationFrom;
                    xVenue.RenovationTo = pVenue.RenovationTo;
                    xVenue.PayBeforeStay = pVenue.PayBeforeStay;
                    xVenue.SecurityDeposit = pVenue.SecurityDeposit;
                    xVenue.SecurityDepositAmount = pVenue.SecurityDepositAmount;
                    xVenue.TattooRestriction = pVenue.TattooRestriction;
                    xVenue.PetsPolicy = pVenue.PetsPolicy;
                    xVenue.ChildPolicy2 = pVenue.ChildPolicy2;
                    xVenue.HasRestaurant = pVenue.HasRestaurant;
                    xVenue.AirportCode = pVenue.AirportCode;
                    xVenue.TransportPrice = pVenue.TransportPrice;
                    xVenue.BreakfastPrice = pVenue.BreakfastPrice;
                    xVenue.JourneyTime = pVenue.JourneyTime;
                    xVenue.TransportArranged = pVenue.TransportArranged;
                    xVenue.TransportType = pVenue.TransportType;
                    xVenue.SaveCancelAsNoShow = pVenue.SaveCancelAsNoShow;
                    // ExtWebsites is a fresh ArrayList filled with the venue's entries, so the
                    // serialized object does not hold the venue's own collection.
                    xVenue.ExtWebsites = new System.Collections.ArrayList();
                    xVenue.ExtWebsites.AddRange(pVenue.ExtWebsites);

                    // The logo bitmap is embedded only when the image record exists (ImageID above
                    // 0). Otherwise LogoImage keeps the downloaded value.
                    xImage = new GarletorImage(pVenue.LogoImageID);
                    if (xImage.ImageID > 0)
                    {
                        xVenue.LogoImage = xImage.Image;
                    }

                    // MemoryStream.ToArray still returns the written bytes after the using block
                    // disposes the stream, and the upload call below relies on that.
                    using (xStream = new MemoryStream())
                    {
                        var xBinaryFormatter = new BinaryFormatter();
                        xBinaryFormatter.Serialize(xStream, xVenue);
                    }

                    if (GarletorCache.PMS2WEB.UploadVenueInfo(xStream.ToArray())) pVenue.UpdateCRSActive(true); //Update GARLETOR CRS active flag
                    else
                    {
                        xRetVal.MessageText = "Could not upload venue details, please try again !";
                        xOK = false;
                    }

                    // This is checked after the upload. If the venue still reports CRSActive
                    // false, the call counts as failed with its own message, which replaces any
                    // earlier one.
                    if (pVenue.CRSActive == false)
                    {
                        xRetVal.MessageText = "Could not upload venue details, CRS is Inactive, please try again !";
                        xOK = false;
                    }

                    // The logo is sent as a separate serialized bitmap keyed by table "SdVenues",
                    // field "LogoImage" and the venue ID. Without a logo record, the remote logo
                    // is deleted instead, and the result of that delete is not checked.
                    if (xOK)
                    {
                        xImage = new GarletorImage(pVenue.LogoImageID);
                        if (xImage.ImageID > 0)
                        {
                            xStream = new MemoryStream();
                            var xBinaryFormatter = new BinaryFormatter();
                            xBinaryFormatter.Serialize(xStream, xImage.Image);
                            xStream.Close();

                            if (!GarletorCache.PMS2WEB.UploadImageInfo(xStream.ToArray(), "SdVenues", "LogoImage", pVenue.VenueID))
                            {
                                xRetVal.MessageText = "Could not upload logo image, please try again !";
                                xOK = false;
                            }
                        }
                        else
                        {
                            GarletorCache.PMS2WEB.DeleteImageInfo("SdVenues", "LogoImage", pVenue.VenueID);
                        }
                    }

                    // The activity entry is written only when the venue upload, the CRS check and
                    // the logo step all succeeded.
                    if (xOK)
                    {
                        GarletorActivityLog.AddActivity("User successfully uploaded Venue details (Internet)", Enums.ActivityCategory.System, -1, pActiveUserID);
                        xRetVal.MessageText = "Venue details uploaded successfully !";
                    }

                    xRetVal.Result = xOK;
                }
                catch (Exception ex)
                {
                    xRetVal.MessageText = "Could not upload venue details, please try again !";
                    Utils.WriteLog(ex);
                    throw new Exception("Could not upload venue details", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Applies per-channel commission settings from pData to the venue's channel list,
            /// freshly downloaded from the service, then uploads the whole list back. Each item
            /// updates the first channel with the same ChannelID. Items that match no channel are
            /// skipped, and channels not named in pData are sent back as downloaded. The result
            /// starts as success and turns false only when the service rejects the upload; the
            /// service's message is not passed on.
            /// </summary>
            public ResponseStruct UploadVenueChannels(List<UploadVenueChannelModel> pData, int pActiveUserID)
            {
                var xRetVal = new ResponseStruct { Result = true, MessageText = " Venue Channels Uploaded successfully." };
                try
                {
                    var xVenueChannels = ChannelManagement.GetVenueChannels(mVenueID);

                    foreach (var xTemp in pData)
                    {
                        foreach (var xChannel in xVenueChannels)
                        {
                            if (xChannel.mChannel.ChannelID == xTemp.ChannelID)
                            {
                                // The commission-deducted flag lives on the channel object; the
                                // other three values live on the venue-channel link.
                                xChannel.mChannel.CommissionDeducted = xTemp.CommDeducted;
                                xChannel.mVenueChannel.SaveComms = xTemp.SaveComms;
                                xChannel.mVenueChannel.CommissionPerc = (float)xTemp.CommPerc;
                                xChannel.mVenueChannel.CurrencySymbol = xTemp.CurrenceySymbol;
                                break;
                            }
                        }
                    }

                    string xMessage;
                    byte[] xSerializedObject = null;
                    using (var xStream = new MemoryStream())
                    {
                        var xBinaryFormatter = new BinaryFormatter();
                        // The full array is sent, not only the changed channels, so the service
                        // receives every channel the download returned.
                        xBinaryFormatter.Serialize(xStream, xVenueChannels.ToArray());
                        xSerializedObject = xStream.ToArray();
                    }

                    if (!GarletorCache.PMS2WEB.UploadVenueChannels(xSerializedObject, out xMessage))
                    {
                        xRetVal.Result = false;
                        xRetVal.MessageText = "Could not upload Venue Channels";
                    }

                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not upload Venue Channels", ex);
                }

                return xRetVal;


            }

            /// <summary>
            /// Rebuilds the service's copy of this venue's reservations. It deletes every remote
            /// reservation, clears the local CRS IDs, then resends through SRSInterface. The steps
            /// run in that order and stop at the first exception, and steps already done are not
            /// undone. Unlike most methods here, an exception is logged and returned as a failed
            /// ResponseStruct rather than rethrown.
            /// </summary>
            public ResponseStruct UploadReservations(int pActiveUserID)
            {
                var xRetVal = new ResponseStruct { Result = true, MessageText = "Reservations Uploaded successfully." };
                try
                {
                    GarletorCache.PMS2WEB.DeleteAllReservations(mVenueID);
                    SdhReservation.ResetCRSIDs("");
                    SRSInterface.ResendSRSReservations();
                    GarletorActivityLog.AddActivity("User successfully uploaded reservations", Enums.ActivityCategory.System, -1, pActiveUserID);
                    // On success the starting response is replaced with caption and message text
                    // from the GarletorResources strings.
                    xRetVal = new ResponseStruct { Result = true, CaptionText = GarletorResources.getValue("strResult"), MessageText = GarletorResources.getValue("strResUpdateSucc") };
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    xRetVal = new ResponseStruct { Result = false, MessageText = "Could not upload reservations, please try again !" };
                }

                return xRetVal;
            }

            /// <summary>
            /// Removes the venue's data from the service and marks the local venue CRS-inactive.
            /// The response starts as the resource "not removed" failure and becomes success only
            /// when the service delete returns true. Exceptions are logged without being rethrown,
            /// so they also produce the default failure.
            /// </summary>
            public ResponseStruct DeleteVenueInfoFromInternet(int pActiveUserID)
            {
                var xRetVal = new ResponseStruct { Result = false, CaptionText = GarletorResources.getValue("strResult"), MessageText = GarletorResources.getValue("strNotRemVen") };
                try
                {
                    if (GarletorCache.PMS2WEB.DeleteVenueInfo(mVenueID))
                    {
                        GarletorVenueInfo xVenue = new GarletorVenueInfo(mVenueID);
                        // The local flag changes only after the remote delete succeeded, so a
                        // failed delete leaves the local venue marked as it was.
                        xVenue.UpdateCRSActive(false); //Update GARLETOR CRS inactive flag

                        xRetVal = new ResponseStruct { Result = true, CaptionText = GarletorResources.getValue("strResult"), MessageText = GarletorResources.getValue("strVenInfoRem") + "\n\n" + GarletorResources.getValue("strRestartServ") };
                        GarletorActivityLog.AddActivity("User successfully removed venue from internet", Enums.ActivityCategory.System, -1, pActiveUserID);
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                }

                return xRetVal;
            }
        }

        /// <summary>
        /// Room and room-type operations for one venue and one channel. The constructor downloads
        /// the venue's channels and keeps the entry for the given channel. mWebRooms and
        /// mWebRoomTypes are downloaded at the start of GetVenueChannelRooms and
        /// UploadRoomsToChannel. isRoomOnOtherProperty and uploadRoomType read those lists, so they
        /// must run after one of those two methods has filled them.
        /// </summary>
        public class ChannelManagementRooms
        {
            /// <summary>
            /// Entry for the bound channel from the channel download. When no channel matches,
            /// FirstOrDefault gives the type's default value, and GetVenueChannelRooms tests
            /// mChannel before using it.
            /// </summary>
            private LANREVO.VenueChannelInfo mVenueChannelInfo;
            private int mVenueID;
            private int mChannelID;
            /// <summary>
            /// Rooms the service holds for the venue. The two public instance methods refresh this
            /// list before using it.
            /// </summary>
            private List<LANREVO.SdlRoom> mWebRooms;
            /// <summary>
            /// Web room types, refreshed together with mWebRooms. isRoomOnOtherProperty treats a
            /// null list as "no match".
            /// </summary>
            private List<LANREVO.SdlRoomType> mWebRoomTypes;

            public ChannelManagementRooms(int pVenueID, int pChannelID)
            {
                mVenueChannelInfo = ChannelManagement.GetVenueChannels(pVenueID).FirstOrDefault(C => C.mChannel.ChannelID == pChannelID);
                mVenueID = pVenueID;
                mChannelID = pChannelID;
            }

            /// <summary>
            /// Lists the venue's rooms that are eligible for this channel: one RoomsSetup per
            /// active, non-hidden product of a qualifying accommodation type. Uploaded is set when
            /// the service reports that product as linked to the channel. If the bound channel has
            /// no channel record, the list is empty. Errors are logged and rethrown wrapped.
            /// </summary>
            public List<RoomsSetup> GetVenueChannelRooms()
            {
                var xRetVal = new List<RoomsSetup>();
                try
                {
                    if (mVenueChannelInfo.mChannel != null)
                    {
                        mWebRooms = GetRoomsFromWeb(mVenueID);
                        mWebRoomTypes = GetRoomTypesFromWeb(mVenueID);
                        // Read once before the loops. The result is null when the service call
                        // returns false.
                        var xProductsLinkedToChannel = getRoomsLinkedToChannelProductIds();
                        if (GarletorCache.ProductTypes != null)
                        {
                            foreach (SdhProductType xPMSProdType in GarletorCache.ProductTypes)
                            {
                                if (xPMSProdType.IsActive && xPMSProdType.ProductTypeType == Enums.ProductTypeTypes.IsAccommodation)
                                {
                                    // The condition reduces to Is24Hours || OwnWebsiteChannel, so
                                    // non-24-hour types are listed only for own-website channels.
                                    if ((!xPMSProdType.Is24Hours) && (mVenueChannelInfo.mChannel.OwnWebsiteChannel) || xPMSProdType.Is24Hours)
                                    {
                                        // For any channel other than BookingCom this is true at
                                        // once. For BookingCom, types whose web room type belongs
                                        // to another property are left out.
                                        if (mVenueChannelInfo.mChannel.ChannelID != (int)Enums.ChannelID.BookingCom || (!isRoomOnOtherProperty(xPMSProdType.ProductTypeID)))
                                        {
                                            if (GarletorCache.Products != null)
                                            {
                                                foreach (SdhProduct xPMSProd in GarletorCache.Products)
                                                {
                                                    if (xPMSProd.IsActive && xPMSProd.ProductTypeID == xPMSProdType.ProductTypeID && !xPMSProd.IsHidden)
                                                    {
                                                        // A null linked-ID list, which comes from a failed
                                                        // linked-products download, marks every product as
                                                        // not uploaded.
                                                        xRetVal.Add(new RoomsSetup
                                                        {
                                                            ProductID = xPMSProd.ProductID,
                                                            ProductTypeID = xPMSProd.ProductTypeID,
                                                            ProductName = xPMSProd.Name,
                                                            ProductTypeName = xPMSProdType.Name,
                                                            Uploaded = (xProductsLinkedToChannel != null && xProductsLinkedToChannel.Contains(xPMSProd.ProductID))
                                                        });
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not Get Venue Channel Rooms", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Pushes the selected rooms to the service and links or unlinks them from this
            /// channel. Phase one uploads room types and rooms for products named in pData, and
            /// also deletes the web rooms of inactive accommodation products. Phase two links
            /// products marked Uploaded, unlinks the rest and resets availability. Web rooms and
            /// room types are downloaded first so existing room IDs are reused. The first failure
            /// stops everything and its message is returned. Exceptions are logged and rethrown.
            /// </summary>
            public ResponseStruct UploadRoomsToChannel(List<RoomsSetup> pData, int pActiveUserID)
            {
                ResponseStruct xRetVal = new ResponseStruct { Result = true, MessageText = "" };
                var xOK = true;

                try
                {
                    int xRoomID = -1;
                    LANREVO.SdlRoom xRoom;
                    List<int> xRoomTypesUploaded = new List<int>();
                    mWebRooms = GetRoomsFromWeb(mVenueID);
                    mWebRoomTypes = GetRoomTypesFromWeb(mVenueID);
                    foreach (var item in pData)
                    {
                        // Every accommodation product in the cache is visited for every pData
                        // item, so the inactive-product handling below runs once per item.
                        foreach (var xProduct in GarletorCache.Products)
                        {
                            if (GarletorCache.IsAccommodation(xProduct.ProductID))
                            {
                                // Each product starts with no web room, so no other product's room ID is reused.
                                xRoomID = -1;
                                //Remove PMS product if set to inactive
                                if (xProduct.IsActive == false)
                                {
                                    // An inactive product's web room is deleted unless its type
                                    // sits on another BookingCom property. A failed delete stops
                                    // both loops with a removal message.
                                    var xTempRoom = mWebRooms.FirstOrDefault(R => R.ProductID == xProduct.ProductID);
                                    if (xTempRoom != null && xTempRoom.ProductID > 0)
                                    {
                                        if (isRoomOnOtherProperty(xTempRoom.ProductTypeID))
                                            xRoomID = -1;
                                        else
                                        {
                                            xRoomID = xTempRoom.RoomID;
                                        }
                                    }

                                    if (xRoomID > 0)
                                    {
                                        if (!GarletorCache.PMS2WEB.DeleteVenueRoom(xRoomID, mVenueID))
                                        {
                                            xRetVal = new ResponseStruct
                                            {
                                                Result = false,
                                                MessageText = "Could not upload rooms, Failed at removing Room " + xProduct.Name +
                                                              ", please try again !"
                                            };
                                            xOK = false;
                                        }
                                    }
                                }

                                // Only the product matching this pData item is uploaded, whether
                                // or not the item is marked Uploaded.
                                if (item.ProductID == xProduct.ProductID)
                                {
                                    // Room types are uploaded only for channels that are neither
                                    // own-website nor BookingCom, and at most once per product
                                    // type in this call. Whether the upload updates or creates
                                    // depends on whether the service already has that product
                                    // type.
                                    if (!mVenueChannelInfo.mChannel.OwnWebsiteChannel && (mVenueChannelInfo.mChannel.ChannelID != (int)Enums.ChannelID.BookingCom) && !xRoomTypesUploaded.Contains(xProduct.ProductTypeID))
                                    {
                                        if (mWebRoomTypes.Any(R => R.ProductTypeID == xProduct.ProductTypeID))
                                        {
                                            var response = uploadRoomType(true, xProduct.ProductTypeID);
                                            // The room-type response replaces xRetVal even on
                                            // success, so its Result decides whether the room
                                            // upload below runs.
                                            xRetVal = response;
                                            xOK = response.Result;
                                        }
                                        else
                                        {
                                            var response = uploadRoomType(false, xProduct.ProductTypeID);
                                            xRetVal = response;
                                            xOK = response.Result;
                                        }

                                        xRoomTypesUploaded.Add(xProduct.ProductTypeID);
                                    }

                                    if (xOK)
                                    {
                                        xRoom = new LANREVO.SdlRoom();
                                        // Reuses the product's existing web room ID so the upload
                                        // updates that room. When there is none, or its type is on
                                        // another BookingCom property, xRoomID stays -1 and the
                                        // service treats the room as new.
                                        var xTempRoom = mWebRooms.FirstOrDefault(R => R.ProductID == xProduct.ProductID);
                                        if (xTempRoom != null && xTempRoom.ProductID > 0)
                                        {
                                            if (isRoomOnOtherProperty(xTempRoom.ProductTypeID))
                                                xRoomID = -1;
                                            else
                                            {
                                                xRoomID = xTempRoom.RoomID;
                                            }
                                        }

                                        xRoom.RoomID = xRoomID;
                                        xRoom.DispSequence = xProduct.DisplaySequence;
                                        xRoom.ProductID = xProduct.ProductID;
                                        xRoom.ProductTypeID = xProduct.ProductTypeID;
                                        xRoom.ProductName = xProduct.Name;
                                        xRoom.Description = xProduct.Description;
                                        xRoom.VenueID = mVenueID;

                                        byte[] xSerializedObject;
                                        using (var xStream = new MemoryStream())
                                        {
                                            var xBinaryFormatter = new BinaryFormatter();
                                            xBinaryFormatter.Serialize(xStream, xRoom);
                                            xSerializedObject = xStream.ToArray();
                                        }

                                        if (!GarletorCache.PMS2WEB.UploadRoomInfo(xSerializedObject))
                                        {
                                            xRetVal = new ResponseStruct
                                            {
                                                Result = false,
                                                MessageText = "Could not upload rooms, Failed at Uploading Room " + xRoom.ProductName +
                                                              ", please try again !"
                                            };
                                            xOK = false;
                                        }
                                    }
                                }

                                // A failure ends the product loop and then the item loop, which
                                // skips the whole link phase.
                                if (!xOK)
                                    break;
                            }
                        }

                        if (!xOK)
                            break;
                    }

                    // Phase two. Items marked Uploaded are linked to the channel, passing room ID
                    // -1 when no reusable web room exists. Unmarked items with a positive product
                    // ID and a known web room are removed from the channel, and the result of that
                    // removal is ignored.
                    if (xOK)
                    {
                        var xChannelID = mVenueChannelInfo.mChannel.ChannelID;
                        // The tracking list is reset so that availability is reset once per
                        // product type in this pass, independent of the room-type uploads above.
                        xRoomTypesUploaded = new List<int>();
                        foreach (var xItem in pData)
                        {
                            xRoomID = -1;
                            if (xItem.Uploaded)
                            {
                                var xTempRoom = mWebRooms.FirstOrDefault(R => R.ProductID == xItem.ProductID);
                                if (xTempRoom != null && xTempRoom.ProductID > 0)
                                {
                                    if (isRoomOnOtherProperty(xTempRoom.ProductTypeID))
                                        xRoomID = -1;
                                    else
                                    {
                                        xRoomID = xTempRoom.RoomID;
                                    }
                                }

                                if (!GarletorCache.PMS2WEB.LinkRoomToChannel(mVenueID, xChannelID, xRoomID, xItem.ProductID))
                                {
                                    xRetVal = new ResponseStruct
                                    {
                                        Result = false,
                                        MessageText = "Could not upload rooms for Uploading Rooms for " + mVenueChannelInfo.mChannel.Name +
                                                      ", please try again !"
                                    };
                                    xOK = false;
                                }

                            }
                            else
                            {
                                if (xItem.ProductID > 0)
                                {
                                    var xTempRoom = mWebRooms.FirstOrDefault(R => R.ProductID == xItem.ProductID);
                                    if (xTempRoom != null && xTempRoom.ProductID > 0)
                                    {
                                        if (isRoomOnOtherProperty(xTempRoom.ProductTypeID))
                                            xRoomID = -1;
                                        else
                                        {
                                            xRoomID = xTempRoom.RoomID;
                                        }
                                    }

                                    if (xRoomID > 0)
                                    {
                                        GarletorCache.PMS2WEB.RemoveWebRoomsFromChannel(mVenueID, xChannelID, xRoomID, false, false);
                                    }
                                }
                            }

                            if (!xOK)
                                break;

                            // Own-website channels skip the availability reset. For other
                            // channels, the first item of each product type triggers one reset
                            // using that item's product ID. Example: items for products 10 and 11,
                            // both of type 3, cause one reset, with product 10.
                            if (!mVenueChannelInfo.mChannel.OwnWebsiteChannel)
                            {
                                int xProductTypeID = GarletorCache.GetProductTypeID(xItem.ProductID);
                                if (!xRoomTypesUploaded.Contains(xProductTypeID))
                                {
                                    GarletorCache.PMS2WEB.ResetAvailabilityNew(mVenueID, xChannelID, xItem.ProductID);
                                    xRoomTypesUploaded.Add(xProductTypeID);
                                }
                            }

                        }
                    }

                    if (xOK)
                    {
                        GarletorActivityLog.AddActivity("User successfully uploaded Venue Room details (Internet)", Enums.ActivityCategory.System, -1, pActiveUserID);

                        // Only channels that are neither own-website nor BookingCom get this
                        // success text. For the others, a successful call returns the starting
                        // response with an empty message.
                        if ((!mVenueChannelInfo.mChannel.OwnWebsiteChannel) && (mVenueChannelInfo.mChannel.ChannelID != (int)Enums.ChannelID.BookingCom))
                            xRetVal = new ResponseStruct { Result = true, MessageText = "Details uploaded successfully !" };
                    }

                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not Upload Rooms To Channel", ex);
                }

                return xRetVal;
            }
            
            /// <summary>
            /// Downloads and deserializes the venue's web rooms. A false result from the service
            /// gives an empty list; a download or deserialization error is logged and rethrown
            /// wrapped.
            /// </summary>
            public static List<LANREVO.SdlRoom> GetRoomsFromWeb(int pVenueID)
            {
                LANREVO.SdlRoom[] xWebRooms = null;
                try
                {
                    byte[] xGetData = null;
                    if (GarletorCache.PMS2WEB.DownloadRooms(pVenueID, out xGetData))
                    {
                        using (var xStream = new MemoryStream(xGetData))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xWebRooms = (LANREVO.SdlRoom[])xBinaryFormatter.Deserialize(xStream);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not Get Rooms from web", ex);
                }

                if (xWebRooms != null)
                    return xWebRooms.ToList();

                return new List<LANREVO.SdlRoom>();
            }

            /// <summary>
            /// Same pattern as GetRoomsFromWeb, for room types: an empty list when the service
            /// returns false, a wrapped exception on errors.
            /// </summary>
            public static List<LANREVO.SdlRoomType> GetRoomTypesFromWeb(int pVenueID)
            {
                LANREVO.SdlRoomType[] xWebRoomTypes = null;
                try
                {
                    var xGetData = new byte[] { };
                    if (GarletorCache.PMS2WEB.DownloadRoomTypes(pVenueID, out xGetData))
                    {
                        using (var xStream = new MemoryStream(xGetData))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xWebRoomTypes = (LANREVO.SdlRoomType[])xBinaryFormatter.Deserialize(xStream);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not Get Room types from web", ex);
                }
                if (xWebRoomTypes != null)
                    return xWebRoomTypes.ToList();

                return new List<LANREVO.SdlRoomType>();
            }

            /// <summary>
            /// Maps each downloaded room type to WebRoomType, keeping download order. An empty
            /// download gives an empty list.
            /// </summary>
            public static List<WebRoomType> GetWebRoomTypes(int pVenueID)
            {
                var xRoomTypes = GetRoomTypesFromWeb(pVenueID).ToList();
                var xRetVal = new List<WebRoomType>();
                if (!GarletorCache.ListIsNullOrEmpty(xRoomTypes))
                {
                    for (int i = 0; i < xRoomTypes.Count; i++)
                    {
                        xRetVal.Add(WebRoomType.Map(xRoomTypes[i]));
                    }
                }

                return xRetVal;
            }

            /// <summary>
            /// Maps the caller's policy setups to LANREVO form and sends them in a BDCUploadStruct
            /// for the given channel property, with pToBookingCom passed as UploadInfoToBookingCom.
            /// A null or empty list still sends a struct with an empty setup list. The service's
            /// bool and message are returned unchanged, and exceptions are not caught here.
            /// </summary>
            public static bool UploadPolicySetups(List<WebRoomType.PolicySetup> pPolicies, bool pToBookingCom, int pVenueID, int pChannelPropertyID, out string pMessage)
            {
                pMessage = string.Empty;
                var xPolicies = new List<LANREVO.SdlRoomType.PolicySetup>();
                if (!GarletorCache.ListIsNullOrEmpty(pPolicies))
                {
                    for (int i = 0; i < pPolicies.Count; i++)
                    {
                        xPolicies.Add(WebRoomType.PolicySetup.Map(pPolicies[i]));
                    }
                }
                
                var xStruct = new LANREVO.SdlDB.BDCUploadStruct
                {
                    VenueID = pVenueID,
                    UploadInfoToBookingCom = pToBookingCom,
                    RoomTypeRateSetup = xPolicies
                };

                byte[] xSerializedObject = null;
                using (var xStream = new MemoryStream())
                {
                    var xBinaryFormatter = new BinaryFormatter();
                    xBinaryFormatter.Serialize(xStream, xStruct);
                    xSerializedObject = xStream.ToArray();
                }

                return GarletorCache.PMS2WEB.UploadPolicySetups1(xSerializedObject, pChannelPropertyID, out pMessage);
            }

            /// <summary>
            /// Builds one image set per active accommodation product type from its four image ID
            /// slots, where an ID of 0 or below yields null. Any exception is swallowed by the
            /// inner catch, so the returned list holds the entries built before the failure.
            /// </summary>
            public static List<Structs.RoomTypeImageStruct> GetRoomTypeImages()
            {
                var xRetVal = new List<Structs.RoomTypeImageStruct>();
                try
                {
                    try
                    {
                        foreach (var xPMSProdType in GarletorCache.ProductTypes)
                        {
                            if (xPMSProdType.IsActive && xPMSProdType.ProductTypeType == Enums.ProductTypeTypes.IsAccommodation)
                            {
                                GarletorImage xImage1 = (xPMSProdType.Image1ID > 0) ? new GarletorImage(xPMSProdType.Image1ID) : null;
                                GarletorImage xImage2 = (xPMSProdType.Image2ID > 0) ? new GarletorImage(xPMSProdType.Image2ID) : null;
                                GarletorImage xImage3 = (xPMSProdType.Image3ID > 0) ? new GarletorImage(xPMSProdType.Image3ID) : null;
                                GarletorImage xImage4 = (xPMSProdType.Image4ID > 0) ? new GarletorImage(xPMSProdType.Image4ID) : null;
                                xRetVal.Add(new RoomTypeImageStruct
                                {
                                    ProductTypeID = xPMSProdType.ProductTypeID,
                                    Image1 = xImage1,
                                    Image2 = xImage2,
                                    Image3 = xImage3,
                                    Image4 = xImage4
                                });
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not load Room types images", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Downloads the catalogue of room-type facilities and sorts it by Description. A false
            /// download result returns an empty list, and errors are logged and rethrown.
            /// </summary>
            public static List<LANREVO.SdlRoomType.RoomTypeFacility> GetAllRoomTypeFacilities()
            {
                var xRetVal = new List<LANREVO.SdlRoomType.RoomTypeFacility>();
                try
                {
                    var xGetData = new byte[] { };
                    if (GarletorCache.PMS2WEB.GetAllRoomTypeFacilities(out xGetData))
                    {
                        var xStream = new MemoryStream(xGetData);
                        var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };

                        xRetVal = (List<LANREVO.SdlRoomType.RoomTypeFacility>)xBinaryFormatter.Deserialize(xStream);
                        xStream.Close();

                        if (xRetVal != null && xRetVal.Count > 0)
                        {
                            // LINQ OrderBy is a stable sort, so facilities with equal descriptions
                            // keep their download order.
                            xRetVal = xRetVal.OrderBy(F => F.Description).ToList();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not load Room types images", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Downloads the venue's web room types and copies the one matching pProductTypeID into
            /// InternetRoomTypeDetails. First throws when no type matches, and that failure is
            /// logged and rethrown wrapped like any other.
            /// </summary>
            public static InternetRoomTypeDetails GetInternetRoomTypeDetails(int pVenueID, int pProductTypeID)
            {
                var xRetval = new InternetRoomTypeDetails();
                var xRoomType = new LANREVO.SdlRoomType();
                try
                {
                    xRoomType = GetRoomTypesFromWeb(pVenueID).First(RT => RT.ProductTypeID == pProductTypeID);
                    xRetval = new InternetRoomTypeDetails
                    {
                        ProductTypeID = xRoomType.ProductTypeID,
                        Name = xRoomType.ProductTypeName,
                        Description = xRoomType.ProductTypeDescription,
                        Smoking = xRoomType.Smoking,
                        FloorSize = xRoomType.FloorSize,
                        BookingComRoomTypeID = xRoomType.BookingComRoomTypeID,
                        BedSetups = xRoomType.BedSetups,
                        ChildPolicy = xRoomType.ChildPolicy,
                        Facilities = xRoomType.Facilities

                    };
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not load Room types images", ex);
                }

                return xRetval;
            }

            /// <summary>
            /// Reports whether a product type's web room type belongs to a different BookingCom
            /// property. It returns true only for the BookingCom channel, only when mWebRoomTypes
            /// holds that type, and only when that room type's BookingComHotelCode is non-empty and
            /// differs from the local code in xBookingHotelIDLocal. Every other case returns false,
            /// including a null list or no matching type. Callers treat true as "send the room as
            /// new (ID -1)" or "leave it out".
            /// </summary>
            private bool isRoomOnOtherProperty(int pProdTypeID)
            {
                string xBookingHotelIDLocal = "";
                if (mVenueChannelInfo.mChannel.ChannelID != (int)Enums.ChannelID.BookingCom)
                    return false;

                if (mWebRoomTypes != null)
                {
                    foreach (LANREVO.SdlRoomType xWebRoomType in mWebRoomTypes)
                    {
                        if (xWebRoomType.ProductTypeID == pProdTypeID)
                        {
                            if (mVenueChannelInfo.mChannel.ChannelID == (int)Enums.ChannelID.BookingCom)
                            {
                                if (!string.IsNullOrEmpty(xWebRoomType.BookingComHotelCode) && xWebRoomType.BookingComHotelCode != xBookingHotelIDLocal)
                                    return true;
                            }
                            return false;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Downloads the product IDs of web rooms linked to this venue and channel. It returns
            /// null, not an empty list, when the service returns false, and it logs and rethrows on
            /// errors.
            /// </summary>
            private List<int> getRoomsLinkedToChannelProductIds()
            {
                List<int> xRetVal = null;
                try
                {
                    var xGetData = new byte[] { };
                    if (GarletorCache.PMS2WEB.GetWebRoomProductIdsLinkedToChannel(mVenueID, mChannelID, out xGetData))
                    {
                        using (var xStream = new MemoryStream(xGetData))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xRetVal = (List<int>)xBinaryFormatter.Deserialize(xStream);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not Get Rooms Linked To Channel ProductIds", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Builds an SdlRoomType from the product type's name and maximum guest count and
            /// uploads it. With pUpdate true, it takes the existing RoomTypeID from mWebRoomTypes
            /// and falls back to -1; with pUpdate false, RoomTypeID keeps the SdlRoomType default.
            /// A product type ID of 0 or below sends nothing and reports success. A rejected upload
            /// returns a failure that names the room type.
            /// </summary>
            private ResponseStruct uploadRoomType(bool pUpdate, int pProductTypeID)
            {
                var xRetVal = new ResponseStruct { Result = true };
                var xRoomType = new LANREVO.SdlRoomType();
                xRoomType.VenueID = mVenueID;
                xRoomType.ProductTypeID = pProductTypeID;
                xRoomType.ProductTypeName = SdhProductTypes.getName(pProductTypeID);
                xRoomType.MaxPax = GarletorCache.GetMaxPax(pProductTypeID);
                if (pUpdate)
                {
                    var xRoom = mWebRoomTypes.FirstOrDefault(R => R.ProductTypeID == pProductTypeID);
                    xRoomType.RoomTypeID = (xRoom != null && xRoom.ProductTypeID > 0) ? xRoom.RoomTypeID : -1;
                }


                if (xRoomType.ProductTypeID > 0)
                {
                    byte[] xSerializedObject; using (var xStream = new MemoryStream())
                    {
                        var xBinaryFormatter = new BinaryFormatter();
                        xBinaryFormatter.Serialize(xStream, xRoomType);
                        xSerializedObject = xStream.ToArray();
                    }

                    if (!GarletorCache.PMS2WEB.UploadRoomTypeInfoFromChannel(xSerializedObject))
                    {
                        xRetVal = new ResponseStruct
                        {
                            Result = false,
                            MessageText = "Could not upload room type, Failed while uploading room type - " + xRoomType.ProductTypeName +
                                          ", please try again !"
                        };
                    }
                }

                return xRetVal;
            }


        }

        /// <summary>
        /// Rate operations for one venue and channel: building the rate choices, uploading channel
        /// rates, package extras, month rate values and rate rules. Like ChannelManagementRooms,
        /// the constructor downloads the channel list and keeps this channel's entry. The rule
        /// methods are static and take venue and channel as parameters.
        /// </summary>
        public class ChannelManagementRates
        {
            private LANREVO.VenueChannelInfo mVenueChannelInfo;
            private int mVenueID;
            private int mChannelID;
            /// <summary>
            /// Channel property ID passed to UpdateChannelManagerRateInfo1 for non-own-website
            /// uploads. It is -1 when the caller supplies none.
            /// </summary>
            private int mChannelPropertyID;

            public ChannelManagementRates(int pVenueID, int pChannelID, int pChannelPropertyID = -1)
            {
                mVenueChannelInfo = ChannelManagement.GetVenueChannels(pVenueID).FirstOrDefault(C => C.mChannel.ChannelID == pChannelID);
                mVenueID = pVenueID;
                mChannelID = pChannelID;
                mChannelPropertyID = pChannelPropertyID;
            }

            /// <summary>
            /// Builds the rate dropdown. The first entry is "&lt;None&gt;" with ID 1. Then each
            /// active rate except ID 1 is added, leaving out rates flagged ConfOnlyRate or reported
            /// by IsConfOnlyRate, and packages that SdhRateNames does not accept for this channel
            /// type. A null rate cache returns only the "&lt;None&gt;" entry.
            /// </summary>
            public List<Structs.ComboStruct> GetChannelRateSelection()
            {
                var xRetVal = new List<Structs.ComboStruct>();
                xRetVal.Add(new Structs.ComboStruct { ID = 1, Text = "<None>" });
                if (GarletorCache.RateNames != null)
                {
                    foreach (SdhRateName xRateName in GarletorCache.RateNames)
                    {
                        // Rate ID 1 is skipped so that it appears only once, at the top, under the
                        // "<None>" label.
                        if (xRateName.IsActive && xRateName.RateNameID != 1)
                        {
                            if (!xRateName.IsPackage || SdhRateNames.IsValidChannelPackage(xRateName.RateNameID, mVenueChannelInfo.mChannel.OwnWebsiteChannel))
                            {
                                if (!xRateName.ConfOnlyRate && !SdhRateNames.IsConfOnlyRate(xRateName.RateNameID))
                                {
                                    xRetVal.Add(new Structs.ComboStruct { ID = xRateName.RateNameID, Text = xRateName.Name });
                                }
                            }
                        }
                    }
                }

                return xRetVal;
            }

            /// <summary>
            /// Returns the rate slots shown for this channel. Own-website channels always get four
            /// slots, Rate 1 to Rate 4, from the venue-channel record, with IDs of 0 or below shown
            /// as -1 and null texts as empty. Other channels except BookingCom get one slot per
            /// stored rate, with no company rate. Anything else, including BookingCom or a missing
            /// channel record, gets one slot holding the venue's default reservation rate.
            /// </summary>
            public List<Structs.RatesSetup> GetVenueChannelRates()
            {
                var xRetVal = new List<Structs.RatesSetup>();
                try
                {
                    int xCompanyRateID = -1;
                    var xChannel = mVenueChannelInfo.mChannel;
                    var xVenueChannel = mVenueChannelInfo.mVenueChannel;
                    if (xChannel != null && xVenueChannel != null && xChannel.OwnWebsiteChannel)
                    {
                        xRetVal.Add(new Structs.RatesSetup
                        {
                            RateName = "Rate 1",
                            PublictRateID = xVenueChannel.RateNameID > 0 ? xVenueChannel.RateNameID : -1,
                            CompanyRateID = xVenueChannel.CompanyRateNameID > 0 ? xVenueChannel.CompanyRateNameID : -1,
                            IncludedPriceText = string.IsNullOrEmpty(xVenueChannel.IncludedPriceText) ? string.Empty : xVenueChannel.IncludedPriceText,
                            CompanyIncludedPriceText = string.IsNullOrEmpty(xVenueChannel.CompanyIncludedPriceText) ? string.Empty : xVenueChannel.CompanyIncludedPriceText
                        });
                        xRetVal.Add(new Structs.RatesSetup
                        {
                            RateName = "Rate 2",
                            PublictRateID = xVenueChannel.RateNameID2 > 0 ? xVenueChannel.RateNameID2 : -1,
                            CompanyRateID = xVenueChannel.CompanyRateNameID2 > 0 ? xVenueChannel.CompanyRateNameID2 : -1,
                            IncludedPriceText = string.IsNullOrEmpty(xVenueChannel.IncludedPriceText2) ? string.Empty : xVenueChannel.IncludedPriceText2,
                            CompanyIncludedPriceText = string.IsNullOrEmpty(xVenueChannel.CompanyIncludedPriceText2) ? string.Empty : xVenueChannel.CompanyIncludedPriceText2
                        });
                        xRetVal.Add(new Structs.RatesSetup
                        {
                            RateName = "Rate 3",
                            PublictRateID = xVenueChannel.RateNameID3 > 0 ? xVenueChannel.RateNameID3 : -1,
                            CompanyRateID = xVenueChannel.CompanyRateNameID3 > 0 ? xVenueChannel.CompanyRateNameID3 : -1,
                            IncludedPriceText = string.IsNullOrEmpty(xVenueChannel.IncludedPriceText3) ? string.Empty : xVenueChannel.IncludedPriceText3,
                            CompanyIncludedPriceText = string.IsNullOrEmpty(xVenueChannel.CompanyIncludedPriceText3) ? string.Empty : xVenueChannel.CompanyIncludedPriceText3
                        });
                        xRetVal.Add(new Structs.RatesSetup
                        {
                            RateName = "Rate 4",
                            PublictRateID = xVenueChannel.RateNameID4 > 0 ? xVenueChannel.RateNameID4 : -1,
                            CompanyRateID = xVenueChannel.CompanyRateNameID4 > 0 ? xVenueChannel.CompanyRateNameID4 : -1,
                            IncludedPriceText = string.IsNullOrEmpty(xVenueChannel.IncludedPriceText4) ? string.Empty : xVenueChannel.IncludedPriceText4,
                            CompanyIncludedPriceText = string.IsNullOrEmpty(xVenueChannel.CompanyIncludedPriceText4) ? string.Empty : xVenueChannel.CompanyIncludedPriceText4
                        });
                    }
                    else if (xChannel != null && xVenueChannel != null && !GarletorCache.ListIsNullOrEmpty(xVenueChannel.Rates) && xChannel.ChannelID != (int)Enums.ChannelID.BookingCom)
                    {
                        foreach (var xRate in xVenueChannel.Rates)
                        {
                            xRetVal.Add(new Structs.RatesSetup
                            {
                                RateName = "Rate " + (xRetVal.Count + 1),
                                PublictRateID = xRate.RateNameID > 0 ? xRate.RateNameID : -1,
                                CompanyRateID = xCompanyRateID,
                                IncludedPriceText = string.Empty,
                                CompanyIncludedPriceText = string.Empty
                            });
                        }
                    }
                    else
                    {
                        xRetVal.Add(new Structs.RatesSetup
                        {
                            RateName = "Rate " + (xRetVal.Count + 1),
                            PublictRateID = GarletorCache.ActiveVenue.DefaultReservationRateNameID,
                            CompanyRateID = xCompanyRateID,
                            IncludedPriceText = string.Empty,
                            CompanyIncludedPriceText = string.Empty
                        });
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not Get Venue Channel Rates", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Uploads the rates chosen for this channel. Non-own-website channels: the channel's
            /// rates on the service are cleared, then for each slot with a rate, package extras are
            /// uploaded if needed, rate values are uploaded once per distinct rate, and the rate is
            /// registered with the channel. Own-website channels: the four slots are validated,
            /// distinct rates are uploaded once, and one SdlVenueChannel carrying all four pairs is
            /// sent. Validation errors return immediately with their message.
            /// </summary>
            public ResponseStruct UploadVenueChannelRates(List<Structs.RatesSetup> pRatesSetup, int pActiveUserID)
            {
                var xRetVal = new ResponseStruct { Result = true, MessageText = "Channel Rates uploaded successfully !" };
                try
                {
                    bool xOK = true;
                    bool xTaxed = false;
                    var xUploadedRateIDs = new List<int>();
                    if (!mVenueChannelInfo.mChannel.OwnWebsiteChannel)
                    {
                        // Existing channel rates are removed before anything is re-added, so a
                        // failure part-way leaves only the slots processed so far on the service.
                        GarletorCache.PMS2WEB.RemoveChannelManagementRates(mChannelID, mVenueID);
                        // IDs of the untaxed and taxed extras categories are looked up or created
                        // on first need, then reused for later slots through the ref parameters.
                        int xCRSExtrasProductTypeID = -1;
                        int xCRSExtrasTaxedProductTypeID = -1;
                        for (int i = 0; i < pRatesSetup.Count; i++)
                        {
                            int xRateNameID = Convert.ToInt32(pRatesSetup[i].PublictRateID);
                            // A slot set to -1 means no rate was chosen, and the slot is skipped.
                            if (xRateNameID == -1)
                                continue;

                            string xRateName = SdhRateNames.GetRateName(xRateNameID);
                            string xRateDescription = SdhRateNames.getRateDescription(xRateNameID);
                            bool xIsPackage = GarletorCache.GetRateIsPackage(xRateNameID);
                            if (xIsPackage)
                            {
                                var xMonthRates = new SdhMonthRates();
                                // Package contents are read from the current month's rate values
                                // only.
                                xMonthRates.Load(xRateNameID, DateTime.Now.Month, DateTime.Now.Year);
                                var xPackageProductIDs = new List<int>();
                                if (xMonthRates.mRateVals != null)
                                {
                                    foreach (var xRateVal in xMonthRates.mRateVals)
                                    {
                                        // Rate rows with a product ID of 0 or more are the
                                        // package's extra products. A rate type of 0 on any of
                                        // them rejects the whole upload with a message naming that
                                        // product.
                                        if (xRateVal.mProductID >= 0)
                                        {
                                            if (xRateVal.mRateType == 0)
                                            {
                                                return new ResponseStruct
                                                {
                                                    Result = false,
                                                    MessageText = "Package rate selected has an invalid rate for the Extra product, " + SdhProducts.GetProductDescription(xRateVal.mProductID) + ".\nRates for the extras must be a Per Person or Sliding rate"
                                                };
                                            }

                                            xPackageProductIDs.Add(xRateVal.mProductID);
                                        }
                                    }

                                    // More than four extras in one package stops the upload.
                                    // Example: five extra rows give Count 5 and the error
                                    // response.
                                    if (xPackageProductIDs.Count > 4)
                                        return new ResponseStruct { Result = false, MessageText = "Maximum 4 extra products per package permitted.\nPlease correct." };

                                    if (xPackageProductIDs.Count > 0)
                                    {
                                        // A failed category lookup only records the failure in
                                        // xRetVal. The loop carries on, and that recorded response
                                        // is what the method returns if no later step sets
                                        // another.
                                        var xCategoryResponse = createCRSPackageCategories(ref xCRSExtrasProductTypeID, ref xCRSExtrasTaxedProductTypeID, mChannelID);
                                        if (!xCategoryResponse.Result)
                                            xRetVal = xCategoryResponse;

                                        var xWebProducts = loadProductsFromWeb();
                                        foreach (int xProductID in xPackageProductIDs)
                                        {
                                            var xPMSProd = SdhProducts.GetProduct(xProductID);
                                            // Only active non-accommodation products are uploaded
                                            // as extras. Other products listed in the package are
                                            // passed over without a message.
                                            if (xPMSProd != null && GarletorCache.IsNonAccommodation(xPMSProd.ProductID) && xPMSProd.IsActive && xPMSProd.ProductID == xProductID)
                                            {
                                                // A product type with at least one tax ID goes into
                                                // the taxed extras category.
                                                var xTaxIDs = SdhTaxes.GetTaxIDs(xPMSProd.ProductTypeID);
                                                if (xTaxIDs != null)
                                                    xTaxed = xTaxIDs.Count > 0;

                                                int xCRSProductTypeID = xTaxed ? xCRSExtrasTaxedProductTypeID : xCRSExtrasProductTypeID;
                                                bool xUpload = true;
                                                if (xWebProducts != null)
                                                {
                                                    // An extra already on the service in the same
                                                    // category, with the same Code and Description, is
                                                    // not uploaded again. A null web product list means
                                                    // every extra is uploaded.
                                                    foreach (var xWebProduct in xWebProducts)
                                                    {
                                                        if (xWebProduct.ProductTypeID == xCRSProductTypeID && xWebProduct.Code == xPMSProd.Name && xWebProduct.Description == xPMSProd.Description)
                                                        {
                                                            xUpload = false;
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (xUpload && !uploadProductToCRSPackageCatrgory(xPMSProd, mChannelID, xCRSProductTypeID, xTaxed))
                                                {
                                                    return new ResponseStruct
                                                    {
                                                        Result = false,
                                                        MessageText = "Could not upload " + mVenueChannelInfo.mChannel.Name + " Package Product, " + xPMSProd.Name + " - " + xPMSProd.ProductID + ", please try again !"
                                                    };
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            bool xRateUploaded;
                            // A rate used in several slots has its values uploaded only once.
                            // Later slots count it as uploaded and only repeat the channel
                            // registration.
                            if (!xUploadedRateIDs.Contains(xRateNameID))
                            {
                                xUploadedRateIDs.Add(xRateNameID);
                                xRateUploaded = UploadRate(xRateNameID);
                            }
                            else
                                xRateUploaded = true;

                            // Either a failed rate upload or a rejected channel registration stops
                            // the slot loop and marks the call as failed.
                            if (!xRateUploaded || !GarletorCache.PMS2WEB.UpdateChannelManagerRateInfo1(mChannelPropertyID, mChannelID, mVenueID, xRateName, xRateNameID, xRateDescription, xIsPackage, mVenueChannelInfo.mVenueChannel.CurrencySymbol))
                            {
                                xOK = false;
                                break;
                            }
                        }

                        // Old rate codes are removed only after every slot succeeded.
                        if (xOK)
                            GarletorCache.PMS2WEB.RemoveChannelManagementRateCodes(mChannelID, mVenueID);
                    }
                    else if (xOK && pRatesSetup.Count > 0)
                    {
                        // Own-website path. pRatesSetup[0] to [3] are read directly, so the list
                        // must hold at least four slots, as GetVenueChannelRates returns for
                        // own-website channels.
                        var xVenueChannel = new LANREVO.SdlVenueChannel();
                        xVenueChannel.CurrencySymbol = mVenueChannelInfo.mVenueChannel.CurrencySymbol.ToString();
                        // mChannelID is refreshed from the channel record, so it and
                        // xVenueChannel.ChannelID hold the same value for the package uploads
                        // below.
                        mChannelID = Convert.ToInt32(mVenueChannelInfo.mChannel.ChannelID);
                        xVenueChannel.ChannelID = mChannelID;
                        xVenueChannel.RateNameID = Convert.ToInt32(pRatesSetup[0].PublictRateID);
                        xVenueChannel.RateName = SdhRateNames.GetRateName(xVenueChannel.RateNameID);
                        xVenueChannel.CompanyRateNameID = Convert.ToInt32(pRatesSetup[0].CompanyRateID);
                        xVenueChannel.CompanyRateName = SdhRateNames.GetRateName(xVenueChannel.CompanyRateNameID);
                        xVenueChannel.RateNameID2 = Convert.ToInt32(pRatesSetup[1].PublictRateID);
                        xVenueChannel.RateName2 = SdhRateNames.GetRateName(xVenueChannel.RateNameID2);
                        xVenueChannel.CompanyRateNameID2 = Convert.ToInt32(pRatesSetup[1].CompanyRateID);
                        xVenueChannel.CompanyRateName2 = SdhRateNames.GetRateName(xVenueChannel.CompanyRateNameID2);
                        xVenueChannel.RateNameID3 = Convert.ToInt32(pRatesSetup[2].PublictRateID);
                        xVenueChannel.RateName3 = SdhRateNames.GetRateName(xVenueChannel.RateNameID3);
                        xVenueChannel.CompanyRateNameID3 = Convert.ToInt32(pRatesSetup[2].CompanyRateID);
                        xVenueChannel.CompanyRateName3 = SdhRateNames.GetRateName(xVenueChannel.CompanyRateNameID3);
                        xVenueChannel.RateNameID4 = Convert.ToInt32(pRatesSetup[3].PublictRateID);
                        xVenueChannel.RateName4 = SdhRateNames.GetRateName(xVenueChannel.RateNameID4);
                        xVenueChannel.CompanyRateNameID4 = Convert.ToInt32(pRatesSetup[3].CompanyRateID);
                        xVenueChannel.CompanyRateName4 = SdhRateNames.GetRateName(xVenueChannel.CompanyRateNameID4);

                        // Public-rate pass. Every packaged public rate needs an "included in
                        // public rate" text, and its extras must pass GetPackageProducts and then
                        // upload. The first problem returns at once with its message.
                        for (int i = 0; i < pRatesSetup.Count; i++)
                        {
                            int xRateNameID = pRatesSetup[i].PublictRateID;
                            if (GarletorCache.GetRateIsPackage(xRateNameID))
                            {
                                if (string.IsNullOrEmpty(pRatesSetup[i].IncludedPriceText))
                                    return new ResponseStruct { Result = false, MessageText = "Please Include a Description for 'Included in public rate' when a Package Rate is Selected, " + SdhRateNames.GetRateName(xRateNameID) + " !" };

                                string xMessage = string.Empty;
                                var xPackageProductIDs = GetPackageProducts(xRateNameID, out xMessage);
                                if (xPackageProductIDs == null || !string.IsNullOrEmpty(xMessage))
                                    return new ResponseStruct { Result = false, MessageText = xMessage };

                                if (xPackageProductIDs.Count > 0)
                                {
                                    // Categories are created under mChannelID and products are
                                    // uploaded under the venue-channel's ChannelID; on this path
                                    // both hold the same ID.
                                    var xResponse = UploadPackageProducts(xPackageProductIDs, mChannelID, xVenueChannel.ChannelID);
                                    if (!xResponse.Result)
                                        return new ResponseStruct { Result = false, MessageText = xResponse.MessageText };
                                }
                            }
                        }

                        xVenueChannel.IncludedPriceText = !string.IsNullOrEmpty(pRatesSetup[0].IncludedPriceText) ? pRatesSetup[0].IncludedPriceText : "";
                        xVenueChannel.IncludedPriceText2 = !string.IsNullOrEmpty(pRatesSetup[1].IncludedPriceText) ? pRatesSetup[1].IncludedPriceText : "";
                        xVenueChannel.IncludedPriceText3 = !string.IsNullOrEmpty(pRatesSetup[2].IncludedPriceText) ? pRatesSetup[2].IncludedPriceText : "";
                        xVenueChannel.IncludedPriceText4 = !string.IsNullOrEmpty(pRatesSetup[3].IncludedPriceText) ? pRatesSetup[3].IncludedPriceText : "";

                        // Company-rate pass, with the same checks against the company rate and its
                        // "included in company rate" text.
                        for (int i = 0; i < pRatesSetup.Count; i++)
                        {
                            int xRateNameID = pRatesSetup[i].CompanyRateID;
                            if (GarletorCache.GetRateIsPackage(xRateNameID))
                            {
                                if (string.IsNullOrEmpty(pRatesSetup[i].CompanyIncludedPriceText))
                                    return new ResponseStruct { Result = false, MessageText = "Please Include a Description for 'Included in company rate' when a Package Rate is Selected, " + SdhRateNames.GetRateName(xRateNameID) + " !" };

                                string xMessage = string.Empty;
                                var xPackageProductIDs = GetPackageProducts(xRateNameID, out xMessage);
                                if (xPackageProductIDs == null || !string.IsNullOrEmpty(xMessage))
                                    return new ResponseStruct { Result = false, MessageText = xMessage };

                                if (xPackageProductIDs.Count > 0)
                                {
                                    var xResponse = UploadPackageProducts(xPackageProductIDs, mChannelID, xVenueChannel.ChannelID);
                                    if (!xResponse.Result)
                                        return new ResponseStruct { Result = false, MessageText = xResponse.MessageText };
                                }
                            }
                        }

                        // Company texts follow the same rule as the public ones: a null text is
                        // stored as empty.
                        xVenueChannel.CompanyIncludedPriceText = !string.IsNullOrEmpty(pRatesSetup[0].CompanyIncludedPriceText) ? pRatesSetup[0].CompanyIncludedPriceText : "";
                        xVenueChannel.CompanyIncludedPriceText2 = !string.IsNullOrEmpty(pRatesSetup[1].CompanyIncludedPriceText) ? pRatesSetup[1].CompanyIncludedPriceText : "";
                        xVenueChannel.CompanyIncludedPriceText3 = !string.IsNullOrEmpty(pRatesSetup[2].CompanyIncludedPriceText) ? pRatesSetup[2].CompanyIncludedPriceText : "";
                        xVenueChannel.CompanyIncludedPriceText4 = !string.IsNullOrEmpty(pRatesSetup[3].CompanyIncludedPriceText) ? pRatesSetup[3].CompanyIncludedPriceText : "";

                        // Each distinct positive public rate is uploaded once. xUploadedRateIDs is
                        // shared with the company pass, so a rate used as both public and company
                        // is uploaded only once.
                        bool xPublicUploaded = false;
                        bool xCompanyUploaded = false;
                        // xPublicUploaded reflects the last slot. A slot with no rate, or with a
                        // rate already uploaded, sets it true, so the loop stops early only when
                        // an upload fails.
                        for (int i = 0; i < pRatesSetup.Count; i++)
                        {
                            int xRateNameID = Convert.ToInt32(pRatesSetup[i].PublictRateID);
                            if (xRateNameID > 0 && !xUploadedRateIDs.Contains(xRateNameID))
                            {
                                xUploadedRateIDs.Add(xRateNameID);
                                xPublicUploaded = UploadRate(xRateNameID);
                                if (!xPublicUploaded)
                                    break;
                            }
                            else
                                xPublicUploaded = true;
                        }

                        // The company pass runs only if the public pass ended in success. If it
                        // does not run, xCompanyUploaded stays false and the call fails.
                        if (xPublicUploaded)
                        {
                            for (int i = 0; i < pRatesSetup.Count; i++)
                            {
                                int xRateNameID = pRatesSetup[i].CompanyRateID;
                                if (xRateNameID > 0 && !xUploadedRateIDs.Contains(xRateNameID))
                                {
                                    xUploadedRateIDs.Add(xRateNameID);
                                    xCompanyUploaded = UploadRate(xRateNameID);
                                    if (!xCompanyUploaded)
                                        break;
                                }
                                else
                                    xCompanyUploaded = true;
                            }
                        }

                        if (xPublicUploaded && xCompanyUploaded)
                        {
                            // Descriptions and package flags are looked up for the four public
                            // rates and sent together with the serialized venue channel.
                            string xRateDescription1 = SdhRateNames.getRateDescription(xVenueChannel.RateNameID);
                            string xRateDescription2 = SdhRateNames.getRateDescription(xVenueChannel.RateNameID2);
                            string xRateDescription3 = SdhRateNames.getRateDescription(xVenueChannel.RateNameID3);
                            string xRateDescription4 = SdhRateNames.getRateDescription(xVenueChannel.RateNameID4);
                            bool xIsPackage1 = GarletorCache.GetRateIsPackage(xVenueChannel.RateNameID);
                            bool xIsPackage2 = GarletorCache.GetRateIsPackage(xVenueChannel.RateNameID2);
                            bool xIsPackage3 = GarletorCache.GetRateIsPackage(xVenueChannel.RateNameID3);
                            bool xIsPackage4 = GarletorCache.GetRateIsPackage(xVenueChannel.RateNameID4);

                            byte[] xSerializedObject;
                            using (var xStream = new MemoryStream())
                            {
                                var xBinaryFormatter = new BinaryFormatter();
                                xBinaryFormatter.Serialize(xStream, xVenueChannel);
                                xSerializedObject = xStream.ToArray();
                            }

                            if (!GarletorCache.PMS2WEB.UpdateChannelVenueRateInfoOwnWebsite(xSerializedObject, mChannelID, mVenueID, xRateDescription1, xRateDescription2, xRateDescription3, xRateDescription4, xIsPackage1, xIsPackage2, xIsPackage3, xIsPackage4))
                                xOK = false;
                        }
                        else
                        {
                            xOK = false;
                        }
                    }

                    // On success the activity is logged. On failure, the generic message is used
                    // only when no earlier step already set a failure response.
                    if (xOK)
                    {
                        GarletorActivityLog.AddActivity("User successfully uploaded channel rates.", Enums.ActivityCategory.System, -1, pActiveUserID);
                    }
                    else if (xRetVal.Result)
                    {
                        xRetVal = new ResponseStruct { Result = false, MessageText = "Could not upload channel rates, please try again !" };
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not upload channel rates", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Uploads a rate's month values from the current month onward, one service call per
            /// saved month. Which value groups are copied depends on the channel: a channel ID of 0
            /// or below copies everything. Own-website channels copy occupancy prices only for rows
            /// with a product type above 0. Other channels copy unit prices only for such rows.
            /// Groups that are not copied stay as zero-filled arrays. Returns false for a
            /// non-positive rate ID or a rejected month.
            /// </summary>
            public bool UploadRateInfo(int pRateNameID, bool pOwnWebsiteChannel, int pActiveUserID)
            {
                if (pRateNameID <= 0)
                    return false;

                bool xRetVal = true;
                try
                {
                    var xMonthRatesList = new List<SdhMonthRates>();
                    var xSavedDates = SdhMonthRates.GetAccomSavedDates(pRateNameID);
                    for (int i = 0; i < xSavedDates.Count; i++)
                    {
                        // Months before the current one are skipped. Example: when the current
                        // month is 6, saved month 5 of this year and every month of earlier years
                        // are skipped, while month 6 onward is kept.
                        if (xSavedDates[i].Year < DateTime.Now.Year || (xSavedDates[i].Year == DateTime.Now.Year && xSavedDates[i].Month < DateTime.Now.Month))
                            continue;

                        xMonthRatesList.Add(new SdhMonthRates(xSavedDates[i].Month, xSavedDates[i].Year, pRateNameID));
                    }

                    foreach (var xMonthRates in xMonthRatesList)
                    {
                        // Months with no loaded rate values are skipped.
                        if (xMonthRates.mRateVals == null)
                            continue;

                        // The first rate row's month and year are checked again against the
                        // current month before anything is built.
                        if (xMonthRates.mRateVals[0].mYear < DateTime.Now.Year || (xMonthRates.mRateVals[0].mYear == DateTime.Now.Year && xMonthRates.mRateVals[0].mMonth < DateTime.Now.Month))
                            continue;

                        var xRate = new LANREVO.SdhRate();
                        var xRateValues = new List<LANREVO.SdhRate.RateValues>();
                        for (int j = 0; j < xMonthRates.mRateVals.Count; j++)
                        {
                            var xRateVal = xMonthRates.mRateVals[j];
                            // Non-package rows tied to a product are left out. Rows with a product
                            // ID of 0 or below are sent, and so are package rows.
                            if (!xRateVal.mIsPackage && xRateVal.mProductID > 0)
                                continue;

                            bool xCopyUnit;
                            bool xCopyOccupancy;
                            bool xCopyPerPerson;
                            // Example: for an own-website channel, a row with mProductTypeID 0
                            // sends zero occupancy prices but real unit, per-person and quantity
                            // values.
                            if (mChannelID <= 0)
                            {
                                xCopyUnit = true;
                                xCopyOccupancy = true;
                                xCopyPerPerson = true;
                            }
                            else if (pOwnWebsiteChannel)
                            {
                                xCopyOccupancy = xRateVal.mProductTypeID > 0;
                                xCopyUnit = true;
                                xCopyPerPerson = true;
                            }
                            else
                            {
                                xCopyUnit = xRateVal.mProductTypeID > 0;
                                xCopyOccupancy = true;
                                xCopyPerPerson = true;
                            }

                            // Each target array is sized from its source list, while the loops
                            // below always write days 0 to 30. Every source list must therefore
                            // hold at least 31 entries.
                            var xValues = new LANREVO.SdhRate.RateValues
                            {
                                mMonthRateID = xRateVal.mMonthRateID,
                                mProductID = xRateVal.mProductID,
                                mProductTypeID = xRateVal.mProductTypeID,
                                mVenueID = xRateVal.mVenueID,
                                mMonth = xRateVal.mMonth,
                                mYear = xRateVal.mYear,
                                mRateType = xRateVal.mRateType,
                                mRateNameID = xRateVal.mRateNameID,
                                mIsActive = xRateVal.mIsActive,
                                mIsPackage = xRateVal.mIsPackage,
                                mSingle = new decimal[xRateVal.mAdult1.Count],
                                mSharing = new decimal[xRateVal.mAdult2.Count],
                                mExtraAdult = new decimal[xRateVal.mAdult3.Count],
                                mAdult4 = new decimal[xRateVal.mAdult4.Count],
                                mAdult5 = new decimal[xRateVal.mAdult5.Count],
                                mAdult6 = new decimal[xRateVal.mAdult6.Count],
                                mAdult7 = new decimal[xRateVal.mAdult7.Count],
                                mAdult8 = new decimal[xRateVal.mAdult8.Count],
                                mAdult9p = new decimal[xRateVal.mAdult9p.Count],
                                mChild1 = new decimal[xRateVal.mChild1.Count],
                                mChild2 = new decimal[xRateVal.mChild2.Count],
                                mChild3 = new decimal[xRateVal.mChild3.Count],
                                mUnit = new decimal[xRateVal.mUnit.Count],
                                mAdultpp = new decimal[xRateVal.mAdultpp.Count],
                                mChild1pp = new decimal[xRateVal.mChild1pp.Count],
                                mChild2pp = new decimal[xRateVal.mChild2pp.Count],
                                mChild3pp = new decimal[xRateVal.mChild3pp.Count],
                                mQuantity = new int[xRateVal.mQuantity.Count]
                            };

                            if (xCopyOccupancy)
                            {
                                for (int xDay = 0; xDay < 31; xDay++)
                                {
                                    xValues.mSingle[xDay] = xRateVal.mAdult1[xDay];
                                    xValues.mSharing[xDay] = xRateVal.mAdult2[xDay];
                                    xValues.mExtraAdult[xDay] = xRateVal.mAdult3[xDay];
                                    xValues.mAdult4[xDay] = xRateVal.mAdult4[xDay];
                                    xValues.mAdult5[xDay] = xRateVal.mAdult5[xDay];
                                    xValues.mAdult6[xDay] = xRateVal.mAdult6[xDay];
                                    xValues.mAdult7[xDay] = xRateVal.mAdult7[xDay];
                                    xValues.mAdult8[xDay] = xRateVal.mAdult8[xDay];
                                    xValues.mAdult9p[xDay] = xRateVal.mAdult9p[xDay];
                                    xValues.mChild1[xDay] = xRateVal.mChild1[xDay];
                                    xValues.mChild2[xDay] = xRateVal.mChild2[xDay];
                                    xValues.mChild3[xDay] = xRateVal.mChild3[xDay];
                                }
                            }

                            if (xCopyUnit)
                            {
                                for (int xDay = 0; xDay < 31; xDay++)
                                    xValues.mUnit[xDay] = xRateVal.mUnit[xDay];
                            }

                            if (xCopyPerPerson)
                            {
                                for (int xDay = 0; xDay < 31; xDay++)
                                {
                                    xValues.mAdultpp[xDay] = xRateVal.mAdultpp[xDay];
                                    xValues.mChild1pp[xDay] = xRateVal.mChild1pp[xDay];
                                    xValues.mChild2pp[xDay] = xRateVal.mChild2pp[xDay];
                                    xValues.mChild3pp[xDay] = xRateVal.mChild3pp[xDay];
                                }
                            }

                            // Quantities are copied for every row, whatever the channel.
                            for (int xDay = 0; xDay < 31; xDay++)
                                xValues.mQuantity[xDay] = xRateVal.mQuantity[xDay];

                            xRateValues.Add(xValues);
                        }

                        xRate.mRateVals = xRateValues.ToArray();
                        byte[] xSerializedObject;
                        using (var xStream = new MemoryStream())
                        {
                            var xBinaryFormatter = new BinaryFormatter();
                            xBinaryFormatter.Serialize(xStream, xRate);
                            xSerializedObject = xStream.ToArray();
                        }

                        if (!GarletorCache.PMS2WEB.UploadRateInfo(xSerializedObject))
                        {
                            xRetVal = false;
                            break;
                        }

                        // Success is set again after each month, so a rejected month breaks out of
                        // the loop with false.
                        xRetVal = true;
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not upload channel rates", ex);
                }

                // The activity entry is written even when the return value is false. The channel
                // name is the Enums.ChannelID name for positive channel IDs and empty otherwise.
                string xRateName = SdhRateNames.GetRateName(pRateNameID);
                string xChannelName = string.Empty;
                if (mChannelID > 0)
                    xChannelName = ((Enums.ChannelID)mChannelID).ToString();

                GarletorActivityLog.AddActivity("User successfully uploaded channel rates - " + xRateName + " to : " + xChannelName, Enums.ActivityCategory.System, -1, pActiveUserID);
                return xRetVal;
            }

            /// <summary>
            /// Collects the seven rule slots of pData in a fixed order: close room, minimum and
            /// maximum length of stay, closed on arrival and on departure, minimum and maximum
            /// advance. Only active slots are kept and uploaded as LANREVO.RateRule entries for
            /// this venue, channel and product type. With no active slot, nothing is sent and true
            /// is returned; otherwise the service's result is returned. Errors are logged and
            /// rethrown.
            /// </summary>
            public static bool UploadRateRules(RateRules pData, int pVenueID, int pChannelID, int pActiveUserID)
            {
                var xRules = new List<LANREVO.RateRule>();
                try
                {
                    var xRuleValues = new List<RateRuleValues>
                    {
                        pData.CloseRoom,
                        pData.MinLengthOfStay,
                        pData.MaxLengthOfStay,
                        pData.ClosedOnArrival,
                        pData.ClosedOnDeparture,
                        pData.MinAdvance,
                        pData.MaxAdvance
                    };

                    foreach (var xRuleValue in xRuleValues)
                    {
                        if (xRuleValue.Active)
                        {
                            var xRule = new LANREVO.RateRule();
                            xRule.VenueID = pVenueID;
                            xRule.ChannelID = pChannelID;
                            xRule.ProductTypeID = pData.ProductTypeID;
                            xRule.PublicRateID = xRuleValue.PublicRateID;
                            xRule.CompanyRateID = xRuleValue.CompanyRateID;
                            // The local RuleType integer is cast to the service's rule-type enum
                            // without translation. getRuleType below shows the numbering used for
                            // display.
                            xRule.Type = (LANREVO.SdlDB.RateRuleType)xRuleValue.RuleType;
                            // Advance holds the unit letter for the offset, which
                            // getOffsetTypeString later turns into a word.
                            xRule.OffsetType = xRuleValue.Advance;
                            xRule.Value = xRuleValue.Value;
                            xRule.FromDate = xRuleValue.FromDate;
                            xRule.ToDate = xRuleValue.ToDate;
                            xRules.Add(xRule);
                        }
                    }

                    if (xRules.Count > 0)
                    {
                        byte[] xSerializedObject;
                        using (var xStream = new MemoryStream())
                        {
                            var xBinaryFormatter = new BinaryFormatter();
                            xBinaryFormatter.Serialize(xStream, xRules);
                            xSerializedObject = xStream.ToArray();
                        }

                        return GarletorCache.PMS2WEB.UploadRateRules(xSerializedObject);
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not upload rate rules", ex);
                }

                return true;
            }

            /// <summary>
            /// Downloads the rules stored for this venue, channel and public/company rate pair. It
            /// orders them oldest first by DateCreated and converts each to display form. Types 0,
            /// 3 and 4 show "Yes" for a value of 1 and "No" otherwise. Other types show the number,
            /// followed by the offset unit when one is set: value 3 with offset "D" shows "3 Days".
            /// Errors are logged and rethrown.
            /// </summary>
            public static List<UploadedRateRule> GetUploadedRateRules(int pProductTypeID, int pPublicRateID, int pCompanyRateID, int pVenueID, int pChannelID)
            {
                var xRetVal = new List<UploadedRateRule>();
                try
                {
                    LANREVO.RateRule.Rule[] xRules = null;
                    byte[] xGetData = null;
                    if (GarletorCache.PMS2WEB.GetVenueChannelRateRules(pVenueID, pChannelID, pPublicRateID, pCompanyRateID, out xGetData))
                    {
                        using (var xStream = new MemoryStream(xGetData))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xRules = (LANREVO.RateRule.Rule[])xBinaryFormatter.Deserialize(xStream);
                        }
                    }

                    if (xRules != null && xRules.Length > 0)
                    {
                        foreach (var xRule in xRules.OrderBy(R => R.DateCreated).ToList())
                        {
                            string xValue;
                            if (xRule.RuleType == 0 || xRule.RuleType == 3 || xRule.RuleType == 4)
                                xValue = xRule.RuleValue == 1 ? "Yes" : "No";
                            else if (!string.IsNullOrEmpty(xRule.OffsetType))
                                xValue = xRule.RuleValue.ToString() + " " + getOffsetTypeString(xRule.OffsetType);
                            else
                                xValue = xRule.RuleValue.ToString();

                            xRetVal.Add(new UploadedRateRule
                            {
                                RuleType = xRule.RuleType,
                                RateRuleID = xRule.RateRuleID,
                                RuleText = getRuleType(xRule.RuleType),
                                Value = xValue,
                                FromDate = xRule.FromDate,
                                ToDate = xRule.ToDate,
                                DateCreated = xRule.DateCreated,
                                PublicRateID = xRule.PublicRateID,
                                CompanyRateID = xRule.CompanyRateID,
                                IsActive = xRule.IsActive
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not upload rate rules", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Deletes the rules whose IDs are in pRateRuleIDs. For an online channel, selected
            /// rules of types 0, 2, 3, 4 and 6 with a value of 1 or more also get a reset entry
            /// queued, with value 0 and RateRuleID -1. Selected rules of those types with value 0
            /// that are not marked Updated are dropped from the delete list. Reset entries are
            /// uploaded only after the delete succeeds or when nothing is left to delete. Returns
            /// false if the delete is rejected.
            /// </summary>
            public static bool DeActivateRateRules(List<int> pRateRuleIDs, int pPublicRateID, int pCompanyRateID, int pVenueID, int pChannelID, int pActiveUserID)
            {
                try
                {
                    LANREVO.RateRule.Rule[] xRules = null;
                    byte[] xGetData = null;
                    if (GarletorCache.PMS2WEB.GetVenueChannelRateRules(pVenueID, pChannelID, pPublicRateID, pCompanyRateID, out xGetData))
                    {
                        using (var xStream = new MemoryStream(xGetData))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xRules = (LANREVO.RateRule.Rule[])xBinaryFormatter.Deserialize(xStream);
                        }
                    }

                    if (xRules != null && xRules.Length > 0)
                    {
                        var xSelectedRules = xRules.Where(R => pRateRuleIDs.Contains(R.RateRuleID)).ToList();
                        var xResetRules = new List<LANREVO.RateRule.Rule>();
                        if (GarletorCache.IsOnlineChannel(pChannelID))
                        {
                            for (int i = 0; i < xSelectedRules.Count; i++)
                            {
                                int xRuleType = xSelectedRules[i].RuleType;
                                // Types 1 and 5 (Min LOS and Min Advance in getRuleType) are
                                // neither reset nor dropped, so they are deleted as selected.
                                if (xRuleType != 0 && xRuleType != 2 && xRuleType != 3 && xRuleType != 4 && xRuleType != 6)
                                    continue;

                                if (xSelectedRules[i].RuleValue >= 1)
                                {
                                    var xResetRule = xSelectedRules[i];
                                    xResetRule.RuleValue = 0;
                                    xResetRule.Updated = false;
                                    xResetRule.RateRuleID = -1;
                                    xResetRules.Add(xResetRule);
                                }
                                else if (!xSelectedRules[i].Updated)
                                {
                                    // Removing the current item and stepping i back keeps the
                                    // index on the next rule that has not been visited.
                                    xSelectedRules.Remove(xSelectedRules[i]);
                                    i--;
                                }
                            }
                        }

                        byte[] xSerializedObject = null;
                        if (!GarletorCache.ListIsNullOrEmpty(xSelectedRules))
                        {
                            using (var xStream = new MemoryStream())
                            {
                                var xBinaryFormatter = new BinaryFormatter();
                                xBinaryFormatter.Serialize(xStream, xSelectedRules);
                                xSerializedObject = xStream.ToArray();
                            }
                        }

                        // An empty selection skips the delete call and counts as success, so
                        // pending reset entries are still uploaded. The second argument is true
                        // for channels that are not online.
                        if (GarletorCache.ListIsNullOrEmpty(xSelectedRules) || GarletorCache.PMS2WEB.DeleteRateRules(xSerializedObject, !GarletorCache.IsOnlineChannel(pChannelID)))
                        {
                            if (!GarletorCache.ListIsNullOrEmpty(xResetRules))
                            {
                                using (var xStream = new MemoryStream())
                                {
                                    var xBinaryFormatter = new BinaryFormatter();
                                    xBinaryFormatter.Serialize(xStream, xResetRules);
                                    xSerializedObject = xStream.ToArray();
                                }

                                return GarletorCache.PMS2WEB.UploadRateRules(xSerializedObject);
                            }
                        }
                        else
                            return false;
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not upload rate rules", ex);
                }

                return true;
            }

            /// <summary>
            /// Expands a one-letter offset unit, H, D, M or Y, into its word. Any other value is
            /// returned unchanged.
            /// </summary>
            private static string getOffsetTypeString(string pOffsetType)
            {
                switch (pOffsetType)
                {
                    case "H":
                        return "Hours";
                    case "D":
                        return "Days";
                    case "M":
                        return "Months";
                    case "Y":
                        return "Years";
                }

                return pOffsetType;
            }

            /// <summary>
            /// Display names for rule type codes 0 to 6, the same codes UploadRateRules casts and
            /// GetUploadedRateRules reads. An unknown code gives an empty string.
            /// </summary>
            private static string getRuleType(int pRuleTypeID)
            {
                switch (pRuleTypeID)
                {
                    case 0:
                        return "Closed";
                    case 3:
                        return "Closed On Arrival";
                    case 4:
                        return "Closed On Departure";
                    case 2:
                        return "Max LOS";
                    case 1:
                        return "Min LOS";
                    case 6:
                        return "Max Advance";
                    case 5:
                        return "Min Advance";
                    default:
                        return string.Empty;
                }
            }

            /// <summary>
            /// Makes sure both extras categories, "Package Extras" and "Package Extras (Taxed)",
            /// exist on the service for this channel and venue, and fills the ref IDs. An ID
            /// already above 0 is kept without a call, so repeated calls within one upload look up
            /// each category only once. A missing category is first searched by name and created
            /// only if not found. A failed create returns a failure at once, so if the untaxed
            /// create fails the taxed category is never checked.
            /// </summary>
            private ResponseStruct createCRSPackageCategories(ref int pCRSExtrasProductTypeID, ref int pCRSExtrasTaxedProductTypeID, int pChannelID)
            {
                var xRetVal = new ResponseStruct { Result = true, MessageText = "" };
                if (pCRSExtrasProductTypeID <= 0)
                {
                    // The lookup's own return value is ignored; only the out ID decides whether to
                    // create the category.
                    GarletorCache.PMS2WEB.ProductTypeExists(pChannelID, mVenueID, "Package Extras", -1, out pCRSExtrasProductTypeID);
                    if (pCRSExtrasProductTypeID <= 0)
                    {
                        pCRSExtrasProductTypeID = createCRSProdPackageCategory(pChannelID, false);
                        if (pCRSExtrasProductTypeID <= 0)
                            return new ResponseStruct { Result = false, MessageText = "Could not upload Package Products Category, please try again !" };
                    }
                }

                if (pCRSExtrasTaxedProductTypeID <= 0)
                {
                    GarletorCache.PMS2WEB.ProductTypeExists(pChannelID, mVenueID, "Package Extras (Taxed)", -1, out pCRSExtrasTaxedProductTypeID);
                    if (pCRSExtrasTaxedProductTypeID <= 0)
                    {
                        pCRSExtrasTaxedProductTypeID = createCRSProdPackageCategory(pChannelID, true);
                        if (pCRSExtrasTaxedProductTypeID <= 0)
                            return new ResponseStruct { Result = false, MessageText = "Could not upload Package Products Category, please try again !" };
                    }
                }

                return xRetVal;
            }

            /// <summary>
            /// Creates one extras category with no levies and the given tax flag, using the
            /// category name as its description. It returns the ID the service hands back through
            /// the out parameter; callers treat an ID of 0 or below as failure.
            /// </summary>
            private int createCRSProdPackageCategory(int pChannelID, bool pTaxed)
            {
                int xRetVal = -1;
                var xProductType = new LANREVO.SdlProductType();
                xProductType.ChannelID = pChannelID;
                xProductType.VenueID = mVenueID;
                xProductType.Type = pTaxed ? "Package Extras (Taxed)" : "Package Extras";
                xProductType.Description = xProductType.Type;
                xProductType.Levy1Applied = false;
                xProductType.Levy2Applied = false;
                xProductType.Taxed = pTaxed;

                byte[] xSerializedObject;
                using (var xStream = new MemoryStream())
                {
                    var xBinaryFormatter = new BinaryFormatter();
                    xBinaryFormatter.Serialize(xStream, xProductType);
                    xSerializedObject = xStream.ToArray();
                }

                GarletorCache.PMS2WEB.UploadProductTypeInfo(xSerializedObject, out xRetVal);
                return xRetVal;
            }

            /// <summary>
            /// Uploads one local product as a new extra (ProductID -1) in the given category. Code
            /// and Description come from the local product, the price is converted to decimal, the
            /// extra is hidden from web display, quantity is capped at 1, and PMSProductID points
            /// back to the local product. The type text matches the category name chosen by pTaxed.
            /// Returns the service's result, and the new remote ID is discarded.
            /// </summary>
            private bool uploadProductToCRSPackageCatrgory(SdhProduct pPMSProd, int pChannelID, int pCRSProductTypeID, bool pTaxed)
            {
                var xProduct = new LANREVO.SdlProduct();
                xProduct.ProductID = -1;
                xProduct.VenueID = mVenueID;
                xProduct.ChannelID = pChannelID;
                xProduct.Code = pPMSProd.Name;
                xProduct.Description = pPMSProd.Description;
                xProduct.DisplayOnWeb = false;
                xProduct.MaxQuantity = 1;
                xProduct.Type = pTaxed ? "Package Extras (Taxed)" : "Package Extras";
                xProduct.Price = Convert.ToDecimal(pPMSProd.Price);
                xProduct.ProductTypeID = pCRSProductTypeID;
                xProduct.PMSProductID = pPMSProd.ProductID;

                int xProductID = -1;
                byte[] xSerializedObject;
                using (var xStream = new MemoryStream())
                {
                    var xBinaryFormatter = new BinaryFormatter();
                    xBinaryFormatter.Serialize(xStream, xProduct);
                    xSerializedObject = xStream.ToArray();
                }

                return GarletorCache.PMS2WEB.UploadProductInfo(xSerializedObject, out xProductID);
            }

            /// <summary>
            /// Returns the extra product IDs in a package rate's current-month values, in row
            /// order. It returns null with pMessage set when any extra has rate type 2 or when
            /// there are more than ten. A rate with no loaded values gives an empty list. A product
            /// that appears in several rows is listed once per row and counts toward the limit each
            /// time. Callers treat null or a non-empty message as rejection.
            /// </summary>
            public List<int> GetPackageProducts(int pRateNameID, out string pMessage)
            {
                pMessage = string.Empty;
                var xRetVal = new List<int>();
                var xMonthRates = new SdhMonthRates();
                xMonthRates.Load(pRateNameID, DateTime.Now.Month, DateTime.Now.Year);
                if (xMonthRates.mRateVals != null)
                {
                    foreach (var xRateVal in xMonthRates.mRateVals)
                    {
                        if (xRateVal.mProductID >= 0)
                        {
                            if (xRateVal.mRateType == 2)
                            {
                                pMessage = "Package rate selected has an invalid rate for the Extra product, " + SdhProducts.GetProductDescription(xRateVal.mProductID) + ".\nRates for the extras must be a Per Person or Per Unit rate";
                                return null;
                            }

                            xRetVal.Add(xRateVal.mProductID);
                        }
                    }

                    // Eleven IDs give Count 11 and the limit message; exactly ten pass.
                    if (xRetVal.Count > 10)
                    {
                        pMessage = "Maximum 10 extra products per package permitted.\nPlease correct.";
                        return null;
                    }
                }

                return xRetVal;
            }

            /// <summary>
            /// Uploads a package's active non-accommodation extras into the untaxed or taxed extras
            /// category. Categories are looked up or created under pChannelID, while the products
            /// are uploaded under pOwnWebsiteChanneID. Extras already on the service with the same
            /// category, Code and Description are skipped. A failed upload sets a failure response
            /// but the loop continues, so the returned message names the last product that failed.
            /// </summary>
            public ResponseStruct UploadPackageProducts(List<int> pPackageProductIDs, int pChannelID, int pOwnWebsiteChanneID)
            {
                var xRetVal = new ResponseStruct { Result = true, MessageText = "" };
                int xCRSExtrasProductTypeID = -1;
                int xCRSExtrasTaxedProductTypeID = -1;
                bool xTaxed = false;
                createCRSPackageCategories(ref xCRSExtrasProductTypeID, ref xCRSExtrasTaxedProductTypeID, pChannelID);
                var xWebProducts = loadProductsFromWeb();
                foreach (int xProductID in pPackageProductIDs)
                {
                    var xPMSProd = SdhProducts.GetProduct(xProductID);
                    if (xPMSProd != null && GarletorCache.IsNonAccommodation(xPMSProd.ProductID) && xPMSProd.IsActive && xPMSProd.ProductID == xProductID)
                    {
                        var xTaxIDs = SdhTaxes.GetTaxIDs(xPMSProd.ProductTypeID);
                        if (xTaxIDs != null)
                            xTaxed = xTaxIDs.Count > 0;

                        int xCRSProductTypeID = xTaxed ? xCRSExtrasTaxedProductTypeID : xCRSExtrasProductTypeID;
                        bool xUpload = true;
                        if (xWebProducts != null)
                        {
                            foreach (var xWebProduct in xWebProducts)
                            {
                                if (xWebProduct.ProductTypeID == xCRSProductTypeID && xWebProduct.Code == xPMSProd.Name && xWebProduct.Description == xPMSProd.Description)
                                {
                                    xUpload = false;
                                    break;
                                }
                            }
                        }

                        if (xUpload && !uploadProductToCRSPackageCatrgory(xPMSProd, pOwnWebsiteChanneID, xCRSProductTypeID, xTaxed))
                        {
                            xRetVal = new ResponseStruct
                            {
                                Result = false,
                                MessageText = "Could not upload Own Website Package Product, " + xPMSProd.Name + " - " + xPMSProd.ProductID + ", please try again !"
                            };
                        }
                    }
                }

                return xRetVal;
            }

            /// <summary>
            /// Downloads the venue's products from the service. It returns null when the service
            /// returns false or on any exception, and callers read null as "nothing on the service
            /// to skip".
            /// </summary>
            public LANREVO.SdlProduct[] loadProductsFromWeb()
            {
                LANREVO.SdlProduct[] xRetVal = null;
                try
                {
                    byte[] xGetData = null;
                    if (GarletorCache.PMS2WEB.DownloadVenueProducts(mVenueID, out xGetData))
                    {
                        using (var xStream = new MemoryStream(xGetData))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xRetVal = (LANREVO.SdlProduct[])xBinaryFormatter.Deserialize(xStream);
                        }
                    }
                }
                catch
                {
                    xRetVal = null;
                }

                return xRetVal;
            }

            /// <summary>
            /// Same month-by-month upload as UploadRateInfo, but the copy groups come from the
            /// bound channel record instead of parameters. A null mChannel copies every group. An
            /// own-website channel copies occupancy prices only for rows with a product type. Any
            /// other channel copies unit prices only for such rows. No activity entry is written.
            /// Returns false for a rate ID of 0 or below or for a rejected month. Errors are logged
            /// and rethrown with the strNotSaveRate resource text.
            /// </summary>
            public bool UploadRate(int pRateNameID)
            {
                if (pRateNameID <= 0)
                    return false;

                bool xRetVal = true;
                try
                {
                    var xMonthRatesList = new List<SdhMonthRates>();
                    var xSavedDates = SdhMonthRates.GetAccomSavedDates(pRateNameID);
                    for (int i = 0; i < xSavedDates.Count; i++)
                    {
                        if (xSavedDates[i].Year < DateTime.Now.Year || (xSavedDates[i].Year == DateTime.Now.Year && xSavedDates[i].Month < DateTime.Now.Month))
                            continue;

                        xMonthRatesList.Add(new SdhMonthRates(xSavedDates[i].Month, xSavedDates[i].Year, pRateNameID));
                    }

                    foreach (var xMonthRates in xMonthRatesList)
                    {
                        if (xMonthRates.mRateVals == null)
                            continue;

                        if (xMonthRates.mRateVals[0].mYear < DateTime.Now.Year || (xMonthRates.mRateVals[0].mYear == DateTime.Now.Year && xMonthRates.mRateVals[0].mMonth < DateTime.Now.Month))
                            continue;

                        var xRate = new LANREVO.SdhRate();
                        var xRateValues = new List<LANREVO.SdhRate.RateValues>();
                        for (int j = 0; j < xMonthRates.mRateVals.Count; j++)
                        {
                            var xRateVal = xMonthRates.mRateVals[j];
                            if (!xRateVal.mIsPackage && xRateVal.mProductID > 0)
                                continue;

                            bool xCopyUnit;
                            bool xCopyOccupancy;
                            bool xCopyPerPerson;
                            if (mVenueChannelInfo.mChannel == null)
                            {
                                xCopyUnit = true;
                                xCopyOccupancy = true;
                                xCopyPerPerson = true;
                            }
                            else if (mVenueChannelInfo.mChannel.OwnWebsiteChannel)
                            {
                                xCopyOccupancy = xRateVal.mProductTypeID > 0;
                                xCopyUnit = true;
                                xCopyPerPerson = true;
                            }
                            else
                            {
                                xCopyUnit = xRateVal.mProductTypeID > 0;
                                xCopyOccupancy = true;
                                xCopyPerPerson = true;
                            }

                            // Arrays are sized to each source list, while the day loops below
                            // always write indices 0 to 30.
                            var xValues = new LANREVO.SdhRate.RateValues
                            {
                                mMonthRateID = xRateVal.mMonthRateID,
                                mProductID = xRateVal.mProductID,
                                mProductTypeID = xRateVal.mProductTypeID,
                                mVenueID = xRateVal.mVenueID,
                                mMonth = xRateVal.mMonth,
                                mYear = xRateVal.mYear,
                                mRateType = xRateVal.mRateType,
                                mRateNameID = xRateVal.mRateNameID,
                                mIsActive = xRateVal.mIsActive,
                                mIsPackage = xRateVal.mIsPackage,
                                mSingle = new decimal[xRateVal.mAdult1.Count],
                                mSharing = new decimal[xRateVal.mAdult2.Count],
                                mExtraAdult = new decimal[xRateVal.mAdult3.Count],
                                mAdult4 = new decimal[xRateVal.mAdult4.Count],
                                mAdult5 = new decimal[xRateVal.mAdult5.Count],
                                mAdult6 = new decimal[xRateVal.mAdult6.Count],
                                mAdult7 = new decimal[xRateVal.mAdult7.Count],
                                mAdult8 = new decimal[xRateVal.mAdult8.Count],
                                mAdult9p = new decimal[xRateVal.mAdult9p.Count],
                                mChild1 = new decimal[xRateVal.mChild1.Count],
                                mChild2 = new decimal[xRateVal.mChild2.Count],
                                mChild3 = new decimal[xRateVal.mChild3.Count],
                                mUnit = new decimal[xRateVal.mUnit.Count],
                                mAdultpp = new decimal[xRateVal.mAdultpp.Count],
                                mChild1pp = new decimal[xRateVal.mChild1pp.Count],
                                mChild2pp = new decimal[xRateVal.mChild2pp.Count],
                                mChild3pp = new decimal[xRateVal.mChild3pp.Count],
                                mQuantity = new int[xRateVal.mQuantity.Count]
                            };

                            // Example: for a channel that is not own-website, a row with
                            // mProductTypeID 0 keeps zero unit prices but still sends its
                            // occupancy, per-person and quantity values.
                            if (xCopyOccupancy)
                            {
                                for (int xDay = 0; xDay < 31; xDay++)
                                {
                                    xValues.mSingle[xDay] = xRateVal.mAdult1[xDay];
                                    xValues.mSharing[xDay] = xRateVal.mAdult2[xDay];
                                    xValues.mExtraAdult[xDay] = xRateVal.mAdult3[xDay];
                                    xValues.mAdult4[xDay] = xRateVal.mAdult4[xDay];
                                    xValues.mAdult5[xDay] = xRateVal.mAdult5[xDay];
                                    xValues.mAdult6[xDay] = xRateVal.mAdult6[xDay];
                                    xValues.mAdult7[xDay] = xRateVal.mAdult7[xDay];
                                    xValues.mAdult8[xDay] = xRateVal.mAdult8[xDay];
                                    xValues.mAdult9p[xDay] = xRateVal.mAdult9p[xDay];
                                    xValues.mChild1[xDay] = xRateVal.mChild1[xDay];
                                    xValues.mChild2[xDay] = xRateVal.mChild2[xDay];
                                    xValues.mChild3[xDay] = xRateVal.mChild3[xDay];
                                }
                            }

                            if (xCopyUnit)
                            {
                                for (int xDay = 0; xDay < 31; xDay++)
                                    xValues.mUnit[xDay] = xRateVal.mUnit[xDay];
                            }

                            if (xCopyPerPerson)
                            {
                                for (int xDay = 0; xDay < 31; xDay++)
                                {
                                    xValues.mAdultpp[xDay] = xRateVal.mAdultpp[xDay];
                                    xValues.mChild1pp[xDay] = xRateVal.mChild1pp[xDay];
                                    xValues.mChild2pp[xDay] = xRateVal.mChild2pp[xDay];
                                    xValues.mChild3pp[xDay] = xRateVal.mChild3pp[xDay];
                                }
                            }

                            for (int xDay = 0; xDay < 31; xDay++)
                                xValues.mQuantity[xDay] = xRateVal.mQuantity[xDay];

                            xRateValues.Add(xValues);
                        }

                        xRate.mRateVals = xRateValues.ToArray();
                        byte[] xSerializedObject;
                        using (var xStream = new MemoryStream())
                        {
                            var xBinaryFormatter = new BinaryFormatter();
                            xBinaryFormatter.Serialize(xStream, xRate);
                            xSerializedObject = xStream.ToArray();
                        }

                        if (!GarletorCache.PMS2WEB.UploadRateInfo(xSerializedObject))
                        {
                            xRetVal = false;
                            break;
                        }

                        xRetVal = true;
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception(GarletorResources.getValue("strNotSaveRate"), ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Display row for one stored rate rule, built by GetUploadedRateRules. Value is
            /// already formatted text, such as "Yes" or "3 Days".
            /// </summary>
            public class UploadedRateRule
            {
                public int RateRuleID;
                public int RuleType;
                public string RuleText;
                public string Value;
                public DateTime FromDate;
                public DateTime ToDate;
                public DateTime DateCreated;
                public int PublicRateID;
                public int CompanyRateID;
                public bool IsActive;
            }

            /// <summary>
            /// Input to UploadRateRules: one product type and one slot per kind of rule. Each slot
            /// is uploaded only if its Active flag is set.
            /// </summary>
            public class RateRules
            {
                public int ProductTypeID;
                public RateRuleValues CloseRoom;
                public RateRuleValues MinLengthOfStay;
                public RateRuleValues MaxLengthOfStay;
                public RateRuleValues ClosedOnArrival;
                public RateRuleValues ClosedOnDeparture;
                public RateRuleValues MinAdvance;
                public RateRuleValues MaxAdvance;
            }

            /// <summary>
            /// One rule slot. RuleType is the numeric rule code, Value is the count or the 1/0
            /// flag, Advance is the optional unit letter (H, D, M or Y), and the public/company
            /// rate pair says which rates the rule applies to.
            /// </summary>
            public class RateRuleValues
            {
                public int RuleType;
                public bool Active;
                public int Value;
                public DateTime FromDate;
                public DateTime ToDate;
                public string Advance;
                public int PublicRateID;
                public int CompanyRateID;
            }
        }
        #endregion

        #region Binary Uploads/Downloads

        /// <summary>
        /// Downloads every channel configured for the venue. Each entry pairs the channel with its
        /// venue-channel link and product IDs. The service URL and venue ID are logged first at
        /// LogType.All. Errors are only logged, so callers get an empty list both when the service
        /// returns false and when something throws.
        /// </summary>
        public static List<LANREVO.VenueChannelInfo> GetVenueChannels(int pVenueID)
        {
            var xRetVal = new List<LANREVO.VenueChannelInfo>();
            try
            {
                var xGetData = new byte[] { };
                Utils.WriteLog(GarletorCache.PMS2WEB.Url, Utils.LogType.All);
                Utils.WriteLog("pVenueID - " + pVenueID.ToString(), Utils.LogType.All);
                if (GarletorCache.PMS2WEB.DownloadVenueChannels(pVenueID, out xGetData))
                {
                    using (var xStream = new MemoryStream(xGetData))
                    {
                        var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                        xRetVal = ((LANREVO.VenueChannelInfo[])xBinaryFormatter.Deserialize(xStream)).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
            }
            return xRetVal;
        }
        /// <summary>
        /// Maps the downloaded channels to the local Structs.VenueChannelInfo form, keeping their
        /// order. Errors give an empty or partial list.
        /// </summary>
        public static List<Structs.VenueChannelInfo> GetVenueChannels1(int pVenueID)
        {
            var xRetVal = new List<Structs.VenueChannelInfo>();
            try
            {
                var xTemp = GetVenueChannels(pVenueID);
                if (!GarletorCache.ListIsNullOrEmpty(xTemp))
                {
                    for (int i = 0; i < xTemp.Count; i++)
                    {
                        xRetVal.Add(new Structs.VenueChannelInfo
                        {
                            mChannel = GarletorChannel.Map(xTemp[i].mChannel),
                            mVenueChannel = GarletorVenueChannel.Map(xTemp[i].mVenueChannel),
                            ProductIDs = xTemp[i].ProductIDs,
                        });
                    }

                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
            }
            return xRetVal;
        }

        /// <summary>
        /// Returns the mapped channel with pChannelID, downloading the full list on each call. When
        /// the channel is missing or the download fails, a default VenueChannelInfo is returned.
        /// </summary>
        public static Structs.VenueChannelInfo GetVenueChannel(int pVenueID, int pChannelID)
        {
            try
            {
                var xTemp = GetVenueChannels(pVenueID);
                if (!GarletorCache.ListIsNullOrEmpty(xTemp))
                {
                    for (int i = 0; i < xTemp.Count; i++)
                    {
                        if (xTemp[i].mChannel.ChannelID == pChannelID)
                        {
                            return new Structs.VenueChannelInfo
                            {
                                mChannel = GarletorChannel.Map(xTemp[i].mChannel),
                                mVenueChannel = GarletorVenueChannel.Map(xTemp[i].mVenueChannel),
                                ProductIDs = xTemp[i].ProductIDs
                            };
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
            }

            return new Structs.VenueChannelInfo();
        }

        /// <summary>
        /// Gathers the venue's channels and, only when one of them is BookingCom, the BookingCom
        /// channel properties. Both lists are created up front, so errors, which are only logged,
        /// still leave non-null lists.
        /// </summary>
        public static VenueChannelInfos GetVenueChannelInfos(int pVenueID)
        {
            var xRetVal = new VenueChannelInfos();
            xRetVal.Channels = new List<Structs.VenueChannelInfo>();
            xRetVal.ChannelProperties = new List<ChannelProperty>();
            try
            {
                xRetVal.Channels = GetVenueChannels1(pVenueID);
                var xChannel = false;
                if (xRetVal.Channels != null)
                {
                    foreach (var xTemp in xRetVal.Channels)
                    {
                        if (xTemp.mChannel.ChannelID == (int)Enums.ChannelID.BookingCom)
                        {
                            xChannel = true;
                        }
                    }
                }

                if (xChannel)
                {
                    var xGetData = new byte[] { };
                    // Only BookingCom channel properties are fetched, even when the venue has
                    // other channels.
                    if (GarletorCache.PMS2WEB.DownloadChannelPropertyInfo(pVenueID, (int)Enums.ChannelID.BookingCom, out xGetData))
                    {
                        var xTempRetVal = new LANREVO.ChannelProperty[] { };
                        using (var xStream = new MemoryStream(xGetData))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xTempRetVal = (LANREVO.ChannelProperty[])xBinaryFormatter.Deserialize(xStream);
                        }

                        if (xTempRetVal != null && xTempRetVal.Length > 0)
                        {
                            for (int i = 0; i < xTempRetVal.Length; i++)
                            {
                                xRetVal.ChannelProperties.Add(ChannelProperty.Map(xTempRetVal[i]));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
            }

            return xRetVal;
        }

        #region Retrieves

        /// <summary>
        /// Static entry for GetVenueChannelsRates. The method reads its venue data from the cache,
        /// so -1 is passed for both IDs.
        /// </summary>
        public static List<Rates> GetVenueChannelsRates(string[] pRates)
        {
            var xHelper = new ChannelManagementVenue(-1, -1);
            return xHelper.GetVenueChannelsRates(pRates);
        }

        /// <summary>
        /// Binds the helper to pVenue's own ID with channel -1 and forwards.
        /// </summary>
        public static ResponseStruct UploadVenueDetails(GarletorVenueInfo pVenue, int pActiveUserID)
        {
            var xHelper = new ChannelManagementVenue(pVenue.VenueID, -1);
            return xHelper.UploadVenueDetails(pVenue, pActiveUserID);
        }

        /// <summary>
        /// Binds to pVenueID and forwards. The helper downloads the current channel list from the
        /// service itself.
        /// </summary>
        public static ResponseStruct UploadVenueChannels(List<UploadVenueChannelModel> pData, int pVenueID, int pActiveUserID)
        {
            var xHelper = new ChannelManagementVenue(pVenueID, -1);
            return xHelper.UploadVenueChannels(pData, pActiveUserID);
        }

        /// <summary>
        /// Maps local VenueChannelInfo entries back to LANREVO form and uploads them as one array.
        /// The service's message comes back through pMessage; an exception puts its own message
        /// there and returns false.
        /// </summary>
        public static bool UploadVenueChannels(Structs.VenueChannelInfo[] pVenueChannels, out string pMessage)
        {
            try
            {
                List<LANREVO.VenueChannelInfo> temp = new List<LANREVO.VenueChannelInfo>();
                foreach (Structs.VenueChannelInfo xTemp in pVenueChannels)
                {
                    temp.Add(new LANREVO.VenueChannelInfo()
                    {
                        mChannel = GarletorChannel.Map(xTemp.mChannel),
                        mVenueChannel = GarletorVenueChannel.Map(xTemp.mVenueChannel),
                        ProductIDs = xTemp.ProductIDs
                    });
                }

                byte[] xSerializedObject = null;
                using (var xStream = new MemoryStream())
                {
                    var xBinaryFormatter = new BinaryFormatter();
                    xBinaryFormatter.Serialize(xStream, temp.ToArray());
                    xSerializedObject = xStream.ToArray();
                }

                return GarletorCache.PMS2WEB.UploadVenueChannels(xSerializedObject, out pMessage);
            }
            catch (Exception ex)
            {
                pMessage = ex.Message;
                Utils.WriteLog(ex);
            }

            return false;
        }

        /// <summary>
        /// Binds to the venue and forwards to the delete-and-resend of reservations.
        /// </summary>
        public static ResponseStruct UploadReservations(int pVenueID, int pActiveUserID)
        {
            var xHelper = new ChannelManagementVenue(pVenueID, -1);
            return xHelper.UploadReservations(pActiveUserID);
        }

        /// <summary>
        /// Binds to the venue and forwards to the remote venue removal.
        /// </summary>
        public static ResponseStruct DeleteVenueInfoFromInternet(int pVenueID, int pActiveUserID)
        {
            var xHelper = new ChannelManagementVenue(pVenueID, -1);
            return xHelper.DeleteVenueInfoFromInternet(pActiveUserID);
        }

        /// <summary>
        /// Delegates to ChannelContracts for the channel's contract URL.
        /// </summary>
        public static string GetChannelContractURL(int pChannelID)
        {
            return ChannelContracts.GetContractUrl(pChannelID);
        }

        /// <summary>
        /// Records acceptance of a channel contract on the service with the current local time and
        /// an empty fourth argument. Only VenueID and ChannelID are taken from pContractDetails.
        /// Success logs an activity that names the channel ID.
        /// </summary>
        public static ResponseStruct SaveContractAgreement(ChannelContracts.ContractDetailsStruct pContractDetails, int pActiveUserID)
        {
            var xRetVal = new ResponseStruct { Result = false, MessageText = "Could not save Contract Agreement, please try again !" };
            if (GarletorCache.PMS2WEB.SaveContractAgreement(pContractDetails.VenueID, pContractDetails.ChannelID, DateTime.Now, string.Empty))
            {
                GarletorActivityLog.AddActivity(string.Format("User accepted contract for channel ID: {0}", pContractDetails.ChannelID), Enums.ActivityCategory.System, -1, pActiveUserID);
                xRetVal = new ResponseStruct { Result = true, MessageText = "Saved Contract Agreement !" };
            }

            return xRetVal;
        }

        #endregion

        #region Rooms

        /// <summary>
        /// Builds a rooms helper for the venue and channel and lists the eligible rooms.
        /// </summary>
        public static List<RoomsSetup> GetVenueChannelRooms(int pVenueID, int pChannelID)
        {
            var xHelper = new ChannelManagementRooms(pVenueID, pChannelID);
            return xHelper.GetVenueChannelRooms();
        }

        public static List<LANREVO.SdlRoom> GetRoomsFromWeb(int pVenueID)
        {
            return ChannelManagementRooms.GetRoomsFromWeb(pVenueID);
        }

        public static List<LANREVO.SdlRoomType> GetRoomTypesFromWeb(int pVenueID)
        {
            return ChannelManagementRooms.GetRoomTypesFromWeb(pVenueID);
        }

        /// <summary>
        /// Builds a rooms helper for the venue and channel and runs the room upload and linking.
        /// </summary>
        public static ResponseStruct UploadRoomsToChannel(List<RoomsSetup> pData, int pVenueID, int pChannelID, int pActiveUserID)
        {
            var xHelper = new ChannelManagementRooms(pVenueID, pChannelID);
            return xHelper.UploadRoomsToChannel(pData, pActiveUserID);
        }

        #endregion


        #region Rates

        /// <summary>
        /// One product row for the rooms screen. GetVenueChannelRooms fills it, and
        /// UploadRoomsToChannel uploads rows by ProductID and links or unlinks them according to
        /// Uploaded.
        /// </summary>
        public struct RoomsSetup
        {
            public int ProductID;
            public int ProductTypeID;
            public string ProductName;
            public string ProductTypeName;
            /// <summary>
            /// In GetVenueChannelRooms this says whether the product is already linked to the
            /// channel; in UploadRoomsToChannel it says whether the product should be linked.
            /// </summary>
            public bool Uploaded;
        }

        /// <summary>
        /// Stores up to two rate IDs as the venue's comma-separated CalendarDisplay, which
        /// GetVenueChannelsRates reads back. [3, 8] is saved as "3,8". A null or empty list clears
        /// the setting, and three or more IDs leave it unchanged. The venue is saved and the
        /// cache's ActiveVenue replaced in every case. Failures are logged and rethrown; otherwise
        /// the method returns true.
        /// </summary>
        public static bool UpdateCalendarDisplayRates(List<int> pRateNameIDs, int pActiveUserID)
        {
            try
            {
                var xActiveVenue = GarletorCache.ActiveVenueFromDB;
                if (pRateNameIDs != null && pRateNameIDs.Count > 0)
                {
                    if (pRateNameIDs.Count <= 2)
                    {
                        string xRateNameIDs = string.Empty;
                        for (int i = 0; i < pRateNameIDs.Count; i++)
                        {
                            if (i > 0)
                                xRateNameIDs += ",";
                            xRateNameIDs += pRateNameIDs[i];
                        }

                        if (!string.IsNullOrEmpty(xRateNameIDs))
                            xActiveVenue.CalendarDisplay = xRateNameIDs;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(xActiveVenue.CalendarDisplay))
                    {
                        xActiveVenue.CalendarDisplay = string.Empty;
                    }
                }

                xActiveVenue.Save();
                GarletorCache.ActiveVenue = xActiveVenue;
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
                throw new Exception("Could not Get Update alendar Display Rates", ex);
            }

            return true;
        }

        /// <summary>
        /// The upload relies on the channel ID and pOwnWebsiteChannel rather than on a channel
        /// record, so -1 is passed as the venue.
        /// </summary>
        public static bool UploadRateInfo(int pRateNameID, int pChannelID, bool pOwnWebsiteChannel, int pActiveUserID)
        {
            var xHelper = new ChannelManagementRates(-1, pChannelID);
            return xHelper.UploadRateInfo(pRateNameID, pOwnWebsiteChannel, pActiveUserID);
        }

        #endregion

        #region Venue Channel Rates

        /// <summary>
        /// Builds a rates helper for the venue and channel and returns the rate dropdown entries.
        /// </summary>
        public static List<Structs.ComboStruct> GetChannelRateSelection(int pVenueID, int pChannelID)
        {
            var xHelper = new ChannelManagementRates(pVenueID, pChannelID);
            return xHelper.GetChannelRateSelection();
        }

        /// <summary>
        /// Builds a rates helper for the venue and channel and returns its rate slots.
        /// </summary>
        public static List<Structs.RatesSetup> GetVenueChannelRates(int pVenueID, int pChannelID)
        {
            var xHelper = new ChannelManagementRates(pVenueID, pChannelID);
            return xHelper.GetVenueChannelRates();
        }

        /// <summary>
        /// Builds a rates helper, passing the optional channel property ID, and uploads the chosen
        /// rates.
        /// </summary>
        public static ResponseStruct UploadVenueChannelRates(List<Structs.RatesSetup> pRatesSetup, int pVenueID, int pChannelID, int pActiveUserID, int pChannelPropertyID = -1)
        {
            var xHelper = new ChannelManagementRates(pVenueID, pChannelID, pChannelPropertyID);
            return xHelper.UploadVenueChannelRates(pRatesSetup, pActiveUserID);
        }

        #endregion

        #region BookingDotCom

        /// <summary>
        /// Fetches a BookingCom hotel's data from the service and assembles a ChannelsStruct for
        /// editing. It holds the property (with the caller's property ID and hotel code forced in),
        /// the local BookingCom channel, local venue info, cancel policies, the venue's web room
        /// types, the hotel's online room types, the restaurant and the fee policies. On a false
        /// service result the struct stays empty and pMessage gets a default text if the service
        /// gave none. Exceptions put their message in pMessage.
        /// </summary>
        public static ChannelsStruct PullBookingComHotel(int pVenueID, int pChannelPropertyID, string pHotelCode, out string pMessage)
        {
            pMessage = string.Empty;
            var xRetVal = new ChannelsStruct();
            try
            {
                byte[] xSerializedObject;
                if (GarletorCache.PMS2WEB.PullBookingComHotel(pVenueID, pHotelCode, out xSerializedObject, out pMessage))
                {
                    var xTemp = new LANREVO.SdlDB.PropertyInfoStruct();
                    using (var xStream = new MemoryStream(xSerializedObject))
                    {
                        var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                        xTemp = (LANREVO.SdlDB.PropertyInfoStruct)xBinaryFormatter.Deserialize(xStream);
                    }

                    // The mapped property gets the caller's property ID and hotel code, overriding
                    // what the service returned.
                    xRetVal.ChannelProperty = ChannelProperty.Map(xTemp.ChannelProperty);
                    xRetVal.ChannelProperty.ChannelPropertyID = pChannelPropertyID;
                    xRetVal.ChannelProperty.HotelCode = pHotelCode;
                    xRetVal.HotelCode = pHotelCode;
                    xRetVal.Channel = GetVenueChannel(pVenueID, (int)Enums.ChannelID.BookingCom);
                    xRetVal.VenueInfo = new GarletorVenueInfo(pVenueID);
                    xRetVal.CancelPolicies = new List<WebRoomType.PolicySetup>();
                    // Every pulled room-rate setup becomes a cancel policy entry. The pulled Rooms
                    // become OnlineRoomTypes, while WebRoomTypes is a separate download of the
                    // venue's own room types.
                    for (int i = 0; i < xTemp.RoomRateSetups.Count; i++)
                    {
                        xRetVal.CancelPolicies.Add(WebRoomType.PolicySetup.Map(xTemp.RoomRateSetups[i]));
                    }

                    xRetVal.WebRoomTypes = ChannelManagementRooms.GetWebRoomTypes(pVenueID);
                    xRetVal.OnlineRoomTypes = new List<WebRoomType>();
                    for (int i = 0; i < xTemp.Rooms.Count; i++)
                    {
                        xRetVal.OnlineRoomTypes.Add(WebRoomType.Map(xTemp.Rooms[i]));
                    }

                    xRetVal.Restaurant = GarletorRestaurant.Map(xTemp.Restaurant);
                    // Fee policies come from the local list for this property. Each one is
                    // blanked, then filled from the pulled policy with the same Code. Local
                    // policies with no match end up with zero amount and empty texts, and pulled
                    // policies with no local counterpart are dropped.
                    xRetVal.FeePolicies = GarletorFeePolicies.LoadAll(pChannelPropertyID);
                    if (!GarletorCache.ListIsNullOrEmpty(xRetVal.FeePolicies))
                    {
                        for (int i = 0; i < xRetVal.FeePolicies.Count; i++)
                        {
                            xRetVal.FeePolicies[i].Amount = 0;
                            xRetVal.FeePolicies[i].ChargeFrequency = string.Empty;
                            xRetVal.FeePolicies[i].Condition = string.Empty;
                            xRetVal.FeePolicies[i].Coverage = string.Empty;
                            xRetVal.FeePolicies[i].PolicyType = string.Empty;
                            xRetVal.FeePolicies[i].Reserve = string.Empty;
                            xRetVal.FeePolicies[i].Type = string.Empty;
                            if (!GarletorCache.ListIsNullOrEmpty(xTemp.FeePolicies))
                            {
                                for (int j = 0; j < xTemp.FeePolicies.Count; j++)
                                {
                                    if (xRetVal.FeePolicies[i].Code == xTemp.FeePolicies[j].Code)
                                    {
                                        xRetVal.FeePolicies[i].Amount = xTemp.FeePolicies[j].Amount;
                                        xRetVal.FeePolicies[i].ChargeFrequency = xTemp.FeePolicies[j].ChargeFrequency;
                                        xRetVal.FeePolicies[i].Condition = xTemp.FeePolicies[j].Condition;
                                        xRetVal.FeePolicies[i].Coverage = xTemp.FeePolicies[j].Coverage;
                                        xRetVal.FeePolicies[i].PolicyType = xTemp.FeePolicies[j].PolicyType;
                                        xRetVal.FeePolicies[i].Reserve = xTemp.FeePolicies[j].Reserve;
                                        xRetVal.FeePolicies[i].Type = xTemp.FeePolicies[j].Type;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (string.IsNullOrEmpty(pMessage))
                {
                    pMessage = "Error pulling Booking.com hotel";
                }

            }
            catch (Exception ex)
            {
                pMessage = ex.Message;
                Utils.WriteLog(ex);
            }

            return xRetVal;
        }

        /// <summary>
        /// Sends the property, contact names and payment types to the service. The byte array is
        /// passed by ref: on success the service's returned bytes are deserialized and mapped back
        /// into pChannelProperty, so the caller's property reflects what the service returned. On
        /// failure pChannelProperty is left as it was. Exceptions are not caught here.
        /// </summary>
        public static bool UploadBookingComVenueInfo(ref ChannelProperty pChannelProperty, string pGeneralFirstname, string pGeneralLastname, List<string> pPaymentTypes, int pActiveUserID, out string pMessage)
        {
            pMessage = string.Empty;

            var xStruct = new LANREVO.SdlDB.BDCUploadStruct
            {
                VenueID = pChannelProperty.VenueID,
                GeneralFirstname = pGeneralFirstname,
                GeneralLastname = pGeneralLastname,
                PaymentTypes = pPaymentTypes,
                ChannelProperty = ChannelProperty.Map(pChannelProperty)
            };

            byte[] xSerializedObject = null;
            using (var xStream = new MemoryStream())
            {
                var xBinaryFormatter = new BinaryFormatter();
                xBinaryFormatter.Serialize(xStream, xStruct);
                xSerializedObject = xStream.ToArray();
            }

            bool xRetVal = GarletorCache.PMS2WEB.UploadBookingComVenueInfo1(ref xSerializedObject, out pMessage);

            if (xRetVal)
            {
                GarletorActivityLog.AddActivity("User successfully uploaded Booking.Com details.", Enums.ActivityCategory.System, -1, pActiveUserID);
                using (var xStream = new MemoryStream(xSerializedObject))
                {
                    var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                    xStruct = (LANREVO.SdlDB.BDCUploadStruct)xBinaryFormatter.Deserialize(xStream);
                }

                pChannelProperty = ChannelProperty.Map(xStruct.ChannelProperty);
            }

            return xRetVal;
        }

        #endregion

        #region Gallery 

        /// <summary>
        /// Uploads all the given gallery images in one call for the channel property. TagID carries
        /// the local ImageID, Tag2ID carries the BDCTagID, and IsMain is passed through. Exceptions
        /// propagate to the caller.
        /// </summary>
        public static bool UploadGalleryImages(List<GarletorImage> pImages, int pVenueID, int pChannelPropertyID)
        {
            var xImages = new List<LANREVO.SdlImage.ImageStruct>();
            for (int i = 0; i < pImages.Count; i++)
            {
                xImages.Add(new LANREVO.SdlImage.ImageStruct
                {
                    Image = pImages[i].Image,
                    Tag2ID = pImages[i].BDCTagID,
                    TagID = pImages[i].ImageID,
                    VenueID = pVenueID,
                    IsMain = pImages[i].IsMain
                });
            }

            byte[] xSerializedObject = null;
            using (var xStream = new MemoryStream())
            {
                var xBinaryFormatter = new BinaryFormatter();
                xBinaryFormatter.Serialize(xStream, xImages);
                xSerializedObject = xStream.ToArray();
            }

            return GarletorCache.PMS2WEB.UploadGalleryImages(xSerializedObject, pChannelPropertyID);
        }

        /// <summary>
        /// Removes the property's gallery images on the service. Exceptions are logged and reported
        /// as false.
        /// </summary>
        public static bool DeleteGalleryImages(int pVenueID, int pChannelPropertyID)
        {
            try
            {
                return GarletorCache.PMS2WEB.DeleteGalleryImageInfos(pVenueID, pChannelPropertyID);
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
            }

            return false;
        }

        /// <summary>
        /// Single-image form of UploadGalleryImages, with the same field mapping. Exceptions
        /// propagate.
        /// </summary>
        public static bool UploadGalleryImage(GarletorImage pImage, int pVenueID, int pChannelPropertyID)
        {
            LANREVO.SdlImage.ImageStruct xImage = new LANREVO.SdlImage.ImageStruct
            {
                Image = pImage.Image,
                Tag2ID = pImage.BDCTagID,
                TagID = pImage.ImageID,
                VenueID = pVenueID,
                IsMain = pImage.IsMain
            };

            byte[] xSerializedObject = null;
            using (var xStream = new MemoryStream())
            {
                var xBinaryFormatter = new BinaryFormatter();
                xBinaryFormatter.Serialize(xStream, xImage);
                xSerializedObject = xStream.ToArray();
            }

            return GarletorCache.PMS2WEB.UploadGalleryImageInfo1(xSerializedObject, pChannelPropertyID);
        }

        /// <summary>
        /// Downloads the property's gallery images and maps each to GarletorImage. The result is
        /// empty when the service returns false, and deserialization errors reach the caller.
        /// </summary>
        public static List<GarletorImage> LoadGalleryImages(int pVenueID, int pChannelPropertyID)
        {
            var xRetVal = new List<GarletorImage>();
            var xList = new List<LANREVO.SdlImage.ImageStruct>();
            byte[] xSerializedObject = null;
            if (GarletorCache.PMS2WEB.GetGalleryImages(pVenueID, pChannelPropertyID, out xSerializedObject))
            {
                using (var xStram = new MemoryStream(xSerializedObject))
                {
                    var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                    xList = ((LANREVO.SdlImage.ImageStruct[])xBinaryFormatter.Deserialize(xStram)).ToList();
                }

                if (!GarletorCache.ListIsNullOrEmpty(xList))
                {
                    for (int i = 0; i < xList.Count; i++)
                    {
                        xRetVal.Add(GarletorImage.Map(xList[i]));
                    }
                }
            }

            return xRetVal;
        }

        #endregion

        #region Property Info

        /// <summary>
        /// Wraps the property in a PropertyInfoStruct with only ChannelProperty set, and uploads
        /// it. The service supplies the message and the saved property ID, which starts at -1.
        /// </summary>
        public static bool SaveChannelPropertyInfo(ChannelProperty pChannelProperty, out string pMessage, out int pChannelPropertyID)
        {
            pChannelPropertyID = -1;
            pMessage = string.Empty;
            var xStruct = new LANREVO.SdlDB.PropertyInfoStruct
            {
                ChannelProperty = ChannelProperty.Map(pChannelProperty)
            };

            byte[] xSerializedObject = null;
            using (var xStream = new MemoryStream())
            {
                var xBinaryFormatter = new BinaryFormatter();
                xBinaryFormatter.Serialize(xStream, xStruct);
                xSerializedObject = xStream.ToArray();
            }

            return GarletorCache.PMS2WEB.UploadChannelPropertyInfo(xSerializedObject, out pMessage, out pChannelPropertyID);
        }
        #endregion

        #region Attractions

        /// <summary>
        /// Uploads the venue's attractions list. A null or empty list sends nothing and returns
        /// false, and so does any exception.
        /// </summary>
        public static bool SaveVenueAttractions(List<GarletorAttractions> pAttractions)
        {
            try
            {
                if (!GarletorCache.ListIsNullOrEmpty(pAttractions))
                {
                    var xTemp = new List<LANREVO.SdlAttractions>();
                    for (int i = 0; i < pAttractions.Count; i++)
                    {
                        xTemp.Add(GarletorAttractions.Map(pAttractions[i]));
                    }

                    byte[] xSerializedObject = null;
                    using (var xStream = new MemoryStream())
                    {
                        var xBinaryFormatter = new BinaryFormatter();
                        xBinaryFormatter.Serialize(xStream, xTemp);
                        xSerializedObject = xStream.ToArray();
                    }

                    return GarletorCache.PMS2WEB.SaveVenueAttractions(xSerializedObject);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
            }

            return false;
        }
        #endregion

        #region Restaurant

        /// <summary>
        /// Maps the restaurant for the venue and uploads it. Exceptions are logged and give false.
        /// </summary>
        public static bool SaveVenueRestaurant(GarletorRestaurant pRestaurant, int pVenueID)
        {
            try
            {
                byte[] xSerializedObject = null;
                var xStruct = GarletorRestaurant.Map(pRestaurant, pVenueID);
                using (var xStream = new MemoryStream())
                {
                    var xBinaryFormatter = new BinaryFormatter();
                    xBinaryFormatter.Serialize(xStream, xStruct);
                    xSerializedObject = xStream.ToArray();
                }

                return GarletorCache.PMS2WEB.UploadVenueRestaurant1(xSerializedObject);
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
            }

            return false;
        }

        #endregion

        #region Root type

        /// <summary>
        /// Asks the service to detach a room type from the channel property. Exceptions put their
        /// message in pMessage and give false.
        /// </summary>
        public static bool RemoveRoomTypeFromProperty(int pChannelPropertyID, int pProductTypeID, out string pMessage)
        {
            pMessage = string.Empty;
            try
            {
                return GarletorCache.PMS2WEB.RemoveRoomTypeFromProperty(pChannelPropertyID, pProductTypeID, out pMessage);
            }
            catch (Exception ex)
            {
                pMessage = ex.Message;
                Utils.WriteLog(ex);
            }
            return false;

        }

        /// <summary>
        /// Saves a web room type's four images locally and on the service, then uploads the room
        /// type and its images. For each slot, a supplied bitmap is saved locally, its ID stored on
        /// the local product type and queued for upload. With no bitmap, a previously stored image
        /// is deleted locally and remotely and the slot set to -1. The local product type is saved
        /// before any upload, so a later upload failure leaves the local image changes in place.
        /// </summary>
        public static bool UploadRoomTypeInfo(WebRoomType pWebRoomType, Structs.RoomTypeImageStruct pImages, out string pMessage)
        {
            pMessage = string.Empty;
            try
            {
                var xImages = new List<LANREVO.SdlImage.ImageStruct>();
                var xPMSProdType = GarletorCache.GetProductType(pWebRoomType.ProductTypeID);
                // A slot counts as supplied only when both the GarletorImage and its bitmap are
                // non-null.
                if (pImages.Image1 != null && pImages.Image1.Image != null)
                {
                    pImages.Image1.Save();
                    xPMSProdType.Image1ID = pImages.Image1.ImageID;
                    // Each entry names the remote table, image field, tag field and IsMain field
                    // for its slot, which tells the service where to store it. The four slots
                    // differ only in the digit.
                    xImages.Add(new LANREVO.SdlImage.ImageStruct
                    {
                        Image = pImages.Image1.Image,
                        TableName = "SdRoomTypes",
                        ImageFieldName = "Image1",
                        VenueID = pWebRoomType.VenueID,
                        TagID = pWebRoomType.ProductTypeID,
                        TagFieldName = "ProductTypeID",
                        Tag2ID = pImages.Image1.BDCTagID,
                        Tag2FieldName = "BDCImage1TagID",
                        IsMainFieldName = "IsMain1",
                        IsMain = pImages.Image1.IsMain
                    });
                }
                else if (xPMSProdType.Image1ID > 0)
                {
                    GarletorImage xTempImage = new GarletorImage(xPMSProdType.Image1ID);
                    xTempImage.Delete();
                    xPMSProdType.Image1ID = -1;
                    GarletorCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image1", pWebRoomType.VenueID, pWebRoomType.ProductTypeID, "ProductTypeID");
                }

                if (pImages.Image2 != null && pImages.Image2.Image != null)
                {
                    pImages.Image2.Save();
                    xPMSProdType.Image2ID = pImages.Image2.ImageID;
                    xImages.Add(new LANREVO.SdlImage.ImageStruct
                    {
                        Image = pImages.Image2.Image,
                        TableName = "SdRoomTypes",
                        ImageFieldName = "Image2",
                        VenueID = pWebRoomType.VenueID,
                        TagID = pWebRoomType.ProductTypeID,
                        TagFieldName = "ProductTypeID",
                        Tag2ID = pImages.Image2.BDCTagID,
                        Tag2FieldName = "BDCImage2TagID",
                        IsMainFieldName = "IsMain2",
                        IsMain = pImages.Image2.IsMain
                    });
                }
                else if (xPMSProdType.Image2ID > 0)
                {
                    GarletorImage xTempImage = new GarletorImage(xPMSProdType.Image2ID);
                    xTempImage.Delete();
                    xPMSProdType.Image2ID = -1;
                    GarletorCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image2", pWebRoomType.VenueID, pWebRoomType.ProductTypeID, "ProductTypeID");
                }

                if (pImages.Image3 != null && pImages.Image3.Image != null)
                {
                    pImages.Image3.Save();
                    xPMSProdType.Image3ID = pImages.Image3.ImageID;
                    xImages.Add(new LANREVO.SdlImage.ImageStruct
                    {
                        Image = pImages.Image3.Image,
                        TableName = "SdRoomTypes",
                        ImageFieldName = "Image3",
                        VenueID = pWebRoomType.VenueID,
                        TagID = pWebRoomType.ProductTypeID,
                        TagFieldName = "ProductTypeID",
                        Tag2ID = pImages.Image3.BDCTagID,
                        Tag2FieldName = "BDCImage3TagID",
                        IsMainFieldName = "IsMain3",
                        IsMain = pImages.Image3.IsMain
                    });
                }
                else if (xPMSProdType.Image3ID > 0)
                {
                    GarletorImage xTempImage = new GarletorImage(xPMSProdType.Image3ID);
                    xTempImage.Delete();
                    xPMSProdType.Image3ID = -1;
                    GarletorCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image3", pWebRoomType.VenueID, pWebRoomType.ProductTypeID, "ProductTypeID");
                }

                if (pImages.Image4 != null && pImages.Image4.Image != null)
                {
                    pImages.Image4.Save();
                    xPMSProdType.Image4ID = pImages.Image4.ImageID;
                    xImages.Add(new LANREVO.SdlImage.ImageStruct
                    {
                        Image = pImages.Image4.Image,
                        TableName = "SdRoomTypes",
                        ImageFieldName = "Image4",
                        VenueID = pWebRoomType.VenueID,
                        TagID = pWebRoomType.ProductTypeID,
                        TagFieldName = "ProductTypeID",
                        Tag2ID = pImages.Image4.BDCTagID,
                        Tag2FieldName = "BDCImage4TagID",
                        IsMainFieldName = "IsMain4",
                        IsMain = pImages.Image4.IsMain
                    });
                }
                else if (xPMSProdType.Image4ID > 0)
                {
                    GarletorImage xTempImage = new GarletorImage(xPMSProdType.Image4ID);
                    xTempImage.Delete();
                    xPMSProdType.Image4ID = -1;
                    GarletorCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image4", pWebRoomType.VenueID, pWebRoomType.ProductTypeID, "ProductTypeID");
                }

                xPMSProdType.Save();

                byte[] xSerializedObject = null;
                var xStruct = WebRoomType.Map(pWebRoomType);
                using (var xStream = new MemoryStream())
                {
                    var xBinaryFormatter = new BinaryFormatter();
                    xBinaryFormatter.Serialize(xStream, xStruct);
                    xSerializedObject = xStream.ToArray();
                }

                // A rejected room-type upload returns before the images are sent. The images call
                // then supplies the final result and message.
                if (!GarletorCache.PMS2WEB.UploadRoomTypeInfo(xSerializedObject))
                {
                    pMessage = "Error uploading roomtype";
                    return false;
                }

                using (var xStream = new MemoryStream())
                {
                    var xBinaryFormatter = new BinaryFormatter();
                    // The image list is sent even when it is empty, for example when all four
                    // slots were cleared.
                    xBinaryFormatter.Serialize(xStream, xImages);
                    xSerializedObject = xStream.ToArray();
                }

                return GarletorCache.PMS2WEB.UploadRoomTypeImages(xSerializedObject, out pMessage);
            }
            catch (Exception ex)
            {
                pMessage = ex.Message;
                Utils.WriteLog(ex);
            }
            return false;
        }
        #endregion

        #region property

        /// <summary>
        /// Removes the property on the service and logs its name on success. Errors are logged and
        /// give false.
        /// </summary>
        public static bool RemoveChannelProperty(int pChannelPropertyID, int pVenueID, string pPropertyName, int pActiveUserID)
        {
            bool xRetVal = false;
            try
            {
                xRetVal = GarletorCache.PMS2WEB.RemoveChannelProperty(pChannelPropertyID, pVenueID);
                if (xRetVal)
                {
                    GarletorActivityLog.AddActivity("User removed channel property: '" + pPropertyName + "'", Enums.ActivityCategory.System, -1, pActiveUserID);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
            }

            return xRetVal;
        }

        /// <summary>
        /// Changes the property's hotel code on the service. pOldHotelCode is used only in the
        /// activity text.
        /// </summary>
        public static bool UpdatePropertyHotelcode(int pChannelPropertyID, int pVenueID, string pPropertyName, string pOldHotelCode, string pHotelCode, int pActiveUserID)
        {
            bool xRetVal = false;
            try
            {
                xRetVal = GarletorCache.PMS2WEB.UpdatePropertyHotelcode(pChannelPropertyID, pVenueID, pHotelCode);
                if (xRetVal)
                {
                    GarletorActivityLog.AddActivity("User updated channel property hotelcode for '" + pPropertyName + "' from '" + pOldHotelCode + "' to '" + pHotelCode + "'", Enums.ActivityCategory.System, -1, pActiveUserID);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
            }

            return xRetVal;
        }


        #endregion

        #endregion

        #region HTML

        #region Lordalia

        /// <summary>
        /// An image carried as a Base64 string together with its local ID. An empty Base64Image
        /// means no image, and ImageID -1 marks a placeholder slot.
        /// </summary>
        public struct ImageStruct
        {
            public int ImageID;
            public string Base64Image;
        }

        /// <summary>
        /// Operations behind the Lordalia channel screens: specials, extra products, room types,
        /// images and guest-field settings, plus BookingCom promotions, opportunities, rate and
        /// status calls. All methods are static and take the venue or property ID as a parameter.
        /// Images move to and from the screens as Base64 strings, converted with
        /// Base64StringToBitmap and ToBase64String.
        /// </summary>
        public class ChannelManagementLordalia
        {
            private LANREVO.VenueChannelInfo mVenueChannelInfo;
            private int mVenueID;
            private int mChannelID;

            /// <summary>
            /// One extra product as shown and edited on screen. ProductID is the local product and
            /// CRS_ProductID the remote one (-1 until uploaded). Image1 to Image4 are Base64
            /// bitmaps, where an empty value means "remove".
            /// </summary>
            public struct ExtraProductDetails
            {
                public int ProductID;
                public int CRS_ProductID;
                public string Name;
                public string Description;
                public decimal UnitPrice;
                public int MaxQuantity;
                public string Image1;
                public string Image2;
                public string Image3;
                public string Image4;
            }

            /// <summary>
            /// One room type as edited on screen. RoomCount must be above 0 for UploadRoomTypes to
            /// send the room type itself, while images are handled whatever the count. Only the
            /// time of day from DisplayDateTime is used.
            /// </summary>
            public struct RoomTypeDetails
            {
                public int ProductTypeID;
                public string Name;
                public string Description;
                public string ChildPolicy;
                public int RoomCount;
                public int MaxGuests;
                public int MaxAdults;
                public int MaxChild1;
                public int MaxChild2;
                public int MaxChild3;
                public string Image1;
                public string Image2;
                public string Image3;
                public string Image4;
                public string VedioLink;
                public DateTime DisplayDateTime;
                public bool AlwaysVisible;
                public bool Smoking;
                public double FloorSize;
                public List<LANREVO.SdlRoomType.RoomTypeFacility> Facilities;
            }

            /// <summary>
            /// Venue logo plus gallery. GetImages pads the gallery to 16 entries with empty
            /// placeholders.
            /// </summary>
            public struct LordaliaChannelImages
            {
                public ImageStruct LogoImage;
                public List<ImageStruct> GalleryImages;
            }

            /// <summary>
            /// A venue special as edited on screen. Value1 and Value2 are untyped and passed to the
            /// service as they are, and RateNameID ties a package special to its rate.
            /// </summary>
            public struct LordaliaActiveSpecial
            {
                public int SpecialID;
                public string Description;
                public DateTime StartDate;
                public DateTime EndDate;
                public object Value1;
                public object Value2;
                public string Voucher;
                public int RateNameID;
            }

            /// <summary>
            /// Enforce and show flags for each guest field. They are written to the venue's
            /// EnforceOnline and ShowOnline fields and to the service's venue by
            /// UploadEnforcedFieldSettings.
            /// </summary>
            public struct LordaliaGuestFieldSettings
            {
                public bool EnforceModeOfTravel;
                public bool ShowModeOfTravel;
                public bool EnforceBusinessSource;
                public bool ShowBusinessSource;
                public bool EnforceTelNo;
                public bool ShowTelNo;
                public bool EnforceMobileNo;
                public bool ShowMobileNo;
                public bool EnforceAddress;
                public bool ShowAddress;
                public bool EnforceNationality;
                public bool ShowNationality;
                public bool EnforceIDPassport;
                public bool ShowIDPassport;
            }

            /// <summary>
            /// Binds a venue and channel like the other helpers, downloading the venue's channels
            /// and keeping the matching entry.
            /// </summary>
            public ChannelManagementLordalia(int pVenueID, int pChannelID)
            {
                mVenueChannelInfo = ChannelManagement.GetVenueChannels(pVenueID).FirstOrDefault(C => C.mChannel.ChannelID == pChannelID);
                mVenueID = pVenueID;
                mChannelID = pChannelID;
            }

            /// <summary>
            /// Uploads the venue's specials as one array, with ChannelID -1 on every entry. A
            /// package special with a package rate first needs its extras and its rate values
            /// uploaded. A package special linked to a non-package rate needs only the rate upload.
            /// Specials that fail are left out and listed one per line in the failure message,
            /// while the rest are still uploaded. A rejected upload replaces that message with a
            /// generic failure. Errors are logged and rethrown.
            /// </summary>
            public static ResponseStruct UploadSpecials(List<LordaliaActiveSpecial> pSpecials, int pVenueID, int pChannelID, int pActiveUserID)
            {
                var xRetVal = new ResponseStruct { Result = true, MessageText = "Specials uploaded successfully !" };
                try
                {
                    string xNotUploadedDescription = string.Empty;
                    var xTempList = new List<LANREVO.SdlChannelVenueSpecial>();
                    var xHelper = new ChannelManagementRates(pVenueID, pChannelID);
                    foreach (var xSpecial in pSpecials)
                    {
                        var xChannelVenueSpecial = new LANREVO.SdlChannelVenueSpecial();
                        xChannelVenueSpecial.VenueID = pVenueID;
                        xChannelVenueSpecial.ChannelID = -1;
                        xChannelVenueSpecial.ChannelVenueSpecialID = -1;
                        xChannelVenueSpecial.SpecialID = xSpecial.SpecialID;
                        xChannelVenueSpecial.Description = xSpecial.Description;
                        xChannelVenueSpecial.StartDate = xSpecial.StartDate;
                        xChannelVenueSpecial.EndDate = xSpecial.EndDate;
                        xChannelVenueSpecial.Value1 = xSpecial.Value1;
                        xChannelVenueSpecial.Value2 = xSpecial.Value2;
                        xChannelVenueSpecial.Voucher = xSpecial.Voucher;
                        xChannelVenueSpecial.RateNameID = xSpecial.RateNameID;
                        // Only package specials with a positive rate trigger uploads; every other
                        // special is sent as entered.
                        if (xChannelVenueSpecial.RateNameID > 0 && xChannelVenueSpecial.SpecialID == (int)Enums.SpecialID.Package)
                        {
                            if (GarletorCache.GetRateIsPackage(xChannelVenueSpecial.RateNameID))
                            {
                                var xMessage = string.Empty;
                                var xPackageProducts = xHelper.GetPackageProducts(xChannelVenueSpecial.RateNameID, out xMessage);
                                if (xPackageProducts == null || !string.IsNullOrEmpty(xMessage))
                                {
                                    xNotUploadedDescription += "'" + xChannelVenueSpecial.Description + "' could not be uploaded as '" + xMessage + "'" + "\n";
                                }
                                else
                                {
                                    // A package rate with no extras counts as a failure here,
                                    // because Count must be above 0 before anything is uploaded.
                                    // Categories are looked up under the special's ChannelID of
                                    // -1, while products go up under pChannelID.
                                    if (xPackageProducts.Count > 0 && xHelper.UploadPackageProducts(xPackageProducts, xChannelVenueSpecial.ChannelID, pChannelID).Result && xHelper.UploadRate(xChannelVenueSpecial.RateNameID))
                                        xTempList.Add(xChannelVenueSpecial);
                                    else
                                        xNotUploadedDescription += "'" + xChannelVenueSpecial.Description + "' could not be uploaded" + "\n";
                                }
                            }
                            else
                            {
                                if (xHelper.UploadRate(xChannelVenueSpecial.RateNameID))
                                    xTempList.Add(xChannelVenueSpecial);
                                else
                                    xNotUploadedDescription += "'" + xChannelVenueSpecial.Description + "' could not be uploaded" + "\n";
                            }
                        }
                        else
                        {
                            xTempList.Add(xChannelVenueSpecial);
                        }
                    }

                    if (!string.IsNullOrEmpty(xNotUploadedDescription))
                    {
                        xRetVal = new ResponseStruct
                        {
                            Result = false,
                            MessageText = xNotUploadedDescription
                        };
                    }

                    byte[] xSerializedObject;
                    using (var xStream = new MemoryStream())
                    {
                        var xBinaryFormatter = new BinaryFormatter();
                        xBinaryFormatter.Serialize(xStream, xTempList.ToArray());
                        xSerializedObject = xStream.ToArray();
                    }

                    if (!GarletorCache.PMS2WEB.UploadChannelVenueSpecials(-1, pVenueID, xSerializedObject))
                    {
                        xRetVal = new ResponseStruct { Result = false, MessageText = "Could not upload specials !" };
                    }

                    if (xRetVal.Result)
                    {
                        GarletorActivityLog.AddActivity("User successfully uploaded specials", Enums.ActivityCategory.System, -1, pActiveUserID);
                    }

                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not upload Specials for lordalia channel", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Replaces the venue's extra products on the service. It deletes all of them, then
            /// uploads each entry with a positive ProductID, taking code and type name from the
            /// local product and description, price and maximum quantity from the entry. After each
            /// upload the four image slots are synced and the local product is saved. The first
            /// failure stops the loop. If the initial delete is rejected, nothing is uploaded and a
            /// failure is returned.
            /// </summary>
            public static ResponseStruct UploadExtraProducts(List<ExtraProductDetails> pExtraProducts, int pVenueID, int pActiveUserID)
            {
                var xRetVal = new ResponseStruct { Result = true, MessageText = "Extra Products details uploaded successfully !" };
                try
                {
                    if (GarletorCache.PMS2WEB.DeleteVenueProducts(pVenueID))
                    {
                        for (int i = 0; i < pExtraProducts.Count; i++)
                        {
                            // ExtraProductDetails is a struct, so setting CRS_ProductID below
                            // changes only this copy. The caller's list keeps its value, while the
                            // image calls for this product use the new ID.
                            var xProduct = pExtraProducts[i];
                            if (xProduct.ProductID > 0)
                            {
                                var xTempProd = new LANREVO.SdlProduct();
                                xTempProd.VenueID = pVenueID;
                                xTempProd.Code = SdhProducts.GetProductName(xProduct.ProductID);
                                xTempProd.Type = SdhProducts.GetProductTypeName(xProduct.ProductID);
                                if (!string.IsNullOrEmpty(xProduct.Description))
                                    xTempProd.Description = xProduct.Description.Trim();
                                xTempProd.Price = xProduct.UnitPrice;
                                xTempProd.MaxQuantity = xProduct.MaxQuantity;

                                byte[] xSerializedObject;
                                using (var xStream = new MemoryStream())
                                {
                                    var xBinaryFormatter = new BinaryFormatter();
                                    xBinaryFormatter.Serialize(xStream, xTempProd);
                                    xSerializedObject = xStream.ToArray();
                                }

                                int xTempProductID = -1;
                                if (!GarletorCache.PMS2WEB.UploadProductInfo(xSerializedObject, out xTempProductID))
                                {
                                    xRetVal = new ResponseStruct
                                    {
                                        Result = false,
                                        MessageText = "Could not upload extra products, Failed while Uploading Extra" + xTempProd.Code + ", please try again !"
                                    };
                                }
                                else
                                {
                                    xProduct.CRS_ProductID = xTempProductID;
                                }

                                if (!xRetVal.Result)
                                    break;

                                //Upload Images
                                if (xRetVal.Result)
                                {
                                    var xPMSProd = SdhProducts.GetProduct(xProduct.ProductID);

                                    // An empty slot clears the image on the service first, then
                                    // deletes the local image if one exists and resets its ID to
                                    // -1.
                                    if (string.IsNullOrEmpty(xProduct.Image1))
                                    {
                                        GarletorCache.PMS2WEB.DeleteImageInfo("SdProducts", "Image1", pVenueID, xProduct.CRS_ProductID, "ProductID");
                                        if (xPMSProd.Image1ID > 0)
                                        {
                                            GarletorImage xTempImage = new GarletorImage(xPMSProd.Image1ID);
                                            xTempImage.Delete();
                                            xPMSProd.Image1ID = -1;
                                        }
                                    }
                                    else
                                    {
                                        using (var xStream = new MemoryStream())
                                        {
                                            var xBinaryFormatter = new BinaryFormatter();
                                            xBinaryFormatter.Serialize(xStream, xProduct.Image1.Base64StringToBitmap());
                                            xSerializedObject = xStream.ToArray();
                                        }

                                        // A failed image upload records the failure, but the local
                                        // image is still saved. The loop stops only after all four
                                        // slots and the product save.
                                        if (!GarletorCache.PMS2WEB.UploadImageInfo(xSerializedObject, "SdProducts", "Image1", pVenueID, xProduct.CRS_ProductID, "ProductID"))
                                        {
                                            xRetVal = new ResponseStruct
                                            {
                                                Result = false,
                                                MessageText = "Could not upload extra product, " + xProduct.Name + " image 1, please try again !"
                                            };
                                        }

                                        GarletorImage xTempImage = new GarletorImage(xPMSProd.Image1ID);
                                        xTempImage.Image = xProduct.Image1.Base64StringToBitmap();
                                        xTempImage.Save();
                                        // The saved image's ID is written back to the product, so
                                        // the product save below persists it.
                                        xPMSProd.Image1ID = xTempImage.ImageID;
                                    }

                                    if (string.IsNullOrEmpty(xProduct.Image2))
                                    {
                                        GarletorCache.PMS2WEB.DeleteImageInfo("SdProducts", "Image2", pVenueID, xProduct.CRS_ProductID, "ProductID");
                                        if (xPMSProd.Image2ID > 0)
                                        {
                                            GarletorImage xTempImage = new GarletorImage(xPMSProd.Image2ID);
                                            xTempImage.Delete();
                                            xPMSProd.Image2ID = -1;
                                        }
                                    }
                                    else
                                    {
                                        using (var xStream = new MemoryStream())
                                        {
                                            var xBinaryFormatter = new BinaryFormatter();
                                            xBinaryFormatter.Serialize(xStream, xProduct.Image2.Base64StringToBitmap());
                                            xSerializedObject = xStream.ToArray();
                                        }

                                        if (!GarletorCache.PMS2WEB.UploadImageInfo(xSerializedObject, "SdProducts", "Image2", pVenueID, xProduct.CRS_ProductID, "ProductID"))
                                        {
                                            xRetVal = new ResponseStruct
                                            {
                                                Result = false,
                                                MessageText = "Could not upload extra product, " + xProduct.Name + " image 2, please try again !"
                                            };
                                        }

                                        GarletorImage xTempImage = new GarletorImage(xPMSProd.Image2ID);
                                        xTempImage.Image = xProduct.Image2.Base64StringToBitmap();
                                        xTempImage.Save();
                                        xPMSProd.Image2ID = xTempImage.ImageID;
                                    }

                                    if (string.IsNullOrEmpty(xProduct.Image3))
                                    {
                                        GarletorCache.PMS2WEB.DeleteImageInfo("SdProducts", "Image3", pVenueID, xProduct.CRS_ProductID, "ProductID");
                                        if (xPMSProd.Image3ID > 0)
                                        {
                                            GarletorImage xTempImage = new GarletorImage(xPMSProd.Image3ID);
                                            xTempImage.Delete();
                                            xPMSProd.Image3ID = -1;
                                        }
                                    }
                                    else
                                    {
                                        using (var xStream = new MemoryStream())
                                        {
                                            var xBinaryFormatter = new BinaryFormatter();
                                            xBinaryFormatter.Serialize(xStream, xProduct.Image3.Base64StringToBitmap());
                                            xSerializedObject = xStream.ToArray();
                                        }

                                        if (!GarletorCache.PMS2WEB.UploadImageInfo(xSerializedObject, "SdProducts", "Image3", pVenueID, xProduct.CRS_ProductID, "ProductID"))
                                        {
                                            xRetVal = new ResponseStruct
                                            {
                                                Result = false,
                                                MessageText = "Could not upload extra product, " + xProduct.Name + " image 3, please try again !"
                                            };
                                        }

                                        GarletorImage xTempImage = new GarletorImage(xPMSProd.Image3ID);
                                        xTempImage.Image = xProduct.Image3.Base64StringToBitmap();
                                        xTempImage.Save();
                                        xPMSProd.Image3ID = xTempImage.ImageID;
                                    }

                                    if (string.IsNullOrEmpty(xProduct.Image4))
                                    {
                                        GarletorCache.PMS2WEB.DeleteImageInfo("SdProducts", "Image4", pVenueID, xProduct.CRS_ProductID, "ProductID");
                                        if (xPMSProd.Image4ID > 0)
                                        {
                                            GarletorImage xTempImage = new GarletorImage(xPMSProd.Image4ID);
                                            xTempImage.Delete();
                                            xPMSProd.Image4ID = -1;
                                        }
                                    }
                                    else
                                    {
                                        using (var xStream = new MemoryStream())
                                        {
                                            var xBinaryFormatter = new BinaryFormatter();
                                            xBinaryFormatter.Serialize(xStream, xProduct.Image4.Base64StringToBitmap());
                                            xSerializedObject = xStream.ToArray();
                                        }

                                        if (!GarletorCache.PMS2WEB.UploadImageInfo(xSerializedObject, "SdProducts", "Image4", pVenueID, xProduct.CRS_ProductID, "ProductID"))
                                        {
                                            xRetVal = new ResponseStruct
                                            {
                                                Result = false,
                                                MessageText = "Could not upload extra product, " + xProduct.Name + " image 4, please try again !"
                                            };
                                        }

                                        GarletorImage xTempImage = new GarletorImage(xPMSProd.Image4ID);
                                        xTempImage.Image = xProduct.Image4.Base64StringToBitmap();
                                        xTempImage.Save();
                                        xPMSProd.Image4ID = xTempImage.ImageID;
                                    }

                                    xPMSProd.Save();
                                }

                                if (!xRetVal.Result)
                                    break;
                            }

                        }
                    }
                    else
                    {
                        xRetVal = new ResponseStruct { Result = false, MessageText = "Could not upload extra products, please try again !" };
                    }

                    if (xRetVal.Result)
                    {
                        GarletorActivityLog.AddActivity("User successfully uploaded extra products details (Internet)", Enums.ActivityCategory.System, -1, pActiveUserID);
                    }

                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not upload Extra Products for lordalia channel", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Uploads room types and their images. Phase one: for each entry with a positive type
            /// ID and RoomCount above 0, the first cached product of that type triggers one
            /// room-type upload. The downloaded web room type is reused, so fields not set here
            /// keep their remote values. Phase two, for every entry with a positive type ID
            /// whatever its RoomCount, syncs four image slots and saves the local product type.
            /// Entries from GetRoomTypes have RoomCount 0, so unless the screen raises it only
            /// their images are sent.
            /// </summary>
            public static ResponseStruct UploadRoomTypes(List<RoomTypeDetails> pRoomTypes, int pVenueID)
            {
                var xRetVal = new ResponseStruct { Result = true, MessageText = "" };
                try
                {
                    var xWebRoomTypes = ChannelManagement.GetRoomTypesFromWeb(pVenueID).ToList();

                    foreach (var xRT in pRoomTypes)
                    {
                        if (xRT.ProductTypeID > 0 && xRT.RoomCount > 0)
                        {
                            // An entry whose type has no product in the cache is not uploaded in
                            // phase one.
                            foreach (var xPMSProduct in GarletorCache.Products)
                            {
                                if (xRT.ProductTypeID == xPMSProduct.ProductTypeID)
                                {
                                    if (xRT.RoomCount <= 0)
                                        break;

                                    // xWebRoomTypes holds the downloaded objects; when one is
                                    // found, its fields are set here before it is sent.
                                    var xWebRoomType = xWebRoomTypes.Find(RT => RT.ProductTypeID == xPMSProduct.ProductTypeID);
                                    if (xWebRoomType == null)
                                        xWebRoomType = new LANREVO.SdlRoomType();

                                    xWebRoomType.DisplaySequence = 0;
                                    xWebRoomType.ProductTypeID = xRT.ProductTypeID;
                                    xWebRoomType.ProductTypeName = SdhProductTypes.getName(xRT.ProductTypeID);
                                    xWebRoomType.ChildPolicy = xRT.ChildPolicy;
                                    xWebRoomType.MaxPax = xRT.MaxGuests;
                                    xWebRoomType.MaxPaxAdults = xRT.MaxAdults;
                                    xWebRoomType.MaxPaxChild1 = xRT.MaxChild1;
                                    xWebRoomType.MaxPaxChild2 = xRT.MaxChild2;
                                    xWebRoomType.MaxPaxChild3 = xRT.MaxChild3;
                                    // Only hours and minutes are sent, in 24-hour "HH:mm" form;
                                    // for example, 14:05 on any day becomes "14:05".
                                    xWebRoomType.DisplayTime = xRT.DisplayDateTime.ToString("HH:mm");
                                    xWebRoomType.AlwaysVisible = xRT.AlwaysVisible;
                                    xWebRoomType.ProductTypeDescription = xRT.Description;
                                    xWebRoomType.VideoLink = xRT.VedioLink;
                                    xWebRoomType.VenueID = pVenueID;
                                    xWebRoomType.Smoking = xRT.Smoking;
                                    xWebRoomType.FloorSize = xRT.FloorSize;
                                    xWebRoomType.Facilities = xRT.Facilities;
                                    byte[] xSerializedObject;
                                    using (var xStream = new MemoryStream())
                                    {
                                        var xBinaryFormatter = new BinaryFormatter();
                                        xBinaryFormatter.Serialize(xStream, xWebRoomType);
                                        xSerializedObject = xStream.ToArray();
                                    }

                                    // One upload per room type: the loop over products ends after
                                    // the first match, whether the upload succeeded or failed.
                                    if (GarletorCache.PMS2WEB.UploadRoomTypeInfo(xSerializedObject)) break;
                                    else
                                    {
                                        xRetVal = new ResponseStruct
                                        {
                                            Result = false,
                                            MessageText = "Could not upload room types, please try again !"
                                        };
                                        break;
                                    }
                                }

                                if (!xRetVal.Result)
                                    break;
                            }

                        }

                        if (!xRetVal.Result)
                            break;
                    }

                    foreach (var xRoomType in pRoomTypes)
                    {
                        if (xRoomType.ProductTypeID > 0)
                        {
                            var xPMSRoomType = SdhProductTypes.getProductType(xRoomType.ProductTypeID);
                            if (!string.IsNullOrEmpty(xRoomType.Image1))
                            {
                                byte[] xSerializedObject;
                                using (var xStream = new MemoryStream())
                                {
                                    var xBinaryFormatter = new BinaryFormatter();
                                    xBinaryFormatter.Serialize(xStream, xRoomType.Image1.Base64StringToBitmap());
                                    xSerializedObject = xStream.ToArray();
                                }

                                // A failed image upload breaks out of the whole room-type loop.
                                // Later room types, this one's remaining slots and its local save
                                // are all skipped.
                                if (!GarletorCache.PMS2WEB.UploadImageInfo(xSerializedObject, "SdRoomTypes", "Image1", pVenueID, xRoomType.ProductTypeID, "ProductTypeID"))
                                {
                                    xRetVal = new ResponseStruct
                                    {
                                        Result = false,
                                        MessageText = "Could not upload room type, " + xRoomType.Name + " image 1, please try again !"
                                    };
                                    break;
                                }

                                var xTempImage = new GarletorImage(xPMSRoomType.Image1ID);
                                xTempImage.Image = xRoomType.Image1.Base64StringToBitmap();
                                xTempImage.Save();
                                xPMSRoomType.Image1ID = xTempImage.ImageID;
                            }
                            else
                            {
                                GarletorCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image1", pVenueID, xRoomType.ProductTypeID, "ProductTypeID");
                                if (xPMSRoomType.Image1ID > 0)
                                {
                                    GarletorImage xTempImage = new GarletorImage(xPMSRoomType.Image1ID);
                                    xTempImage.Delete();
                                    xPMSRoomType.Image1ID = -1;
                                }
                            }

                            if (!string.IsNullOrEmpty(xRoomType.Image2))
                            {
                                byte[] xSerializedObject;
                                using (var xStream = new MemoryStream())
                                {
                                    var xBinaryFormatter = new BinaryFormatter();
                                    xBinaryFormatter.Serialize(xStream, xRoomType.Image2.Base64StringToBitmap());
                                    xSerializedObject = xStream.ToArray();
                                }

                                if (!GarletorCache.PMS2WEB.UploadImageInfo(xSerializedObject, "SdRoomTypes", "Image2", pVenueID, xRoomType.ProductTypeID, "ProductTypeID"))
                                {
                                    xRetVal = new ResponseStruct
                                    {
                                        Result = false,
                                        MessageText = "Could not upload room type, " + xRoomType.Name + " image 2, please try again !"
                                    };
                                    break;
                                }

                                var xTempImage = new GarletorImage(xPMSRoomType.Image2ID);
                                xTempImage.Image = xRoomType.Image2.Base64StringToBitmap();
                                xTempImage.Save();
                                xPMSRoomType.Image2ID = xTempImage.ImageID;
                            }
                            else
                            {
                                GarletorCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image2", pVenueID, xRoomType.ProductTypeID, "ProductTypeID");
                                if (xPMSRoomType.Image2ID > 0)
                                {
                                    GarletorImage xTempImage = new GarletorImage(xPMSRoomType.Image2ID);
                                    xTempImage.Delete();
                                    xPMSRoomType.Image2ID = -1;
                                }
                            }

                            if (!string.IsNullOrEmpty(xRoomType.Image3))
                            {
                                byte[] xSerializedObject;
                                using (var xStream = new MemoryStream())
                                {
                                    var xBinaryFormatter = new BinaryFormatter();
                                    xBinaryFormatter.Serialize(xStream, xRoomType.Image3.Base64StringToBitmap());
                                    xSerializedObject = xStream.ToArray();
                                }

                                if (!GarletorCache.PMS2WEB.UploadImageInfo(xSerializedObject, "SdRoomTypes", "Image3", pVenueID, xRoomType.ProductTypeID, "ProductTypeID"))
                                {
                                    xRetVal = new ResponseStruct
                                    {
                                        Result = false,
                                        MessageText = "Could not upload room type, " + xRoomType.Name + " image 3, please try again !"
                                    };
                                    break;
                                }

                                var xTempImage = new GarletorImage(xPMSRoomType.Image3ID);
                                xTempImage.Image = xRoomType.Image3.Base64StringToBitmap();
                                xTempImage.Save();
                                xPMSRoomType.Image3ID = xTempImage.ImageID;
                            }
                            else
                            {
                                GarletorCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image3", pVenueID, xRoomType.ProductTypeID, "ProductTypeID");
                                if (xPMSRoomType.Image3ID > 0)
                                {
                                    GarletorImage xTempImage = new GarletorImage(xPMSRoomType.Image3ID);
                                    xTempImage.Delete();
                                    xPMSRoomType.Image3ID = -1;
                                }
                            }

                            if (!string.IsNullOrEmpty(xRoomType.Image4))
                            {
                                byte[] xSerializedObject;
                                using (var xStream = new MemoryStream())
                                {
                                    var xBinaryFormatter = new BinaryFormatter();
                                    xBinaryFormatter.Serialize(xStream, xRoomType.Image4.Base64StringToBitmap());
                                    xSerializedObject = xStream.ToArray();
                                }

                                if (!GarletorCache.PMS2WEB.UploadImageInfo(xSerializedObject, "SdRoomTypes", "Image4", pVenueID, xRoomType.ProductTypeID, "ProductTypeID"))
                                {
                                    xRetVal = new ResponseStruct
                                    {
                                        Result = false,
                                        MessageText = "Could not upload room type, " + xRoomType.Name + " image 4, please try again !"
                                    };
                                    break;
                                }

                                var xTempImage = new GarletorImage(xPMSRoomType.Image4ID);
                                xTempImage.Image = xRoomType.Image4.Base64StringToBitmap();
                                xTempImage.Save();
                                xPMSRoomType.Image4ID = xTempImage.ImageID;
                            }
                            else
                            {
                                GarletorCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image4", pVenueID, xRoomType.ProductTypeID, "ProductTypeID");
                                if (xPMSRoomType.Image4ID > 0)
                                {
                                    GarletorImage xTempImage = new GarletorImage(xPMSRoomType.Image4ID);
                                    xTempImage.Delete();
                                    xPMSRoomType.Image4ID = -1;
                                }
                            }

                            xPMSRoomType.Save();
                        }
                    }

                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not upload Room Types lordalia channel", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Syncs the venue logo and gallery. A supplied logo is saved locally, set as the
            /// venue's MainImageID and uploaded as "MainImage". With none, an existing main image
            /// is deleted locally and remotely. The venue is saved either way. If the logo step
            /// succeeded, all remote and local gallery images are deleted, then each non-empty
            /// entry is saved and uploaded again, stopping at the first failure. Placeholders with
            /// an empty Base64Image, such as those from GetImages, are skipped.
            /// </summary>
            public static ResponseStruct UploadImages(LordaliaChannelImages pImages, int pVenueID)
            {
                var xRetVal = new ResponseStruct { Result = true, MessageText = "Images Uploaded Successfully !" };
                try
                {
                    byte[] xSerializedObject;
                    GarletorVenueInfo xActiveVenue = GarletorCache.ActiveVenueFromDB;
                    if (!string.IsNullOrEmpty(pImages.LogoImage.Base64Image))
                    {
                        GarletorImage xTempImage = new GarletorImage(pImages.LogoImage.ImageID);
                        xTempImage.Image = pImages.LogoImage.Base64Image.Base64StringToBitmap();
                        xTempImage.Save();
                        xActiveVenue.MainImageID = xTempImage.ImageID;

                        using (var xStream = new MemoryStream())
                        {
                            var xBinaryFormatter = new BinaryFormatter();
                            xBinaryFormatter.Serialize(xStream, xTempImage.Image);
                            xSerializedObject = xStream.ToArray();

                            if (!GarletorCache.PMS2WEB.UploadImageInfo(xSerializedObject, "SdVenues", "MainImage", pVenueID))
                            {
                                xRetVal = new ResponseStruct { Result = false, MessageText = "Could upload main image, please try again !" };
                            }
                        }
                    }
                    else if (xActiveVenue.MainImageID > 0)
                    {
                        var xTempImage = new GarletorImage(xActiveVenue.MainImageID);
                        xTempImage.Delete();
                        xActiveVenue.MainImageID = -1;
                        GarletorCache.PMS2WEB.DeleteImageInfo("SdVenues", "MainImage", pVenueID);
                    }

                    xActiveVenue.Save();

                    if (xRetVal.Result)
                    {
                        // Everything in the gallery is removed before re-adding, so entries
                        // missing from pImages.GalleryImages disappear both locally and on the
                        // service.
                        GarletorCache.PMS2WEB.DeleteGalleryImageInfo(pVenueID);
                        GarletorImage.DeleteGalleryImages();
                        foreach (var pImage in pImages.GalleryImages)
                        {
                            if (!string.IsNullOrEmpty(pImage.Base64Image))
                            {
                                GarletorImage xTempImage = new GarletorImage(pImage.ImageID);
                                xTempImage.Image = pImage.Base64Image.Base64StringToBitmap();
                                xTempImage.IsGalleryImage = true;
                                xTempImage.Save();
                                using (var xStream = new MemoryStream())
                                {
                                    var xBinaryFormatter = new BinaryFormatter();
                                    xBinaryFormatter.Serialize(xStream, xTempImage.Image);
                                    xSerializedObject = xStream.ToArray();
                                }

                                if (!GarletorCache.PMS2WEB.UploadGalleryImageInfo(xSerializedObject, pVenueID, xTempImage.ImageID))
                                {
                                    xRetVal = new ResponseStruct { Result = false, MessageText = "Could not upload Gallery Images, please try again !" };
                                }

                                if (!xRetVal.Result)
                                    break;
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not upload Main and Gallery Images for lordalia channel", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Saves the guest-field flags on the local venue first. It then downloads the
            /// service's venue, sets the same fourteen flags and uploads it with
            /// UploadVenueInfoNew. The response starts as a failure and becomes success only when
            /// that upload returns true, which also marks the venue CRS-active. The local save is
            /// kept either way. If the download returns false, a new SdlVenue carrying only these
            /// flags is uploaded.
            /// </summary>
            public static ResponseStruct UploadEnforcedFieldSettings(LordaliaGuestFieldSettings pData, int pVenueID)
            {
                var xRetVal = new ResponseStruct
                {
                    Result = false,
                    MessageText = "Could upload Enforced field settings, please try again !"
                };

                try
                {
                    var xVenueInfo = GarletorCache.ActiveVenueFromDB;
                    xVenueInfo.EnforceOnlineModeOfTravel = pData.EnforceModeOfTravel;
                    xVenueInfo.EnforceOnlineBusinessSource = pData.EnforceBusinessSource;
                    xVenueInfo.EnforceOnlineTelNo = pData.EnforceTelNo;
                    xVenueInfo.EnforceOnlineMobileNo = pData.EnforceMobileNo;
                    xVenueInfo.EnforceOnlineAddress = pData.EnforceAddress;
                    xVenueInfo.EnforceOnlineNationality = pData.EnforceNationality;
                    xVenueInfo.EnforceOnlineIDPassport = pData.EnforceIDPassport;
                    xVenueInfo.ShowOnlineModeOfTravel = pData.ShowModeOfTravel;
                    xVenueInfo.ShowOnlineBusinessSource = pData.ShowBusinessSource;
                    xVenueInfo.ShowOnlineTelNo = pData.ShowTelNo;
                    xVenueInfo.ShowOnlineMobileNo = pData.ShowMobileNo;
                    xVenueInfo.ShowOnlineAddress = pData.ShowAddress;
                    xVenueInfo.ShowOnlineNationality = pData.ShowNationality;
                    xVenueInfo.ShowOnlineIDPassport = pData.ShowIDPassport;
                    xVenueInfo.Save();

                    byte[] xGetData = null;
                    var xVenue = new LANREVO.SdlVenue();

                    byte[] xSerializedObject = null;
                    if (GarletorCache.PMS2WEB.DownloadVenue(pVenueID, out xGetData))
                    {
                        using (var xStream = new MemoryStream(xGetData))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xVenue = (LANREVO.SdlVenue)xBinaryFormatter.Deserialize(xStream);
                        }
                    }

                    xVenue.EnforceModeOfTravel = pData.EnforceModeOfTravel;
                    xVenue.EnforceBusinessSource = pData.EnforceBusinessSource;
                    xVenue.EnforceTelNo = pData.EnforceTelNo;
                    xVenue.EnforceMobileNo = pData.EnforceMobileNo;
                    xVenue.EnforceAddress = pData.EnforceAddress;
                    xVenue.EnforceNationality = pData.EnforceNationality;
                    xVenue.EnforceIDPassport = pData.EnforceIDPassport;
                    xVenue.ShowModeOfTravel = pData.ShowModeOfTravel;
                    xVenue.ShowBusinessSource = pData.ShowBusinessSource;
                    xVenue.ShowTelNo = pData.ShowTelNo;
                    xVenue.ShowMobileNo = pData.ShowMobileNo;
                    xVenue.ShowAddress = pData.ShowAddress;
                    xVenue.ShowNationality = pData.ShowNationality;
                    xVenue.ShowIDPassport = pData.ShowIDPassport;

                    using (var xStream = new MemoryStream())
                    {
                        var xBinaryFormatter = new BinaryFormatter();
                        xBinaryFormatter.Serialize(xStream, xVenue);
                        xSerializedObject = xStream.ToArray();
                    }

                    if (GarletorCache.PMS2WEB.UploadVenueInfoNew(xSerializedObject))
                    {
                        xVenueInfo.UpdateCRSActive(true); //Update GARLETOR CRS active flag
                        xRetVal = new ResponseStruct { Result = true, MessageText = "" };
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not upload Venue Info New for lordalia channel", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Lists active accommodation product types that already have a web room type. Local
            /// values supply name, maximum guests, video link, display time and always-visible. Web
            /// values supply description, child policy, adult and child limits, smoking, floor size
            /// and facilities. Images come as Base64 from GetRoomTypeImages. RoomCount is always 0,
            /// and types without a web room type are left out. Errors are logged and rethrown.
            /// </summary>
            public static List<RoomTypeDetails> GetRoomTypes(int pVenueID)
            {
                var xRetVal = new List<RoomTypeDetails>();
                try
                {
                    var xRoomTypeImages = ChannelManagementRooms.GetRoomTypeImages();
                    var xwebRoomTypes = ChannelManagement.GetRoomTypesFromWeb(pVenueID).ToList();

                    if (GarletorCache.ProductTypes != null)
                    {
                        foreach (SdhProductType xPMSProdType in GarletorCache.ProductTypes)
                        {
                            if (xPMSProdType.IsActive && xPMSProdType.ProductTypeType == Enums.ProductTypeTypes.IsAccommodation)
                            {
                                Structs.RoomTypeImageStruct xRoomTypeImage = xRoomTypeImages.Find(R => R.ProductTypeID == xPMSProdType.ProductTypeID);

                                LANREVO.SdlRoomType xWebRoomType = xwebRoomTypes.Find(R => R.ProductTypeID == xPMSProdType.ProductTypeID);
                                if (xWebRoomType != null)
                                {
                                    xRetVal.Add(new RoomTypeDetails
                                    {
                                        ProductTypeID = xPMSProdType.ProductTypeID,
                                        Name = xPMSProdType.Name,
                                        RoomCount = 0,
                                        Description = xWebRoomType.ProductTypeDescription,
                                        ChildPolicy = xWebRoomType.ChildPolicy,
                                        MaxGuests = xPMSProdType.MaxPax,
                                        MaxAdults = xWebRoomType.MaxPaxAdults,
                                        MaxChild1 = xWebRoomType.MaxPaxChild1,
                                        MaxChild2 = xWebRoomType.MaxPaxChild2,
                                        MaxChild3 = xWebRoomType.MaxPaxChild3,
                                        Image1 = (xRoomTypeImage.Image1 == null || xRoomTypeImage.Image1.Image == null) ? null : xRoomTypeImage.Image1.Image.ToBase64String(),
                                        Image2 = (xRoomTypeImage.Image2 == null || xRoomTypeImage.Image2.Image == null) ? null : xRoomTypeImage.Image2.Image.ToBase64String(),
                                        Image3 = (xRoomTypeImage.Image3 == null || xRoomTypeImage.Image3.Image == null) ? null : xRoomTypeImage.Image3.Image.ToBase64String(),
                                        Image4 = (xRoomTypeImage.Image4 == null || xRoomTypeImage.Image4.Image == null) ? null : xRoomTypeImage.Image4.Image.ToBase64String(),
                                        VedioLink = xPMSProdType.VideoLink,
                                        DisplayDateTime = xPMSProdType.DisplayDateTime,
                                        AlwaysVisible = xPMSProdType.AlwaysVisible,
                                        Smoking = xWebRoomType.Smoking,
                                        FloorSize = xWebRoomType.FloorSize,
                                        Facilities = xWebRoomType.Facilities

                                    });
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not get Room types for lordalia channel", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Lists active non-accommodation products flagged OwnWebsiteProduct. Each is paired
            /// with the web product whose Code equals its name, which supplies description, price
            /// and maximum quantity; with no match those come from a new SdlProduct. Images are
            /// read from the local product's four image IDs, and a null bitmap gives a null string.
            /// CRS_ProductID is always -1.
            /// </summary>
            public static List<ExtraProductDetails> GetExtraProducts(int pVenueID)
            {
                var xRetVal = new List<ExtraProductDetails>();
                try
                {
                    if (GarletorCache.Products != null)
                    {
                        var xList = GetExtraProductsWeb(pVenueID);
                        foreach (var xPMSProd in GarletorCache.Products)
                        {
                            if (GarletorCache.IsNonAccommodation(xPMSProd.ProductID) && xPMSProd.IsActive && xPMSProd.OwnWebsiteProduct)
                            {
                                var xWebProd = xList.FirstOrDefault(e => e.Code == xPMSProd.Name);
                                if (xWebProd == null)
                                    xWebProd = new LANREVO.SdlProduct();
                                xRetVal.Add(new ExtraProductDetails
                                {
                                    ProductID = xPMSProd.ProductID,
                                    CRS_ProductID = -1,
                                    Name = xPMSProd.Name,
                                    Description = xWebProd.Description,
                                    UnitPrice = xWebProd.Price,
                                    MaxQuantity = xWebProd.MaxQuantity,
                                    Image1 = GarletorImage.GetBitmap(xPMSProd.Image1ID)?.ToBase64String(),
                                    Image2 = GarletorImage.GetBitmap(xPMSProd.Image2ID)?.ToBase64String(),
                                    Image3 = GarletorImage.GetBitmap(xPMSProd.Image3ID)?.ToBase64String(),
                                    Image4 = GarletorImage.GetBitmap(xPMSProd.Image4ID)?.ToBase64String()
                                });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not get extra products for lordalia channel", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Downloads the venue's products as a list. The list is empty when the service returns
            /// false; errors are logged and rethrown.
            /// </summary>
            public static List<LANREVO.SdlProduct> GetExtraProductsWeb(int pVenueID)
            {
                List<LANREVO.SdlProduct> xRetVal = new List<LANREVO.SdlProduct>();
                try
                {
                    byte[] xGetData;
                    if (GarletorCache.PMS2WEB.DownloadVenueProducts(pVenueID, out xGetData))
                    {
                        using (var xStream = new MemoryStream(xGetData))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xRetVal = ((LANREVO.SdlProduct[])xBinaryFormatter.Deserialize(xStream)).ToList();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not get extra products web", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Returns the logo and gallery as Base64 strings, padding the gallery with empty
            /// entries (ID -1) up to 16. With 10 gallery images, six placeholders are added; with
            /// 16 or more, none. The logo uses the venue's MainImageID, with a null Base64Image
            /// when that image has no bitmap.
            /// </summary>
            public static LordaliaChannelImages GetImages(int pVenueID)
            {
                var xRetVal = new LordaliaChannelImages();
                xRetVal.GalleryImages = new List<ImageStruct>();
                try
                {
                    xRetVal.LogoImage = new ImageStruct { ImageID = GarletorCache.ActiveVenueFromDB.MainImageID, Base64Image = new GarletorImage(GarletorCache.ActiveVenueFromDB.MainImageID).Image?.ToBase64String() };

                    foreach (var pImage in GarletorImage.LoadGalleryImages())
                    {
                        xRetVal.GalleryImages.Add(new ImageStruct { ImageID = pImage.ImageID, Base64Image = pImage.Image.ToBase64String() });
                    }

                    if (xRetVal.GalleryImages.Count <= 16)
                    {
                        var xNulls = 16 - xRetVal.GalleryImages.Count;
                        for (int i = 0; i < xNulls; i++)
                        {
                            xRetVal.GalleryImages.Add(new ImageStruct { ImageID = -1, Base64Image = string.Empty });
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not get images for lordalia channel", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Downloads the special types known to the service and returns ID and description
            /// pairs. The list is empty when the service returns false; errors are logged and
            /// rethrown.
            /// </summary>
            public static List<Structs.LordaliaSpecial> GetAllSpecials(int pVenueID)
            {
                var xRetVal = new List<Structs.LordaliaSpecial>();
                try
                {

                    var xWebSpecials = new List<LANREVO.SdlSpecial>();
                    var xGetData = new byte[] { };
                    if (GarletorCache.PMS2WEB.DownloadSpecials(out xGetData))
                    {
                        using (var xStream = new MemoryStream(xGetData))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xWebSpecials = ((LANREVO.SdlSpecial[])xBinaryFormatter.Deserialize(xStream)).ToList();
                        }

                        if (xWebSpecials != null && xWebSpecials.Count > 0)
                        {
                            foreach (var pSpecial in xWebSpecials)
                            {
                                xRetVal.Add(new Structs.LordaliaSpecial { SpecialID = pSpecial.SpecialID, Description = pSpecial.Description });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not get all specials for lordalia channel", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Downloads the venue's specials, ordered by SpecialID with the highest first. The
            /// list is empty when the service returns false or sends no data. There is no catch, so
            /// errors reach the caller.
            /// </summary>
            public static List<LANREVO.SdlChannelVenueSpecial> GetGarletorChannelVenueSpecials(int pVenueID)
            {
                var xRetVal = new List<LANREVO.SdlChannelVenueSpecial>();
                var xGetData = new byte[] { };
                if (GarletorCache.PMS2WEB.DownloadVenueSpecials(pVenueID, out xGetData))
                {
                    if (xGetData != null)
                    {
                        using (var xStream = new MemoryStream(xGetData))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xRetVal = ((LANREVO.SdlChannelVenueSpecial[])xBinaryFormatter.Deserialize(xStream)).OrderByDescending(S => S.SpecialID).ToList();
                        }
                    }
                }

                return xRetVal;

            }

            /// <summary>
            /// Maps the venue's downloaded specials to GarletorChannelVenueSpecial, keeping their
            /// order.
            /// </summary>
            public static List<GarletorChannelVenueSpecial> GetWebSpecials(int pVenueID)
            {
                var xTemp = GetGarletorChannelVenueSpecials(pVenueID);
                var xRetVal = new List<GarletorChannelVenueSpecial>();
                if (!GarletorCache.ListIsNullOrEmpty(xTemp))
                {
                    for (int i = 0; i < xTemp.Count; i++)
                    {
                        xRetVal.Add(GarletorChannelVenueSpecial.Map(xTemp[i]));
                    }
                }

                return xRetVal;
            }

            /// <summary>
            /// Downloads the facility catalogue and maps it to WebRoomType.RoomTypeFacility in
            /// download order. Unlike ChannelManagementRooms.GetAllRoomTypeFacilities, it does not
            /// sort, and it swallows errors, returning whatever was mapped so far.
            /// </summary>
            public static List<WebRoomType.RoomTypeFacility> GetAllRoomTypeFacilities()
            {
                var xRetVal = new List<WebRoomType.RoomTypeFacility>();
                try
                {
                    var xTemp = new List<LANREVO.SdlRoomType.RoomTypeFacility>();
                    var xGetData = new byte[] { };
                    if (GarletorCache.PMS2WEB.GetAllRoomTypeFacilities(out xGetData))
                    {
                        using (var xStream = new MemoryStream(xGetData))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xTemp = (List<LANREVO.SdlRoomType.RoomTypeFacility>)xBinaryFormatter.Deserialize(xStream);
                        }
                    }

                    if (!GarletorCache.ListIsNullOrEmpty(xTemp))
                    {
                        for (int i = 0; i < xTemp.Count; i++)
                        {
                            xRetVal.Add(WebRoomType.RoomTypeFacility.Map(xTemp[i]));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                }
                return xRetVal;
            }

            /// <summary>
            /// Converts the venue's specials for display by extending each description. Most get "
            /// between &lt;start&gt; and &lt;end&gt;" with dates in "dd MMMM yyyy" form. The two
            /// meal-plan modification specials get no dates. Either way, " - Voucher code:
            /// &lt;code&gt;" is added when a voucher is set. Errors are logged and rethrown.
            /// </summary>
            public static List<LordaliaActiveSpecial> GetActiveSpecials(int pVenueID)
            {
                var xRetVal = new List<LordaliaActiveSpecial>();
                try
                {
                    var xTemp = GetGarletorChannelVenueSpecials(pVenueID);

                    if (xTemp != null && xTemp.Count > 0)
                    {
                        foreach (var pSpecial in xTemp)
                        {
                            var xTempLordalia = new LordaliaActiveSpecial
                            {
                                SpecialID = pSpecial.SpecialID,
                                Description = pSpecial.Description,
                                StartDate = pSpecial.StartDate,
                                EndDate = pSpecial.EndDate,
                                Value1 = pSpecial.Value1,
                                Value2 = pSpecial.Value2,
                                Voucher = pSpecial.Voucher,
                                RateNameID = pSpecial.RateNameID
                            };
                            if (pSpecial.SpecialID != (int)Enums.SpecialID.MealPlanModPrice && pSpecial.SpecialID != (int)Enums.SpecialID.MealPlanModPercentage)
                                xTempLordalia.Description = pSpecial.Description + (" between " + pSpecial.StartDate.ToString("dd MMMM yyyy") + " and " + pSpecial.EndDate.ToString("dd MMMM yyyy")) + (string.IsNullOrEmpty(pSpecial.Voucher) ? "" : " - Voucher code: " + pSpecial.Voucher);
                            else
                                xTempLordalia.Description = pSpecial.Description + (string.IsNullOrEmpty(pSpecial.Voucher) ? "" : " - Voucher code: " + pSpecial.Voucher);

                            xRetVal.Add(xTempLordalia);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                    throw new Exception("Could not get active specials for lordalia channel", ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Downloads a channel property's policy setups and maps them. Errors are logged and
            /// give an empty list.
            /// </summary>
            public static List<WebRoomType.PolicySetup> GetPolicySetups(int pVenueID, int pChannelPropertyID)
            {
                var xRetVal = new List<WebRoomType.PolicySetup>();
                try
                {
                    byte[] xSerializedObject;
                    if (GarletorCache.PMS2WEB.GetPolicySetups1(pVenueID, pChannelPropertyID, out xSerializedObject))
                    {
                        List<LANREVO.SdlRoomType.PolicySetup> xTemp = null;
                        using (var xStream = new MemoryStream(xSerializedObject))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xTemp = (List<LANREVO.SdlRoomType.PolicySetup>)xBinaryFormatter.Deserialize(xStream);
                        }

                        if (!GarletorCache.ListIsNullOrEmpty(xTemp))
                        {
                            for (int i = 0; i < xTemp.Count; i++)
                            {
                                xRetVal.Add(WebRoomType.PolicySetup.Map(xTemp[i]));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                }
                return xRetVal;
            }

            /// <summary>
            /// Downloads a channel property's promotions and maps them. Errors are logged and give
            /// an empty list.
            /// </summary>
            public static List<BDCPromotion> GetBDCPromotions(int pVenueID, int pChannelPropertyID)
            {
                var xRetVal = new List<BDCPromotion>();
                try
                {
                    byte[] xSerializedObject;
                    if (GarletorCache.PMS2WEB.GetBDCPromotions1(pVenueID, pChannelPropertyID, out xSerializedObject))
                    {
                        List<LANREVO.BDCPromotion> xTemp = null;
                        using (var xStream = new MemoryStream(xSerializedObject))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xTemp = (List<LANREVO.BDCPromotion>)xBinaryFormatter.Deserialize(xStream);
                        }

                        if (!GarletorCache.ListIsNullOrEmpty(xTemp))
                        {
                            for (int i = 0; i < xTemp.Count; i++)
                            {
                                xRetVal.Add(BDCPromotion.Map(xTemp[i]));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Maps and uploads the promotions. A null or empty list is still sent, as an empty
            /// list. The service's message is returned; an exception's message replaces it and the
            /// result is false.
            /// </summary>
            public static bool UploadBDCPromotions(List<BDCPromotion> pBDCPromotions, out string pMessage)
            {
                pMessage = string.Empty;
                try
                {
                    var xTemp = new List<LANREVO.BDCPromotion>();
                    if (!GarletorCache.ListIsNullOrEmpty(pBDCPromotions))
                    {
                        for (int i = 0; i < pBDCPromotions.Count; i++)
                        {
                            xTemp.Add(BDCPromotion.Map(pBDCPromotions[i]));
                        }
                    }

                    byte[] xSerializedObject = null;
                    using (var xStream = new MemoryStream())
                    {
                        var xBinaryFormatter = new BinaryFormatter();
                        xBinaryFormatter.Serialize(xStream, xTemp);
                        xSerializedObject = xStream.ToArray();
                    }

                    return GarletorCache.PMS2WEB.UploadBDCPromotions(xSerializedObject, out pMessage);

                }
                catch (Exception ex)
                {
                    pMessage = ex.Message;
                    Utils.WriteLog(ex);
                }

                return false;
            }

            /// <summary>
            /// Downloads a channel property's opportunities and maps them. Errors are logged and
            /// give an empty list.
            /// </summary>
            public static List<BDCOpportunity> GetBDCOpportunities(int pVenueID, int pChannelPropertyID)
            {
                var xRetVal = new List<BDCOpportunity>();
                try
                {
                    byte[] xSerializedObject;
                    if (GarletorCache.PMS2WEB.GetBDCOpportunities1(pVenueID, pChannelPropertyID, out xSerializedObject))
                    {
                        List<LANREVO.BDCOpportunity> xTemp = null;
                        using (var xStream = new MemoryStream(xSerializedObject))
                        {
                            var xBinaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                            xTemp = (List<LANREVO.BDCOpportunity>)xBinaryFormatter.Deserialize(xStream);
                        }

                        if (!GarletorCache.ListIsNullOrEmpty(xTemp))
                        {
                            for (int i = 0; i < xTemp.Count; i++)
                            {
                                xRetVal.Add(BDCOpportunity.Map(xTemp[i]));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                }
                return xRetVal;
            }

            /// <summary>
            /// Maps one opportunity and uploads it. An exception's message goes to pMessage and the
            /// result is false.
            /// </summary>
            public static bool UploadOpportunity(BDCOpportunity pBDCOpportunity, out string pMessage)
            {
                pMessage = string.Empty;
                try
                {
                    var xBDCOpportunity = BDCOpportunity.Map(pBDCOpportunity);
                    byte[] xSerializedObject = null;
                    using (var xStream = new MemoryStream())
                    {
                        var xBinaryFormatter = new BinaryFormatter();
                        xBinaryFormatter.Serialize(xStream, xBDCOpportunity);
                        xSerializedObject = xStream.ToArray();
                    }

                    return GarletorCache.PMS2WEB.UploadOpportunity(xSerializedObject, out pMessage);
                }
                catch (Exception ex)
                {
                    pMessage = ex.Message;
                    Utils.WriteLog(ex);
                }

                return false;
            }

            /// <summary>
            /// Asks the service for the venue's authorisation status. Errors are logged and give
            /// false.
            /// </summary>
            public static bool GetBookingComCAPIAuthorised(int pVenueID, int pChannelPropertyID)
            {
                try
                {
                    return GarletorCache.PMS2WEB.GetBookingComCAPIAuthorised(pVenueID);
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                }

                return false;
            }

            /// <summary>
            /// Reads the property's hotel code through the service's out parameter. Errors leave it
            /// empty.
            /// </summary>
            public static string GetHotelCode(int pChannelPropertyID)
            {
                string xRetVal = string.Empty;
                try
                {
                    GarletorCache.PMS2WEB.GetHotelCode1(pChannelPropertyID, out xRetVal);
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex);
                }

                return xRetVal;
            }

            /// <summary>
            /// Validates the interface user and the property name with checkMinREQD. It then sends
            /// the property with the user's first and last names and the names of active, displayed
            /// payment types. A validation failure returns false with checkMinREQD's message;
            /// otherwise the service supplies the result and message.
            /// </summary>
            public static bool UploadBookingComRoomTypeInfo(ChannelProperty pChannelProperty, int pInterfaceUserID, out string pMessage)
            {
                pMessage = string.Empty;
                try
                {
                    GarletorUser xInterfaceUser;
                    if (!checkMinREQD(pChannelProperty, pInterfaceUserID, out xInterfaceUser, out pMessage))
                        return false;

                    if (xInterfaceUser == null)
                        return false;

                    var xDispPaymentTypes = GarletorCache.PaymentTypes;
                    var xTempStrings = new List<string>();
                    foreach (GarletorPaymentType pType in xDispPaymentTypes)
                    {
                        if (pType.IsActive && pType.DispSelection)
                            xTempStrings.Add(pType.Name);
                    }

                    var xStruct = new LANREVO.SdlDB.BDCUploadStruct
                    {
                        VenueID = pChannelProperty.VenueID,
                        GeneralFirstname = xInterfaceUser.Firstname,
                        GeneralLastname = xInterfaceUser.Lastname,
                        PaymentTypes = xTempStrings,
                        ChannelProperty = ChannelProperty.Map(pChannelProperty)
                    };

                    byte[] xSerializedObject = null;
                    using (var xStream = new MemoryStream())
                    {
                        var xBinaryFormatter = new BinaryFormatter();
                        xBinaryFormatter.Serialize(xStream, xStruct);
                        xSerializedObject = xStream.ToArray();
                    }

                    return GarletorCache.PMS2WEB.UploadBookingComRoomTypeInfoNew(xSerializedObject, out pMessage);
                }
                catch (Exception ex)
                {
                    pMessage = ex.Message;
                    Utils.WriteLog(ex);
                }

                return false;
            }
            
            /// <summary>
            /// Collects every missing requirement into pMessage, one per line, then appends a
            /// closing instruction. The interface user must exist, with a first and a last name,
            /// and the property must have a name. Example: user ID 0 and an empty property name
            /// give "Interface user not Specified", a newline, "Property name not Specified", then
            /// a blank line and "Please update these details and try again", and the result is
            /// false. Returns true only when pMessage stays empty.
            /// </summary>
            private static bool checkMinREQD(ChannelProperty pChannelProperty, int pInterfaceUserID, out GarletorUser pInterfaceUser, out string pMessage)
            {
                pInterfaceUser = null;
                pMessage = string.Empty;
                // xError records whether a message is already present, so each later message is
                // preceded by a newline.
                bool xError = false;
                if (pInterfaceUserID <= 0)
                {
                    if (xError)
                        pMessage += "\n";
                    pMessage += "Interface user not Specified";
                    xError = true;
                }
                else
                {
                    pInterfaceUser = GarletorCache.GetUserFromUserID(pInterfaceUserID);
                    if (pInterfaceUser == null)
                    {
                        // If the user is not found, the user cache is reloaded and searched once
                        // more before the user is reported as not found.
                        GarletorCache.ReloadUsers();
                        pInterfaceUser = GarletorCache.GetUserFromUserID(pInterfaceUserID);
                        if (pInterfaceUser == null)
                        {
                            if (xError)
                                pMessage += "\n";
                            pMessage += "Interface user not found";
                            xError = true;
                        }
                    }

                    if (pInterfaceUser != null)
                    {
                        if (string.IsNullOrEmpty(pInterfaceUser.Firstname))
                        {
                            if (xError)
                                pMessage += "\n";
                            pMessage += "Interface user first name not Specified";
                            xError = true;
                        }

                        if (string.IsNullOrEmpty(pInterfaceUser.Lastname))
                        {
                            if (xError)
                                pMessage += "\n";
                            pMessage += "Interface user last name not Specified";
                            xError = true;
                        }
                    }
                }

                if (string.IsNullOrEmpty(pChannelProperty.PropertyName))
                {
                    if (xError)
                        pMessage += "\n";
                    pMessage += "Property name not Specified";
                    xError = true;
                }

                if (!string.IsNullOrEmpty(pMessage))
                {
                    pMessage += "\n\nPlease update these details and try again";
                }

                return string.IsNullOrEmpty(pMessage);
            }

            /// <summary>
            /// Asks the service to push the property's rates. Exceptions put their message in
            /// pMessage and give false.
            /// </summary>
            public static bool UploadBookingComRateInfo(int pChannelPropertyID, out string pMessage)
            {
                pMessage = string.Empty;
                try
                {
                    return GarletorCache.PMS2WEB.UploadBookingComRateInfo1(pChannelPropertyID, out pMessage);
                }
                catch (Exception ex)
                {
                    pMessage = ex.Message;
                    Utils.WriteLog(ex);
                }

                return false;
            }

            /// <summary>
            /// Asks the service for the property's status for the given check type. Exceptions put
            /// their message in pMessage and give false.
            /// </summary>
            public static bool CheckBookingComVenueStatus(int pChannelPropertyID, string pCheckType, out string pMessage)
            {
                pMessage = string.Empty;
                try
                {
                    return GarletorCache.PMS2WEB.CheckBookingComVenueStatus2(pChannelPropertyID, pCheckType, out pMessage);
                }
                catch (Exception ex)
                {
                    pMessage = ex.Message;
                    Utils.WriteLog(ex);
                }

                return false;
            }
        }
        #endregion

        #endregion

    }
}
