/*
 * One rate's amounts before and after tax from an effective date.
 */
using System;

namespace LANREVO
{
    [Serializable]
    public struct rateInfo
    {
        public DateTime EffectiveDate;
        public Decimal AmountAfterTax;
        public Decimal AmountBeforeTax;
    }
}
