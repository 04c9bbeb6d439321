using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace JalvaVel.PMS2WEB
{
    /// <summary>
    /// The rate operations of the central reservation web service that the CRS sync
    /// (ShCRSInterface.downloadRates) calls; rates travel binary-serialized as LANREVO.SdhRate.
    /// </summary>
    public partial class PMS2WEB
    {
        /// <summary>The venue's rates changed on the central system and not yet taken by the property (a serialized LANREVO.SdhRate).</summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetCRSRates", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetCRSRates(int pVenueID, ref byte[] pData)
        {
            object[] results = Invoke("GetCRSRates", new object[] { pVenueID, pData });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        /// <summary>Marks one rate's month as taken by the property.</summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "SetRateUpdated", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool SetRateUpdated(int pRateNameID, int pMonth, int pYear, int pVenueID)
        {
            return (bool)Invoke("SetRateUpdated", new object[] { pRateNameID, pMonth, pYear, pVenueID })[0];
        }
    }
}
