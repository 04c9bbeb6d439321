/*
 * Kinds of trading account, with explicit values zero to four.
 */
namespace LANREVO
{
    public enum AccountType
    {
        TravelAgent=0,
        TourOperator=1,
        IntTourOperator=2,
        CorporateCompany=3,
        InternetChannelOrWebsitePortal=4,
    }
}
