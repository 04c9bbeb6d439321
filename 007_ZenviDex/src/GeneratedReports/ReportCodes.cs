namespace ZenviDex.GeneratedReports
{
    // Codes of the lookup tables that the Excel reports write into their SQL.

    /// <summary>SdReservations.ReservationStatusID codes, as the key statistics name them.</summary>
    public enum SdhStatusID
    {
        Cancelled = 7
    }

    /// <summary>SdlProductTypes.ProductTypeType codes.</summary>
    public enum SdhProductTypeType
    {
        Accommodation = 0,
        NonAccommodation = 1,
        Conference = 2
    }

    /// <summary>
    /// SdReservations.ReservationTypeID codes. The statistics leave this type out unless
    /// complimentary types are to be included, so it is the complimentary type.
    /// </summary>
    public enum SdhReservationTypeCode
    {
        SPContractRes = 1
    }
}

namespace ZenviDex
{
    /// <summary>SdReservations.ReservationStatusID codes (7 is the cancelled code).</summary>
    public enum eReservationStatus
    {
        Canceled = 7
    }

    /// <summary>
    /// SdlExpenseTypes.ExpenseTypeID codes. No file fixes the code of accommodation; 0 matches no
    /// expense type, so amounts keep their VAT until one is set.
    /// </summary>
    public enum eExpenseType
    {
        Accommodation = 0
    }
}
