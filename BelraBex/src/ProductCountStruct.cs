namespace BelraBex
{
    /// <summary>How many registered devices run one application (Devices.GetAllAppTypeCount).</summary>
    public struct ProductCountStruct
    {
        public int EnumID;
        public string ProductCode;
        public int Count;
    }
}
