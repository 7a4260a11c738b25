/*
 * Reads the plugin's settings from files: an Etiquette connection config from JSON and the main
 * plugin config from XML. The plugin config is looked for first in the host's configs directory,
 * then as a default file next to this assembly. If neither exists, it is built in code with every
 * rule off. In the last two cases the result gets a fresh MachineId and is written to the configs
 * directory, so later loads take the first branch. ConfigModule's bindings call both methods.
 */
using ConfigManager.DIModules.Helpers.Extensions;
using ConfigManager.Models;
using NinjectKernel;
using Resto.Front.Api;
using System;
using System.IO;
using System.Reflection;

namespace ConfigManager.DIModules.Helpers
{
    internal static class ConfigLoader
    {
        /// <summary>
        /// Конфиг плагина клиента
        /// </summary>
        public const string ConfigFileName = "config.xml";

        /// <summary>
        /// Конфиг плагина по умолчанию
        /// </summary>
        public const string DefaultConfigFileName = "default_config.xml";

        /// <summary>
        /// Адрес и токен сервера Etiquette
        /// </summary>
        public const string EtiquetteConfigFileName = "etiquette_config.json";

        /// <summary>
        /// Загружает настройки подключения к серверу Etiquette; без файла они пусты
        /// </summary>
        public static IEtiquetteConfig EtiquetteConfigLoad()
        {
            // The configs directory comes from IPluginIntegrationService resolved through
            // PluginDIController, whereas PluginConfigLoad asks PluginContext.Integration
            // directly.
            var configsDirectory = PluginDIController.Get<IPluginIntegrationService>().GetConfigsDirectoryPath();
            var fileName = Path.Combine(configsDirectory, EtiquetteConfigFileName);

            // A missing file and JSON that deserializes to null both fall back to a new
            // EtiquetteConfig with default values, so this method never returns null. JSON that
            // fails to parse still throws.
            return (File.Exists(fileName) ? File.ReadAllText(fileName).GetObjectFromJson<EtiquetteConfig>() : null)
                ?? new EtiquetteConfig();
        }

        /// <summary>
        /// Загружает конфигурацию
        /// </summary>
        /// <returns>Конфигурация</returns>
        public static IPluginConfig PluginConfigLoad()
        {
            var targetConfigFileName = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ConfigFileName);
            // The default file is resolved against the directory of the assembly running this
            // code, not the configs directory.
            var defaultConfigFileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), DefaultConfigFileName);

            if (File.Exists(targetConfigFileName))
            {
                // An existing client config is returned as stored, keeping its MachineId, and
                // nothing is written back.
                return File.ReadAllText(targetConfigFileName).GetObjectFromXML<PluginConfig>();
            }
            else if (File.Exists(defaultConfigFileName))
            {
                var config = File.ReadAllText(defaultConfigFileName).GetObjectFromXML<PluginConfig>();
                // Each install that starts from the shared default file gets its own new
                // MachineId, so two installs never copy the same value from that file.
                config.MachineId = Guid.NewGuid().ToString();
                // Saving here makes the next call take the first branch and keep this MachineId.
                // If the write fails, the exception propagates and no config is returned.
                File.WriteAllText(targetConfigFileName, config.ToXML());
                return config;
            }
            else
            {
                // With neither file present, every rule is built disabled, and both time rules get
                // TimeSpan(21, 0, 0), which TimeString renders as "21:00:00" in the saved XML.
                var config = new PluginConfig()
                {
                    DeliverySessionCloseRule = new DeliverySessionCloseRuleConfig()
                    {
                        IsActive = false,
                        IsClosingDeliveredStatus = false,
                        IsClosingOnWayStatus = false,
                    },
                    DeliveryStatusCloseRule = new DeliveryStatusCloseRuleConfig()
                    {
                        IsActive = false,
                        IsClosingDeliveredStatus = false,
                        IsClosingOnWayStatus = false,
                    },
                    DeliveryTimeCloseRule = new DeliveryTimeCloseRuleConfig()
                    {
                        IsActive = false,
                        IsClosingDeliveredStatus = false,
                        IsClosingOnWayStatus = false,
                        Time = new TimeSpan(21, 0, 0),
                    },
                    SelfDeliverySessionCloseRule = new SelfDeliverySessionCloseRuleConfig()
                    {
                        IsActive = false,
                        IsClosingCookedStatus = false,
                        IsClosingCookingStatus = false,
                    },
                    SelfDeliveryStatusCloseRule = new SelfDeliveryStatusCloseRuleConfig()
                    {
                        IsActive = false,
                        IsClosingCookedStatus = false,
                        IsClosingCookingStatus = false,
                    },
                    SelfDeliveryTimeCloseRule = new SelfDeliveryTimeCloseRuleConfig()
                    {
                        IsActive = false,
                        IsClosingCookedStatus = false,
                        IsClosingCookingStatus = false,
                        Time = new TimeSpan(21, 0, 0),
                    },
                    EnableAdvancedLogging = false,
                    MachineId = Guid.NewGuid().ToString(),
                };
                // Persisted for the same reason as the default case, so the MachineId generated
                // above stays stable across loads.
                File.WriteAllText(targetConfigFileName, config.ToXML());
                return config;
            }
        }
    }
}
