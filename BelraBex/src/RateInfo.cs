using System;

namespace BelraBex
{
    /// <summary>
    /// One night's rate of a reservation for the central reservation system: the charges of one
    /// effective date summed after tax.
    /// </summary>
    public struct RateInfo
    {
        public DateTime EffectiveDate;
        public decimal AmountAfterTax;
    }
}
