/*
 * Whether a reservation is new, amended or cancelled, valued zero to two.
 */
namespace LANREVO
{
    public enum ReservationAction
    {
        New=0,
        Amended=1,
        Cancelled=2
    }
}
