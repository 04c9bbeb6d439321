using System;

namespace LANREVO
{
    /// <summary>
    /// A kind of special the central reservation web service offers (package, discount ...).
    /// </summary>
    [Serializable()]
    public class SdlSpecial
    {
        public int SpecialID { get; set; }
        public string Description { get; set; }
    }
}
