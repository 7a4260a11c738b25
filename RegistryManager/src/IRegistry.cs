using System;

namespace RegistryManager
{
    /// <summary>
    /// Access to the plugin's version-control settings in the machine-wide registry.
    /// </summary>
    public interface IRegistry
    {
        /// <summary>
        /// Reads registry value object.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.Object.</returns>
        object ReadRegistryValue(string key, object value);

        /// <summary>
        /// Reads registry value string.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        string ReadRegistryValue(string key, string value);

        /// <summary>
        /// Writes registry value with registry value kind and value object.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="kind">The kind.</param>
        void WriteRegistryValue(string key, object value, Microsoft.Win32.RegistryValueKind kind);

        /// <summary>
        /// Writes registry value with value string.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        void WriteRegistryValue(string key, string value);
    }
}
