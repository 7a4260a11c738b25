using Newtonsoft.Json;
using System;


namespace CacheManager
{
    /// <summary>
    /// Setters return the concrete CacheBuilder, so chaining stays on that type.
    /// </summary>
    public interface ICacheBuilder
    {
        /// <summary>
        /// Установить путь до папки
        /// </summary>
        /// <param name="folderPath"></param>
        CacheBuilder SetFolderPath(string folderPath);

        /// <summary>
        /// Установить регион
        /// </summary>
        /// <param name="regionName"></param>
        CacheBuilder SetRegionName(string regionName);

        /// <summary>
        /// Установить интервал очистки
        /// </summary>
        /// <param name="cleanInterval"></param>
        CacheBuilder SetCleanInterval(TimeSpan cleanInterval);

        /// <summary>
        /// Установить настройки сериализации
        /// </summary>
        /// <param name="jsonSerializerSettings"></param>
        CacheBuilder SetJsonSerializerSettings(JsonSerializerSettings jsonSerializerSettings);

        /// <summary>
        /// Получить кэш
        /// </summary>
        /// <typeparam name="T"></typeparam>
        ICache<T> GetCache<T>() where T : class;
    }
}
