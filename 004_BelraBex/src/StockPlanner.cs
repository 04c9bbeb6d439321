using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// Stock planning for the POS: the products a terminal plans stock for.
    /// </summary>
    public class StockPlanner
    {
    }
}
