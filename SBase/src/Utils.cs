namespace SBase
{
    public static partial class Utils
    {
    }
}
