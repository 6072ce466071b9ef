/*
 * Holds the settings, an interval and a list of folders, in a form XmlSerializer reads and writes;
 * the TimeSpan is hidden from the serializer and carried by a string property instead.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;

namespace Rewinder.BO
{
    [Serializable]
    public class Configuration
    {
        [XmlIgnore]
        public TimeSpan Interval { get; set; }

        [XmlElement(ElementName="Interval")]
        public string XmlInterval
        {
            get
            {
                // Writes an xs:duration string; for example, 90 minutes becomes PT1H30M.
                return XmlConvert.ToString(Interval);
            }
            set
            {
                // An empty or whitespace element gives a zero interval instead of a parse failure.
                if (string.IsNullOrWhiteSpace(value))
                {
                    this.Interval = new TimeSpan(0, 0, 0);
                }
                else
                {
                    this.Interval = XmlConvert.ToTimeSpan(value);
                }
            }
        }

        public List<string> Folders { get; set; }

        public Configuration()
        {
            this.Interval = new TimeSpan();
            this.Folders = new List<string>();
        }
    }
}
