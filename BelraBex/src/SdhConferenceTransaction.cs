/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace BelraBex
{
    public class SdhConferenceTransaction
    {
        public SdhConferenceTransaction()
        {
        }
    }
}
