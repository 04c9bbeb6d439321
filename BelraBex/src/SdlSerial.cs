using System;

namespace BelraBex
{
    /// <summary>
    /// The application codes of a venue's serial, as BelraBex reads them (LanteLio.SdlSerial holds
    /// the default, which cannot name BelraBex's Enums).
    /// </summary>
    public static class SdlSerial
    {
        /// <summary>
        /// The application a stored product code stands for: the code is the application's number
        /// or name. An unknown code gives a value that Enum.IsDefined rejects.
        /// </summary>
        public static Enums.ShAppTypes getProductCodeEnum(string pProductCode)
        {
            Enums.ShAppTypes lApp;
            if (Enum.TryParse(pProductCode, true, out lApp))
                return lApp;
            return (Enums.ShAppTypes)(-1);
        }
    }
}
