// Stand-in for the Extended.Wpf.Toolkit library (Xceed.Wpf.Toolkit, not served by the package
// registry): plain text boxes whose Value is the date or time their text holds.
using System;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public enum DateTimeFormat { FullDateTime, LongDate, LongTime, ShortDate, ShortTime, Custom }

    public class DateTimePicker : TextBox
    {
        public DateTimeFormat Format { get; set; } = DateTimeFormat.FullDateTime;

        public string FormatString { get; set; }

        public DateTime? DefaultValue { get; set; }

        /// <summary>The date the text holds, or DefaultValue when it holds none.</summary>
        public DateTime? Value
        {
            get { DateTime value; return DateTime.TryParse(Text, out value) ? value : DefaultValue; }
            set { Text = value == null ? "" : value.Value.ToString(Pattern()); }
        }

        private string Pattern()
        {
            switch (Format)
            {
                case DateTimeFormat.LongDate: return "D";
                case DateTimeFormat.LongTime: return "T";
                case DateTimeFormat.ShortDate: return "d";
                case DateTimeFormat.ShortTime: return "t";
                case DateTimeFormat.Custom: return FormatString;
                default: return "F";
            }
        }
    }

    public class TimePicker : DateTimePicker
    {
        public TimePicker()
        {
            Format = DateTimeFormat.ShortTime;
        }
    }
}
