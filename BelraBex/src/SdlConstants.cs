namespace BelraBex
{
    /// <summary>
    /// Numbers the accounting export writes straight into its SQL text, named by what they
    /// stand for. They are the same values as the matching Enums members.
    /// </summary>
    public static class SdlConstants
    {
        /// <summary>Values of the venue's AccountingSystem.</summary>
        public static class AccountingSystem
        {
            public const int PASTEL = (int)Enums.AccountingSystem.Other;
            public const int SAGEONE = (int)Enums.AccountingSystem.SageOneAccounting;
        }

        /// <summary>Values of SdlProductTypes.ProductTypeType.</summary>
        public static class ProductType
        {
            public const int ACCOMMODATION = (int)Enums.ProductTypeTypes.IsAccommodation;
            public const int MERCHANDISE = (int)Enums.ProductTypeTypes.NonAccommodation;
            public const int OTHER = (int)Enums.ProductTypeTypes.IsConference;
        }
    }
}
