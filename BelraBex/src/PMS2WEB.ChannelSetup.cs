/*
 * Declares the channel-setup operations of the PMS2WEB SOAP client, each a thin synchronous
 * wrapper around Invoke that names the remote operation, packs the input parameters into an object
 * array in declared order, and unpacks the reply. In every reply array the operation's bool result
 * sits at index 0, followed by any out or ref values in the order they appear in the signature, so
 * each cast here must match that order. Every method carries the AuthenticationHeaderValue SOAP
 * header, which means that member's value at the time of the call is sent along with the request.
 * Complex data crosses the wire as byte arrays, which these methods pass through without
 * inspecting.
 */
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace BelraBex.PMS2WEB
{
    /// <summary>
    /// The web service operations of a venue's channel setup: its venue, rooms, room types, rates,
    /// rate rules, images, specials and products, and its Booking.com property.
    /// </summary>
    public partial class PMS2WEB
    {
        /// <summary>
        /// Sends the venue and channel property IDs. The reply's second element is assigned to
        /// pData before the bool at index 0 is returned.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetVenueRestaurant1", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetVenueRestaurant1(int pVenueID, int pChannelPropertyID, out byte[] pData)
        {
            // Invoke matches the array to the method's input parameters by position, so the order
            // of the elements must follow the signature.
            object[] results = Invoke("GetVenueRestaurant1", new object[] { pVenueID, pChannelPropertyID });
            // Out values follow the return value in the reply, so index 1 holds the first out
            // parameter. For example, a reply of {true, bytes} sets pData to bytes and returns
            // true.
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// pCheckType is sent as an uninterpreted string, and the service's text comes back at
        /// index 1 into pMessage.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "CheckBookingComVenueStatus2", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool CheckBookingComVenueStatus2(int pChannelPropertyID, string pCheckType, out string pMessage)
        {
            object[] results = Invoke("CheckBookingComVenueStatus2", new object[] { pChannelPropertyID, pCheckType });
            pMessage = (string)results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// The operation has no out values, so only index 0 is read. A SOAP fault surfaces as an
        /// exception from Invoke rather than as false.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DeleteAllReservations", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DeleteAllReservations(int pVenueID)
        {
            object[] results = Invoke("DeleteAllReservations", new object[] { pVenueID });
            return (bool)results[0];
        }

        /// <summary>
        /// Sends the venue ID alone, unlike DeleteGalleryImageInfos, which also sends a channel
        /// property ID under a separate operation name.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DeleteGalleryImageInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DeleteGalleryImageInfo(int pVenueID)
        {
            object[] results = Invoke("DeleteGalleryImageInfo", new object[] { pVenueID });
            return (bool)results[0];
        }

        /// <summary>
        /// A distinct remote operation rather than an overload, so it needs no MessageName
        /// attribute; the venue ID goes before the channel property ID.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DeleteGalleryImageInfos", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DeleteGalleryImageInfos(int pVenueID, int pChannelPropertyID)
        {
            object[] results = Invoke("DeleteGalleryImageInfos", new object[] { pVenueID, pChannelPropertyID });
            return (bool)results[0];
        }

        /// <summary>
        /// The table and field names are sent as plain strings. This three-argument form maps to
        /// the DeleteImageInfo operation, while the five-argument overload goes out as
        /// DeleteImageInfo1.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DeleteImageInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DeleteImageInfo(string pTableName, string pFieldName, int pVenueID)
        {
            object[] results = Invoke("DeleteImageInfo", new object[] { pTableName, pFieldName, pVenueID });
            return (bool)results[0];
        }

        /// <summary>
        /// SOAP operations cannot share a name, so this C# overload is published under the message
        /// name DeleteImageInfo1 with its own request and response element names. Invoke finds this
        /// method's metadata by that message name, so the string passed to it must match.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [WebMethod(MessageName = "DeleteImageInfo1")]
        [SoapDocumentMethod(ServiceNamespace + "DeleteImageInfo1", RequestElementName = "DeleteImageInfo1", RequestNamespace = ServiceNamespace, ResponseElementName = "DeleteImageInfo1Response", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DeleteImageInfo(string pTableName, string pFieldName, int pVenueID, int pTagID, string pTagFieldName)
        {
            // The tag ID and tag field name follow the three arguments of the shorter overload, in
            // the same positions as in the signature.
            object[] results = Invoke("DeleteImageInfo1", new object[] { pTableName, pFieldName, pVenueID, pTagID, pTagFieldName });
            return (bool)results[0];
        }

        /// <summary>
        /// The rules travel in pData, and pDelete is sent after it as a second argument.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DeleteRateRules", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DeleteRateRules(byte[] pData, bool pDelete)
        {
            object[] results = Invoke("DeleteRateRules", new object[] { pData, pDelete });
            return (bool)results[0];
        }

        /// <summary>
        /// Sends the venue ID alone and returns the bool at index 0.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DeleteVenueInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DeleteVenueInfo(int pVenueID)
        {
            object[] results = Invoke("DeleteVenueInfo", new object[] { pVenueID });
            return (bool)results[0];
        }

        /// <summary>
        /// Same single-ID shape as DeleteVenueInfo, but it calls a separate remote operation.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DeleteVenueProducts", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DeleteVenueProducts(int pVenueID)
        {
            object[] results = Invoke("DeleteVenueProducts", new object[] { pVenueID });
            return (bool)results[0];
        }

        /// <summary>
        /// The room ID comes before the venue ID here. Swapping the two arguments still compiles,
        /// since both are int, but it sends the wrong values.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DeleteVenueRoom", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DeleteVenueRoom(int pRoomID, int pVenueID)
        {
            object[] results = Invoke("DeleteVenueRoom", new object[] { pRoomID, pVenueID });
            return (bool)results[0];
        }

        /// <summary>
        /// Takes a channel ID rather than a channel property ID. The data comes back as bytes at
        /// index 1.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DownloadChannelPropertyInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DownloadChannelPropertyInfo(int pVenueID, int pChannelID, out byte[] pData)
        {
            object[] results = Invoke("DownloadChannelPropertyInfo", new object[] { pVenueID, pChannelID });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// The venue ID is the only input, and the byte payload at index 1 is assigned to pData.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DownloadRoomTypes", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DownloadRoomTypes(int pVenueID, out byte[] pData)
        {
            object[] results = Invoke("DownloadRoomTypes", new object[] { pVenueID });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Same shape as DownloadRoomTypes, calling the DownloadRooms operation instead.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DownloadRooms", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DownloadRooms(int pVenueID, out byte[] pData)
        {
            object[] results = Invoke("DownloadRooms", new object[] { pVenueID });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Sends an empty argument array because the operation takes no inputs, so the request is
        /// only the empty wrapper element. The data returns at index 1.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DownloadSpecials", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DownloadSpecials(out byte[] pData)
        {
            // An empty array, not null, is passed so that Invoke sees zero arguments for the zero
            // input parameters.
            object[] results = Invoke("DownloadSpecials", new object[0]);
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// The venue ID is the only input, and index 1 of the reply becomes pData.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DownloadVenue", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DownloadVenue(int pVenueID, out byte[] pData)
        {
            object[] results = Invoke("DownloadVenue", new object[] { pVenueID });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Same shape as DownloadVenue, for the DownloadVenueChannels operation.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DownloadVenueChannels", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DownloadVenueChannels(int pVenueID, out byte[] pData)
        {
            object[] results = Invoke("DownloadVenueChannels", new object[] { pVenueID });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Same shape as DownloadVenue, for the DownloadVenueProducts operation.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DownloadVenueProducts", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DownloadVenueProducts(int pVenueID, out byte[] pData)
        {
            object[] results = Invoke("DownloadVenueProducts", new object[] { pVenueID });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Takes a venue ID, unlike DownloadSpecials, which sends no arguments at all.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DownloadVenueSpecials", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DownloadVenueSpecials(int pVenueID, out byte[] pData)
        {
            object[] results = Invoke("DownloadVenueSpecials", new object[] { pVenueID });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Like DownloadSpecials, this sends no inputs and reads its data from index 1.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetAllRoomTypeFacilities", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetAllRoomTypeFacilities(out byte[] pData)
        {
            object[] results = Invoke("GetAllRoomTypeFacilities", new object[0]);
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Sends the venue ID and then the channel property ID, and reads the bytes at index 1.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetBDCOpportunities1", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetBDCOpportunities1(int pVenueID, int pChannelPropertyID, out byte[] pData)
        {
            object[] results = Invoke("GetBDCOpportunities1", new object[] { pVenueID, pChannelPropertyID });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Same argument order and reply layout as GetBDCOpportunities1.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetBDCPromotions1", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetBDCPromotions1(int pVenueID, int pChannelPropertyID, out byte[] pData)
        {
            object[] results = Invoke("GetBDCPromotions1", new object[] { pVenueID, pChannelPropertyID });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Has no out values, so the bool at index 0 is the whole answer.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetBookingComCAPIAuthorised", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetBookingComCAPIAuthorised(int pVenueID)
        {
            object[] results = Invoke("GetBookingComCAPIAuthorised", new object[] { pVenueID });
            return (bool)results[0];
        }

        /// <summary>
        /// Sends the venue and channel property IDs and returns the image data through pData.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetGalleryImages", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetGalleryImages(int pVenueID, int pChannelPropertyID, out byte[] pData)
        {
            object[] results = Invoke("GetGalleryImages", new object[] { pVenueID, pChannelPropertyID });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// The hotel code arrives as a string at index 1; only the channel property ID is sent.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetHotelCode1", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetHotelCode1(int pChannelPropertyID, out string pHotelCode)
        {
            object[] results = Invoke("GetHotelCode1", new object[] { pChannelPropertyID });
            pHotelCode = (string)results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Same argument order and reply layout as GetBDCOpportunities1, with the venue ID first.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetPolicySetups1", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetPolicySetups1(int pVenueID, int pChannelPropertyID, out byte[] pData)
        {
            object[] results = Invoke("GetPolicySetups1", new object[] { pVenueID, pChannelPropertyID });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Sends four IDs in a fixed order: venue, channel, public rate and company rate. All are
        /// int, so a misordering is not caught by the compiler.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetVenueChannelRateRules", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetVenueChannelRateRules(int pVenueID, int pChannelID, int pPublicRateID, int pCompanyRateID, out byte[] pData)
        {
            object[] results = Invoke("GetVenueChannelRateRules", new object[] { pVenueID, pChannelID, pPublicRateID, pCompanyRateID });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// The linked product IDs come back inside pData as bytes rather than as an int array.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetWebRoomProductIdsLinkedToChannel", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetWebRoomProductIdsLinkedToChannel(int pVenueID, int pChannelID, out byte[] pData)
        {
            object[] results = Invoke("GetWebRoomProductIdsLinkedToChannel", new object[] { pVenueID, pChannelID });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Sends venue, channel, room and product IDs in that order. All four are int, so the
        /// positions matter.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "LinkRoomToChannel", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool LinkRoomToChannel(int pVenueID, int pChannelID, int pRoomID, int pProductID)
        {
            object[] results = Invoke("LinkRoomToChannel", new object[] { pVenueID, pChannelID, pRoomID, pProductID });
            return (bool)results[0];
        }

        /// <summary>
        /// Besides the bool, the reply carries a value at index 1 that is unboxed into
        /// pCRSProductTypeID. The unbox works only if that element is a boxed int.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "ProductTypeExists", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool ProductTypeExists(int pChannelID, int pVenueID, string pType, int pProductTypeID, out int pCRSProductTypeID)
        {
            object[] results = Invoke("ProductTypeExists", new object[] { pChannelID, pVenueID, pType, pProductTypeID });
            pCRSProductTypeID = (int)results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Has two out values: index 1 holds the data and index 2 the message, matching their order
        /// in the signature. A reply of {false, null, "text"} leaves pData null, sets pMessage to
        /// "text" and returns false.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "PullBookingComHotel", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool PullBookingComHotel(int pVenueID, string pHotelCode, out byte[] pData, out string pMessage)
        {
            object[] results = Invoke("PullBookingComHotel", new object[] { pVenueID, pHotelCode });
            pData = (byte[])results[1];
            pMessage = (string)results[2];
            return (bool)results[0];
        }

        /// <summary>
        /// Here the channel ID comes before the venue ID, the reverse of most operations in this
        /// file.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "RemoveChannelManagementRateCodes", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool RemoveChannelManagementRateCodes(int pChannelID, int pVenueID)
        {
            object[] results = Invoke("RemoveChannelManagementRateCodes", new object[] { pChannelID, pVenueID });
            return (bool)results[0];
        }

        /// <summary>
        /// Same argument order as RemoveChannelManagementRateCodes, with the channel ID first.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "RemoveChannelManagementRates", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool RemoveChannelManagementRates(int pChannelID, int pVenueID)
        {
            object[] results = Invoke("RemoveChannelManagementRates", new object[] { pChannelID, pVenueID });
            return (bool)results[0];
        }

        /// <summary>
        /// The channel property ID is sent first and the venue ID second.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "RemoveChannelProperty", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool RemoveChannelProperty(int pChannelPropertyID, int pVenueID)
        {
            object[] results = Invoke("RemoveChannelProperty", new object[] { pChannelPropertyID, pVenueID });
            return (bool)results[0];
        }

        /// <summary>
        /// Sends the channel property ID and the product type ID, and returns the service's text
        /// through pMessage at index 1.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "RemoveRoomTypeFromProperty", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool RemoveRoomTypeFromProperty(int pChannelPropertyID, int pProductTypeID, out string pMessage)
        {
            object[] results = Invoke("RemoveRoomTypeFromProperty", new object[] { pChannelPropertyID, pProductTypeID });
            pMessage = (string)results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Both flags are sent alongside the IDs. The room and channel IDs are still sent when a
        /// flag is true, so callers must pass some value for them either way.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "RemoveWebRoomsFromChannel", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool RemoveWebRoomsFromChannel(int pVenueID, int pChannelID, int pRoomID, bool pAllRooms, bool pAllChannels)
        {
            object[] results = Invoke("RemoveWebRoomsFromChannel", new object[] { pVenueID, pChannelID, pRoomID, pAllRooms, pAllChannels });
            return (bool)results[0];
        }

        /// <summary>
        /// Sends the venue, channel and product IDs in that order, and only the bool at index 0
        /// comes back.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "ResetAvailabilityNew", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool ResetAvailabilityNew(int pVenueID, int pChannelID, int pProductID)
        {
            object[] results = Invoke("ResetAvailabilityNew", new object[] { pVenueID, pChannelID, pProductID });
            return (bool)results[0];
        }

        /// <summary>
        /// The XML serializer writes pDateAccepted as a dateTime value, and its Kind decides
        /// whether an offset or a UTC marker appears in the request.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "SaveContractAgreement", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool SaveContractAgreement(int pVenueID, int pChannelID, DateTime pDateAccepted, string pSignature)
        {
            object[] results = Invoke("SaveContractAgreement", new object[] { pVenueID, pChannelID, pDateAccepted, pSignature });
            return (bool)results[0];
        }

        /// <summary>
        /// The byte payload is the only argument, and only the bool at index 0 comes back.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "SaveVenueAttractions", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool SaveVenueAttractions(byte[] pData)
        {
            object[] results = Invoke("SaveVenueAttractions", new object[] { pData });
            return (bool)results[0];
        }

        /// <summary>
        /// Sends eight values in a fixed order: the channel property, channel and venue IDs, the
        /// rate name, rate name ID, rate description, the package flag and the currency symbol.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UpdateChannelManagerRateInfo1", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UpdateChannelManagerRateInfo1(int pChannelPropertyID, int pChannelID, int pVenueID, string pRateName, int pRateNameID, string pRateDescription, bool pIsPackage, string pCurrencySymbol)
        {
            object[] results = Invoke("UpdateChannelManagerRateInfo1", new object[] { pChannelPropertyID, pChannelID, pVenueID, pRateName, pRateNameID, pRateDescription, pIsPackage, pCurrencySymbol });
            return (bool)results[0];
        }

        /// <summary>
        /// Sends eleven values in declaration order: the payload, the channel and venue IDs, the
        /// four descriptions, then the four package flags.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UpdateChannelVenueRateInfoOwnWebsite", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UpdateChannelVenueRateInfoOwnWebsite(byte[] pData, int pChannelID, int pVenueID, string pRateDescription1, string pRateDescription2, string pRateDescription3, string pRateDescription4, bool pIsPackage1, bool pIsPackage2, bool pIsPackage3, bool pIsPackage4)
        {
            object[] results = Invoke("UpdateChannelVenueRateInfoOwnWebsite", new object[] { pData, pChannelID, pVenueID, pRateDescription1, pRateDescription2, pRateDescription3, pRateDescription4, pIsPackage1, pIsPackage2, pIsPackage3, pIsPackage4 });
            return (bool)results[0];
        }

        /// <summary>
        /// Sends the channel property ID, the venue ID and the code, and only the bool comes back.
        /// GetHotelCode1 reads a code back by channel property ID.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UpdatePropertyHotelcode", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UpdatePropertyHotelcode(int pChannelPropertyID, int pVenueID, string pHotelCode)
        {
            object[] results = Invoke("UpdatePropertyHotelcode", new object[] { pChannelPropertyID, pVenueID, pHotelCode });
            return (bool)results[0];
        }

        /// <summary>
        /// The payload goes out alone, and the service's text returns at index 1 into pMessage.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadBDCPromotions", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadBDCPromotions(byte[] pData, out string pMessage)
        {
            object[] results = Invoke("UploadBDCPromotions", new object[] { pData });
            pMessage = (string)results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Only the channel property ID is sent, with no payload, and any text comes back through
        /// pMessage.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadBookingComRateInfo1", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadBookingComRateInfo1(int pChannelPropertyID, out string pMessage)
        {
            object[] results = Invoke("UploadBookingComRateInfo1", new object[] { pChannelPropertyID });
            pMessage = (string)results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// The payload goes out alone, and the message returns at index 1.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadBookingComRoomTypeInfoNew", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadBookingComRoomTypeInfoNew(byte[] pData, out string pMessage)
        {
            object[] results = Invoke("UploadBookingComRoomTypeInfoNew", new object[] { pData });
            pMessage = (string)results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// pData is passed by ref, so its current bytes are sent and then replaced by the bytes at
        /// index 1. After the call the caller's variable refers to the reply's array.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadBookingComVenueInfo1", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadBookingComVenueInfo1(ref byte[] pData, out string pMessage)
        {
            // The ref value occupies index 1 and the message index 2, because ref parameters count
            // among the reply values in signature order.
            object[] results = Invoke("UploadBookingComVenueInfo1", new object[] { pData });
            pData = (byte[])results[1];
            pMessage = (string)results[2];
            return (bool)results[0];
        }

        /// <summary>
        /// The message comes back at index 1 and the channel property ID at index 2. Keep these
        /// indexes aligned with the order of the out parameters.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadChannelPropertyInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadChannelPropertyInfo(byte[] pData, out string pMessage, out int pChannelPropertyID)
        {
            object[] results = Invoke("UploadChannelPropertyInfo", new object[] { pData });
            pMessage = (string)results[1];
            pChannelPropertyID = (int)results[2];
            return (bool)results[0];
        }

        /// <summary>
        /// The channel and venue IDs come before the payload here, whereas most upload operations
        /// put the payload first.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadChannelVenueSpecials", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadChannelVenueSpecials(int pChannelID, int pVenueID, byte[] pData)
        {
            object[] results = Invoke("UploadChannelVenueSpecials", new object[] { pChannelID, pVenueID, pData });
            return (bool)results[0];
        }

        /// <summary>
        /// Sends the payload, the venue ID and the image ID in that order.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadGalleryImageInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadGalleryImageInfo(byte[] pData, int pVenueID, int pImageID)
        {
            object[] results = Invoke("UploadGalleryImageInfo", new object[] { pData, pVenueID, pImageID });
            return (bool)results[0];
        }

        /// <summary>
        /// Takes a channel property ID instead of venue and image IDs. It is a separately named
        /// operation, not an overload of UploadGalleryImageInfo.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadGalleryImageInfo1", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadGalleryImageInfo1(byte[] pData, int pChannelPropertyID)
        {
            object[] results = Invoke("UploadGalleryImageInfo1", new object[] { pData, pChannelPropertyID });
            return (bool)results[0];
        }

        /// <summary>
        /// Same argument shape as UploadGalleryImageInfo1, but it calls the UploadGalleryImages
        /// operation.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadGalleryImages", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadGalleryImages(byte[] pData, int pChannelPropertyID)
        {
            object[] results = Invoke("UploadGalleryImages", new object[] { pData, pChannelPropertyID });
            return (bool)results[0];
        }

        /// <summary>
        /// The payload comes first, followed by the table name, the field name and the venue ID.
        /// The six-argument overload goes out under a different message name.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadImageInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadImageInfo(byte[] pData, string pTableName, string pFieldName, int pVenueID)
        {
            object[] results = Invoke("UploadImageInfo", new object[] { pData, pTableName, pFieldName, pVenueID });
            return (bool)results[0];
        }

        /// <summary>
        /// Like the DeleteImageInfo overload, this one is published as UploadImageInfo1 because
        /// SOAP operations cannot be overloaded, and Invoke looks the method up by that message
        /// name.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [WebMethod(MessageName = "UploadImageInfo1")]
        [SoapDocumentMethod(ServiceNamespace + "UploadImageInfo1", RequestElementName = "UploadImageInfo1", RequestNamespace = ServiceNamespace, ResponseElementName = "UploadImageInfo1Response", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadImageInfo(byte[] pData, string pTableName, string pFieldName, int pVenueID, int pTagID, string pTagFieldName)
        {
            // The tag ID and tag field name are appended after the four arguments of the shorter
            // overload.
            object[] results = Invoke("UploadImageInfo1", new object[] { pData, pTableName, pFieldName, pVenueID, pTagID, pTagFieldName });
            return (bool)results[0];
        }

        /// <summary>
        /// The payload goes out alone, and the service's text returns at index 1.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadOpportunity", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadOpportunity(byte[] pData, out string pMessage)
        {
            object[] results = Invoke("UploadOpportunity", new object[] { pData });
            pMessage = (string)results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Sends the payload and then the channel property ID, with the message returning at index
        /// 1.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadPolicySetups1", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadPolicySetups1(byte[] pData, int pChannelPropertyID, out string pMessage)
        {
            object[] results = Invoke("UploadPolicySetups1", new object[] { pData, pChannelPropertyID });
            pMessage = (string)results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// The ID is unboxed from index 1 into pProductID, so that element must be a boxed int.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadProductInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadProductInfo(byte[] pData, out int pProductID)
        {
            object[] results = Invoke("UploadProductInfo", new object[] { pData });
            pProductID = (int)results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// Same layout as UploadProductInfo: a payload in, and an int out at index 1.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadProductTypeInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadProductTypeInfo(byte[] pData, out int pProductTypeID)
        {
            object[] results = Invoke("UploadProductTypeInfo", new object[] { pData });
            pProductTypeID = (int)results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// The payload is the only input, and only the bool comes back.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadRateInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadRateInfo(byte[] pData)
        {
            object[] results = Invoke("UploadRateInfo", new object[] { pData });
            return (bool)results[0];
        }

        /// <summary>
        /// Same shape as UploadRateInfo, for the UploadRateRules operation.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadRateRules", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadRateRules(byte[] pData)
        {
            object[] results = Invoke("UploadRateRules", new object[] { pData });
            return (bool)results[0];
        }

        /// <summary>
        /// The payload is the only input, and only the bool comes back.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadRoomInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadRoomInfo(byte[] pData)
        {
            object[] results = Invoke("UploadRoomInfo", new object[] { pData });
            return (bool)results[0];
        }

        /// <summary>
        /// The payload goes out alone, and the message returns at index 1.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadRoomTypeImages", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadRoomTypeImages(byte[] pData, out string pMessage)
        {
            object[] results = Invoke("UploadRoomTypeImages", new object[] { pData });
            pMessage = (string)results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// The payload is the only input; compare UploadRoomTypeInfoFromChannel, which has the same
        /// signature but calls a different operation.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadRoomTypeInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadRoomTypeInfo(byte[] pData)
        {
            object[] results = Invoke("UploadRoomTypeInfo", new object[] { pData });
            return (bool)results[0];
        }

        /// <summary>
        /// Same signature as UploadRoomTypeInfo, so which operation runs depends only on the name
        /// passed to Invoke.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadRoomTypeInfoFromChannel", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadRoomTypeInfoFromChannel(byte[] pData)
        {
            object[] results = Invoke("UploadRoomTypeInfoFromChannel", new object[] { pData });
            return (bool)results[0];
        }

        /// <summary>
        /// The payload goes out alone, and the message returns at index 1.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadVenueChannels", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadVenueChannels(byte[] pData, out string pMessage)
        {
            object[] results = Invoke("UploadVenueChannels", new object[] { pData });
            pMessage = (string)results[1];
            return (bool)results[0];
        }

        /// <summary>
        /// The payload is the only input; UploadVenueInfoNew has the same signature but calls a
        /// different operation.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadVenueInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadVenueInfo(byte[] pData)
        {
            object[] results = Invoke("UploadVenueInfo", new object[] { pData });
            return (bool)results[0];
        }

        /// <summary>
        /// Same signature as UploadVenueInfo, so which operation runs depends only on the name
        /// passed to Invoke.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadVenueInfoNew", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadVenueInfoNew(byte[] pData)
        {
            object[] results = Invoke("UploadVenueInfoNew", new object[] { pData });
            return (bool)results[0];
        }

        /// <summary>
        /// Sends only the byte payload with no ID arguments, unlike GetVenueRestaurant1, which
        /// takes venue and channel property IDs.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadVenueRestaurant1", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadVenueRestaurant1(byte[] pData)
        {
            object[] results = Invoke("UploadVenueRestaurant1", new object[] { pData });
            return (bool)results[0];
        }
    }
}
