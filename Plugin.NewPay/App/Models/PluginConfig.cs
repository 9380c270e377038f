/*
 * Holds plugin settings that PluginConfigLoad reads from JSON, using the JsonProperty key names.
 */
using Newtonsoft.Json;

namespace Plugin.NewPay.App.Models
{
    /// <summary>
    /// Конфигурация плагина
    /// </summary>
    public class PluginConfig: IPluginConfig
    {
        // поля
        [JsonProperty("update_server")]
        public string UpdateServer { get; set; }

        /// <summary>
        /// Stays true when the key is absent from the JSON.
        /// </summary>
        [JsonProperty("enabled_extended_logging")]
        public bool IsEnabledExtendedLogging { get; set; } = true;
    }
}
