/*
 * The reverse of ObjectExtensions: parses a string into a typed object, from XML with
 * XmlSerializer or from JSON with Newtonsoft. ConfigLoader reads its config files through these.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ConfigManager.DIModules.Helpers.Extensions
{
    public static class StringExtensions
    {
        public static T GetObjectFromXML<T>(this string source) where T : class
        {
            var s = new XmlSerializer(typeof(T));
            using (var sr = new StringReader(source))
            {
                // A DOCTYPE is skipped instead of processed, and with no resolver no external
                // resources are loaded while reading.
                var xsettings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Ignore,
                    XmlResolver = null
                };
                using (var xr = XmlReader.Create(sr, xsettings))
                {
                    // Malformed XML, or a root element that does not match T, makes Deserialize
                    // throw InvalidOperationException instead of returning null.
                    return (T)s.Deserialize(xr);
                }
            }
        }

        public static T GetObjectFromJson<T>(this string source) where T : class
        {
            return JsonConvert.DeserializeObject<T>(source);
        }
    }
}
