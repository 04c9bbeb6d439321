/*
 * Reads markup one unit at a time: Parse returns each text character, or '\0' after consuming a
 * whole tag, whose name and attributes it leaves in the parser's state. After a tag, GetTag copies
 * that state into a new AttributeList, and BuildTag renders it back to text.
 */
using BelraBex;

namespace BelraBex {
    public class ParseHTML: Parse {
        /// <summary>
        /// Returns a new list, so clearing the parser's list when the next tag is parsed leaves the
        /// returned copy intact.
        /// </summary>
        public AttributeList GetTag() {
            AttributeList retList = new AttributeList();

            retList.Name = m_tag;

            // copy the contents of the current list
            foreach (Attribute attr in List) {
                retList.Add((Attribute) attr.Clone());
            }

            return retList;
        }

        /// <summary>
        /// For example, a tag "a" with Name href, Value x.html and Delim '"' renders as &lt;a
        /// href="x.html"&gt;.
        /// </summary>
        public string BuildTag() // Builds a Tag from Object Attributes
        {
            int i;
            string strTag = "<";

            strTag += m_tag;

            // The loop ends at the first index for which the indexer returns null, which it relies
            // on to mark the end of the attributes.
            for (i = 0; this[i] != null; i++) {
                strTag += " ";

                // An attribute with no value is written as its name alone, wrapped in its
                // delimiter when it has one.
                if (this[i].Value == null) {
                    if (this[i].Delim != 0) {
                        strTag += this[i].Delim.ToString();
                    }

                    strTag += this[i].Name;

                    if (this[i].Delim != 0) {
                        strTag += this[i].Delim.ToString();
                    }
                }
                else {
                    strTag += this[i].Name;

                    if (this[i].Value != null) {
                        strTag += "=";

                        if (this[i].Delim != 0) {
                            strTag += this[i].Delim.ToString();
                        }

                        strTag += this[i].Value;

                        if (this[i].Delim != 0) {
                            strTag += this[i].Delim.ToString();
                        }
                    }
                }
            }

            strTag += ">";

            return strTag;
        }

        /// <summary>
        /// Expects the position to be just after '&lt;'; it leaves the position after the closing
        /// '&gt;' or at the end of the input.
        /// </summary>
        protected void ParseTag() {
            m_tag = "";
            Clear();

            // check comments
            if (GetCurrentChar() == '!' && GetCurrentChar(1) == '-' && GetCurrentChar(2) == '-') {
                // For "<!-- hi -->", the text from "!--" up to the closing "-->" is kept, minus
                // carriage returns, so m_tag becomes "!-- hi " and the line below adds "--".
                while (Eof() == false) {
                    if (GetCurrentChar() == '-' && GetCurrentChar(1) == '-' && GetCurrentChar(2) == '>') {
                        break;
                    }

                    if (GetCurrentChar() != '\r') {
                        m_tag += GetCurrentChar();
                    }

                    Advance();
                }

                m_tag += "--";

                // These three steps skip the "-->" that stopped the loop; at the end of the input
                // they advance past the end.
                Advance();
                Advance();
                Advance();

                // A comment has no attributes, so the delimiter is cleared and the attribute loop
                // is skipped.
                ParseDelim = '\0';
                return;
            }

            // The tag name runs up to the first whitespace or '>', so "/p" or "br/" are kept whole
            // as names.
            while (Eof() == false && !IsWhiteSpace(GetCurrentChar()) && GetCurrentChar() != '>') {
                m_tag += GetCurrentChar();
                Advance();
            }

            EatWhiteSpace();

            // Runs until '>' or the end of the input.
            while (Eof() == false && GetCurrentChar() != '>') {
                // Reset for each attribute, so values from the previous attribute cannot carry
                // over into AddAttribute.
                ParseName = "";
                ParseValue = "";
                ParseDelim = '\0';

                ParseAttributeName();

                // An attribute right before '>' has no value part, so it is added as it is and the
                // loop stops.
                if (GetCurrentChar() == '>') {
                    AddAttribute();
                    break;
                }

                ParseAttributeValue();

                AddAttribute();
            }

            // Steps past the '>' that ended the loop.
            Advance();
        }

        public char Parse() {
            if (GetCurrentChar() == '<') {
                Advance();

                // Upper-casing lets one range test accept both "<a" and "<A".
                char c = char.ToUpper(GetCurrentChar());

                // A letter, '!' or '/' after '<' starts a tag, comment or closing tag; anything
                // else, as in "a < b", is treated as text.
                if ((c >= 'A' && c <= 'Z') || c == '!' || c == '/') {
                    ParseTag();
                    return '\0';
                }
                else {
                    // The '<' has already been consumed, so the caller gets it back as an ordinary
                    // text character.
                    return '<';
                }
            }
            else {
                return AdvanceCurrentChar();
            }
        }
    }
}
