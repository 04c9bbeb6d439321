/*
 * Commission authorisation filter, with explicit values zero to two.
 */
namespace LANREVO
{
    public enum CommAuthorised
    {
        All=0,
        Provisional=1,
        Confirmed=2
    }
}
