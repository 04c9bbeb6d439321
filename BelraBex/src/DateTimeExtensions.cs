/*
 * Adds a DateTime extension that returns the last whole second of its day.
 */
using System;

namespace BelraBex
{
  public static class DateTimeExtensions
  {
    public static DateTime ToEndOfDay(this DateTime pDateTime)
    {
      var pEndTime = pDateTime.Date;
      pEndTime = pEndTime.AddDays(1);
      // Next midnight minus one second gives 23:59:59.000, so later fractions are excluded.
      return pEndTime.AddSeconds(-1);
    }
  }
}
