/*
 * Answers plugin integration queries with values that need no host: version and directory lookups
 * return fixed or locally derived values. Settings, supported-version and payment-processor
 * queries throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Resto.Front.Api;
using Resto.Front.Api.Data.Settings;

namespace NinjectKernel.DIModules
{
    public class NonContextPluginIntegrationService : IPluginIntegrationService
    {
        public string GetApplicationVersion()
        {
            // The version is a constant string, not read from any assembly, so version comparisons
            // always see 1.0.0.0.
            return "1.0.0.0";
        }

        public string GetConfigsDirectoryPath()
        {
            // Configs and data storage resolve to the same folder, the one holding the assembly
            // that contains this class. Files written to either path therefore land side by side.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        public string GetDataStorageDirectoryPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        public Guid GetPaymentProcessorSettingsKey(IPaymentProcessor processor)
        {
            throw new NotImplementedException();
        }

        public IPluginSettings GetPluginSettings(Guid pluginKey, Guid? boundEntityId)
        {
            throw new NotImplementedException();
        }

        public IReadOnlyList<string> GetSupportedApiVersions(bool includePrerelease)
        {
            throw new NotImplementedException();
        }

        public void UpdatePluginSettings(List<IPluginSettings> updatedSettings)
        {
            throw new NotImplementedException();
        }
    }
}
