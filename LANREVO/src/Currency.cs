/*
 * Four currency codes with explicit values zero to three.
 */
namespace LANREVO
{
    public enum Currency
    {
        ZAR=0,
        USD=1,
        EUR=2,
        GBP=3
    }
}
