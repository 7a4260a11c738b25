namespace PluginKernel.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Indented JSON of the object, an empty string for null.
        /// </summary>
        public static string ToJson(this object source)
            => ConfigManager.DIModules.Helpers.Extensions.ObjectExtensions.ToJson(source);
    }
}
