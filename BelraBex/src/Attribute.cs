namespace BelraBex
{
    /// <summary>
    /// One attribute of an HTML tag: its name, its value (null when it has none) and the quote
    /// character around it ('\0' when unquoted).
    /// </summary>
    public class Attribute : System.ICloneable
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public char Delim { get; set; }

        public Attribute(string pName, string pValue, char pDelim)
        {
            Name = pName;
            Value = pValue;
            Delim = pDelim;
        }

        public object Clone()
        {
            return new Attribute(Name, Value, Delim);
        }
    }
}
