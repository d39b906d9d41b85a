using System;

namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// Names the text an enum member stands for, e.g. [DefaultString("Colour")].
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultStringAttribute : Attribute
    {
        private string _value;

        public DefaultStringAttribute(string value)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
        }
    }
}
