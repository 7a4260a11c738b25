using CacheManager.Extensions;
using LogManager;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;


namespace CacheManager
{
    /// <summary>
    /// Объект кэша для хранения любых объектов
    /// </summary>
    /// <typeparam name="T">Тип объекта кэша</typeparam>
    public class Cache<T> : ICache<T> where T : class
    {
        /// <summary>
        /// Логер
        /// </summary>
        private readonly ILogger Logger;

        /// <summary>
        /// Имя региона
        /// </summary>
        public string RegionName { get; internal set; }

        /// <summary>
        /// Путь до папки
        /// </summary>
        public string FolderPath { get; internal set; }

        /// <summary>
        /// Интервал очистки
        /// </summary>
        public System.TimeSpan CleanInterval { get; internal set; }

        /// <summary>
        /// Настройки сериализации
        /// </summary>
        internal JsonSerializerSettings JsonSerializerSettings { get; set; }

        /// <summary>
        /// Файловый кэш
        /// </summary>
        private FileCache FileCahe => new FileCache(this.FolderPath, false, this.CleanInterval);

        /// <summary>
        /// Время сброса объекта
        /// </summary>
        private System.DateTimeOffset AbsoluteExpiration => System.DateTimeOffset.Now.Add(CleanInterval);

        /// <summary>
        /// Settings must be assigned by CacheBuilder after construction; until then RegionName,
        /// FolderPath and the serializer settings are null.
        /// </summary>
        public Cache()
        {
            Logger = LogDIController.GetLogger(nameof(Cache<T>));
        }

        /// <summary>
        /// Очищает кеш
        /// </summary>
        public void Clear()
        {
            this.FileCahe.Flush(this.RegionName);
            Logger.Info($"Cache call 'Clear' from '{this.RegionName}'");
        }

        /// <summary>
        /// Удаляет значение по ключу
        /// </summary>
        /// <param name="key"></param>
        public void Remove(string key)
        {
            this.FileCahe.Remove(key, this.RegionName);
            Logger.Info($"Cache call 'Remove' key '{key}' from '{this.RegionName}'");
        }

        /// <summary>
        /// Возвращает ключи
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetKeys()
        {
            return this.FileCahe.GetKeys(this.RegionName);
        }

        /// <summary>
        /// Возвращает все значения
        /// </summary>
        public IDictionary<string, T> GetAll()
        {
            var keys = this.GetKeys();

            // Entries whose value is not a non-blank string are dropped before deserializing, so
            // GetAll never holds blank JSON.
            return this.FileCahe.GetValues(keys, this.RegionName)
                    .WithoutNull()
                    .ToDictionary(i => i.Key, i => i.Value.GetObject<T>(this.JsonSerializerSettings));
        }

        /// <summary>
        /// Возвращает значение по ключу
        /// </summary>
        /// <param name="key"></param>
        public T Get(string key)
        {
            // Each access opens a new FileCache over FolderPath, so every call reads the current
            // state of the folder.
            var jsonValue = FileCahe.Get(key, this.RegionName)?.ToString();

            // A missing or blank entry yields null rather than a deserialization error.
            if (string.IsNullOrWhiteSpace(jsonValue))
                return null;

            return jsonValue.GetObject<T>(this.JsonSerializerSettings);
        }

        /// <summary>
        /// Перезаписывает данные
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Set(string key, T value)
        {
            // Every Set restarts the expiry: the entry lives CleanInterval from the moment of
            // writing, for example two days with the builder default.
            this.FileCahe.Set(key, value.GetJson(this.JsonSerializerSettings), this.AbsoluteExpiration, this.RegionName);
            // The value is serialized a second time just for the log line, so large values are
            // logged in full.
            Logger.Info($"Cache call 'Set' key '{key}' \nvalue: {value.GetJson(this.JsonSerializerSettings)}\nfrom '{this.RegionName}'");
        }

        /// <summary>
        /// Проверка на наличие значения по ключу
        /// </summary>
        /// <param name="key"></param>
        public bool Contains(string key)
        {
            return this.FileCahe.Contains(key, RegionName);
        }

        /// <summary>
        /// Проверка на наличие значения по фильтру
        /// </summary>
        public bool Contains(System.Func<T, bool> func)
        {
            // Loads and deserializes the whole region to test the filter, so cost grows with
            // region size.
            return GetAll().Select(item => item.Value)
                            .Any(func);
        }
    }
}
