/*
 * Holds etiquette settings read from JSON by Json.NET, which fills each property from the
 * snake_case key named in its attribute rather than from the property name.
 */
using Newtonsoft.Json;

namespace ConfigManager.Models
{
    public class EtiquetteConfig : IEtiquetteConfig
    {
        [JsonProperty("etiquette_token")]
        public string Token { get; set; }
        [JsonProperty("etiquette_server")]
        public string Server { get; set; }
        [JsonProperty("machine_server")]
        public string MachineToken { get; set; }
    }
}
