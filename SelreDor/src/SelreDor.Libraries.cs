/*
 * Returns the bank terminal array from SdlBankTerminals.readConfiguration after BypassCrossDomain,
 * mapping any ApplicationException to a "Sender" fault.
 */
using System;
using System.ServiceModel;
using BelraBex;

namespace SelreDor {

    public partial class SelreDor {

        public Structs.BankTerminalInfo[] getBankTerminals() {
            try {
                BypassCrossDomain();
                return SdlBankTerminals.readConfiguration();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }
    }
}
