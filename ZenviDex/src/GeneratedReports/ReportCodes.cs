using JalvaVel.LordaliaWCF;

namespace ZenviDex.GeneratedReports
{
    // Codes of the lookup tables that the Excel reports write into their SQL.

    /// <summary>SdReservations.ReservationStatusID codes, as the key statistics name them.</summary>
    public enum SdhStatusID
    {
        Cancelled = SBase.enumReservationStatus.CancelledResCode
    }

    /// <summary>SdlProductTypes.ProductTypeType codes.</summary>
    public enum SdhProductTypeType
    {
        Accommodation = Enums.ProductTypeTypes.IsAccommodation,
        NonAccommodation = Enums.ProductTypeTypes.NonAccommodation,
        Conference = Enums.ProductTypeTypes.IsConference
    }

    /// <summary>
    /// SdReservations.ReservationTypeID codes. The statistics leave this type out unless
    /// complimentary types are to be included, so it is the complimentary type.
    /// </summary>
    public enum SdhReservationTypeCode
    {
        SPContractRes = Enums.ReservationTypes.Complimentary
    }
}

namespace ZenviDex
{
    /// <summary>SdReservations.ReservationStatusID codes: the code the server gives a cancelled reservation.</summary>
    public enum eReservationStatus
    {
        Canceled = SBase.enumReservationStatus.CancelledResCode
    }

    /// <summary>
    /// SdlExpenseTypes.ExpenseTypeID codes. Enums.ExpenseTypeConsts has no code of accommodation;
    /// 0 matches no expense type, so amounts keep their VAT until one is given.
    /// </summary>
    public enum eExpenseType
    {
        Accommodation = 0
    }
}
