/*
 * Serialization helpers: ToJson turns any object into Newtonsoft JSON, indented by default, and
 * ToXML writes an instance with XmlSerializer. ConfigLoader uses ToXML to save the plugin config.
 */
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ConfigManager.DIModules.Helpers.Extensions
{

    public static class ObjectExtensions
    {
        public static string ToJson(this object source, Formatting formatting = Formatting.Indented)
        {
            if (source != null)
            {
                return JsonConvert.SerializeObject(source, formatting);
            }

            // A null source yields an empty string rather than the JSON text null.
            return string.Empty;
        }

        public static string ToXML<T>(this T source) where T : class
        {
            var s = new XmlSerializer(typeof(T));
            using (var sw = new StringWriter())
            {
                s.Serialize(sw, source);
                return sw.ToString();
            }
        }
    }
}
