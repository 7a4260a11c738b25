/*
 * Reads and writes named values under one fixed subkey of HKEY_LOCAL_MACHINE, opening and flushing
 * both the root and the subkey on every call. The string overloads route to the object overloads:
 * the string read casts the result, and the string write stores it as RegistryValueKind.String.
 * Only writes are logged.
 */
using System;


namespace RegistryManager
{
    internal class Registry : IRegistry
    {
     
        private const string RegistryVersionControlPath = @"SOFTWARE\EtiquettePluginVersionControl";

        private readonly LogManager.ILogger Logger;

        public Registry()
        {
            this.Logger = LogManager.LogDIController.GetLogger("Registry");
        }

        public string ReadRegistryValue(string key, string value)
        {
            // The as cast gives null when the stored value is not a string, for example a DWORD
            // read back as an int.
            return this.ReadRegistryValue(key, (object)value) as string;
        }

        public object ReadRegistryValue(string key, object value)
        {
            object registryValue = null;
            using (Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.Registry.LocalMachine)
            {
                // CreateSubKey opens the subkey for writing and creates it if absent, so even a
                // read can create it and needs write access to the local machine hive.
                using (Microsoft.Win32.RegistryKey softwareKey = localMachine.CreateSubKey(RegistryVersionControlPath))
                {
                    // The passed value is the default, so ReadRegistryValue("x", "0") returns "0"
                    // when no value named "x" exists.
                    registryValue = softwareKey.GetValue(key, value);
                    softwareKey.Flush();
                }

                localMachine.Flush();
            }

            return registryValue;
        }

        public void WriteRegistryValue(string key, string value)
        {
            this.WriteRegistryValue(key, value, Microsoft.Win32.RegistryValueKind.String);
        }

        public void WriteRegistryValue(string key, object value, Microsoft.Win32.RegistryValueKind kind)
        {
            using (Microsoft.Win32.RegistryKey rootRegistry = Microsoft.Win32.Registry.LocalMachine)
            {
                using (Microsoft.Win32.RegistryKey softwareRegistry = rootRegistry.CreateSubKey(RegistryVersionControlPath))
                {
                    softwareRegistry.SetValue(key, value, kind);

                    softwareRegistry.Flush();
                }

                rootRegistry.Flush();
            }

            // Runs only after SetValue succeeds; if the write throws, nothing is logged.
            this.Logger.Info($"Call {nameof(this.WriteRegistryValue)} with {nameof(kind)}:{kind} {nameof(key)}:{key} {nameof(value)}:{value}");

        }
    }
}
