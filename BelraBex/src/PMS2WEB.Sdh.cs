/*
 * Adds four operations of the central reservation web service to the PMS2WEB SOAP client: two
 * uploads of Booking.com report data (one as separate fields, one as a byte block), the list of a
 * venue's rate channels, and a check of whether a rate name is linked to a channel. Each method
 * passes its arguments to SoapHttpClientProtocol.Invoke under the operation's name, with the
 * AuthenticationHeaderValue header attached. It then casts the returned array, where element 0 is
 * the bool result and any out values follow in declared order.
 */
using System;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace BelraBex.PMS2WEB
{
    /// <summary>
    /// The web service operations that the Sdh* files call: Booking.com reports and the rate
    /// channel links.
    /// </summary>
    public partial class PMS2WEB
    {
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadBookingComReports", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadBookingComReports(DateTime pNewDateDepart, decimal pNewTotal, string pWebResNum, int pResID, int pVenueID, int pReportType)
        {
            // The wrapped literal style names each request element after its parameter, so
            // renaming a parameter here changes the message the service receives.
            object[] results = Invoke("UploadBookingComReports", new object[] { pNewDateDepart, pNewTotal, pWebResNum, pResID, pVenueID, pReportType });
            // Unboxing results[0] throws if the reply carries no bool.
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadBookingComReportsNew", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadBookingComReportsNew(byte[] pData)
        {
            object[] results = Invoke("UploadBookingComReportsNew", new object[] { pData });
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetVenueRateChannels", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetVenueRateChannels(int pVenueID, out string[] pChannels)
        {
            object[] results = Invoke("GetVenueRateChannels", new object[] { pVenueID });
            // Invoke puts the return value first and the out values after it, so the channel names
            // sit at index 1.
            pChannels = (string[])results[1];
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "IsRateLinkedToChannel", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool IsRateLinkedToChannel(int pVenueID, int pChannelID, int pRateNameID)
        {
            object[] results = Invoke("IsRateLinkedToChannel", new object[] { pVenueID, pChannelID, pRateNameID });
            return (bool)results[0];
        }
    }
}
