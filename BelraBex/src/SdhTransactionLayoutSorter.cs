using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// Puts the laid-out lines of a folio or invoice in date order. The sort is stable: lines of
    /// one effective date keep the order the layout built them in.
    /// </summary>
    public class SdhTransactionLayoutSorter
    {
        public void DoSorting(ref List<SdhTransaction.sTransDispInfo> pTransactions)
        {
            if (pTransactions == null) return;
            pTransactions = pTransactions.OrderBy(t => t.mDateEffective).ToList();
        }
    }
}
