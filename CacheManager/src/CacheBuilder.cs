using Newtonsoft.Json;
using System;


namespace CacheManager
{
    /// <summary>
    /// Fluent builder; each setter changes this same instance and returns it, so settings carry
    /// over to every later GetCache call.
    /// </summary>
    public class CacheBuilder : ICacheBuilder
    {
        /// <summary>
        /// Путь к папке кэша
        /// </summary>
        private string _folderPath;

        /// <summary>
        /// Регион кэша
        /// </summary>
        private string _regionName;

        /// <summary>
        /// Интервал очистки кэша
        /// </summary>
        private TimeSpan _cleanInterval;

        /// <summary>
        /// Настройки сериализации
        /// </summary>
        private JsonSerializerSettings _jsonSerializerSettings;

        public CacheBuilder()
        {
            // Relative folder, resolved against the process working directory unless SetFolderPath
            // overrides it.
            this._folderPath = "cache";
            // A random region by default, so two caches built without SetRegionName never share
            // entries.
            this._regionName = Guid.NewGuid().ToString();
            this._cleanInterval = TimeSpan.FromDays(2);
            // Replace makes deserialization build fresh collections instead of appending to ones
            // created by constructors.
            this._jsonSerializerSettings = new JsonSerializerSettings()
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };
        }

        /// <summary>
        /// Установить путь до папки
        /// </summary>
        /// <param name="folderPath"></param>
        public CacheBuilder SetFolderPath(string folderPath)
        {
            this._folderPath = folderPath;
            return this;
        }

        /// <summary>
        /// Установить регион
        /// </summary>
        /// <param name="regionName"></param>
        public CacheBuilder SetRegionName(string regionName)
        {
            this._regionName = regionName;
            return this;
        }

        /// <summary>
        /// Установить интервал очистки
        /// </summary>
        /// <param name="cleanInterval"></param>
        public CacheBuilder SetCleanInterval(TimeSpan cleanInterval)
        {
            this._cleanInterval = cleanInterval;
            return this;
        }

        /// <summary>
        /// Установить настройки сериализации
        /// </summary>
        /// <param name="jsonSerializerSettings"></param>
        public CacheBuilder SetJsonSerializerSettings(JsonSerializerSettings jsonSerializerSettings)
        {
            this._jsonSerializerSettings = jsonSerializerSettings;
            return this;
        }

        /// <summary>
        /// Получить кэш
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public ICache<T> GetCache<T>() where T : class
        {
            // The settings object is shared, not copied: every cache from this builder sees later
            // changes to it.
            return new Cache<T>()
            {
                FolderPath = this._folderPath,
                RegionName = this._regionName,
                CleanInterval = this._cleanInterval,
                JsonSerializerSettings = this._jsonSerializerSettings
            };
        }
    }
}
