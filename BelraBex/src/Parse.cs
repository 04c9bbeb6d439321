namespace BelraBex
{
    /// <summary>
    /// A cursor over a source text that reads HTML attribute names and values; ParseHTML builds
    /// tags on it. Reading past the end gives '\0'.
    /// </summary>
    public class Parse : AttributeList
    {
        protected string m_source = "";
        protected int m_idx;
        protected string m_tag = "";

        protected string ParseName = "";
        protected string ParseValue = "";
        protected char ParseDelim = '\0';

        public string Source
        {
            get { return m_source; }
            set { m_source = value ?? ""; m_idx = 0; }
        }

        public bool Eof()
        {
            return m_idx >= m_source.Length;
        }

        public char GetCurrentChar()
        {
            return GetCurrentChar(0);
        }

        public char GetCurrentChar(int pPeek)
        {
            return m_idx + pPeek < m_source.Length ? m_source[m_idx + pPeek] : '\0';
        }

        public char AdvanceCurrentChar()
        {
            char c = GetCurrentChar();
            Advance();
            return c;
        }

        public void Advance()
        {
            m_idx++;
        }

        public static bool IsWhiteSpace(char pChar)
        {
            return char.IsWhiteSpace(pChar);
        }

        public void EatWhiteSpace()
        {
            while (!Eof() && IsWhiteSpace(GetCurrentChar()))
                Advance();
        }

        /// <summary>Reads a name up to white space, '=' or '>'.</summary>
        protected void ParseAttributeName()
        {
            EatWhiteSpace();
            while (!Eof() && !IsWhiteSpace(GetCurrentChar()) && GetCurrentChar() != '=' && GetCurrentChar() != '>')
                ParseName += AdvanceCurrentChar();
            EatWhiteSpace();
        }

        /// <summary>
        /// Reads "=value", quoted with ' or " (the quote is kept in ParseDelim) or up to white
        /// space or '>'.
        /// </summary>
        protected void ParseAttributeValue()
        {
            if (GetCurrentChar() != '=')
                return;
            Advance();
            EatWhiteSpace();
            if (GetCurrentChar() == '\'' || GetCurrentChar() == '"')
            {
                ParseDelim = AdvanceCurrentChar();
                while (!Eof() && GetCurrentChar() != ParseDelim)
                    ParseValue += AdvanceCurrentChar();
                Advance();
            }
            else
            {
                while (!Eof() && !IsWhiteSpace(GetCurrentChar()) && GetCurrentChar() != '>')
                    ParseValue += AdvanceCurrentChar();
            }
            EatWhiteSpace();
        }

        /// <summary>Adds the name just read, with its value or null when it had none.</summary>
        protected void AddAttribute()
        {
            Add(new Attribute(ParseName, ParseValue.Length > 0 || ParseDelim != '\0' ? ParseValue : null, ParseDelim));
        }
    }
}
