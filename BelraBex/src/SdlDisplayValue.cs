/*
 * Pairs any object value with the text shown for it. Constructors and setters just store what they
 * receive, and the parameterless constructor leaves both null.
 */
using System;

namespace BelraBex
{
    public class SdlDisplayValue
    {
        public SdlDisplayValue()
        {
        }

        public SdlDisplayValue(Object val, String display)
        {
            Value = val;
            Display = display;
        }

        public Object Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        public String Display
        {
            get { return mDisplay; }
            set { mDisplay = value; }
        }

        private Object mValue;
        private String mDisplay;
    }
}
