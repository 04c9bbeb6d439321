using System.ServiceModel;
using BelraBex;

namespace SelreDor {

    // Operations of the client contract that the client core (JalvaVel) calls for its caches.
    public partial interface ISelreDor {

        [OperationContract]
        Structs.BankTerminalInfo[] getBankTerminals();
    }
}
