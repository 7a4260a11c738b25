using CacheManager.Extensions;
using LogManager;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Caching;
using System.Timers;

namespace CacheManager
{
    /// <summary>
    /// Typed view of one region in a file cache; values are stored as JSON strings.
    /// </summary>
    public interface ICache<T> where T : class
    {
        /// <summary>
        /// Имя региона
        /// </summary>
        string RegionName { get; }

        /// <summary>
        /// Путь до папки
        /// </summary>
        string FolderPath { get; }

        /// <summary>
        /// Интервал очистки
        /// </summary>
        System.TimeSpan CleanInterval { get; }

        /// <summary>
        /// Возвращает все значения
        /// </summary>
        IDictionary<string, T> GetAll();

        /// <summary>
        /// Очищает кеш
        /// </summary>
        void Clear();

        /// <summary>
        /// Получить значение по ключу
        /// </summary>
        /// <param name="key"></param>
        T Get(string key);

        /// <summary>
        /// Проверка на наличие значения по ключу
        /// </summary>
        /// <param name="key"></param>
        bool Contains(string key);

        /// <summary>
        /// Проверка на наличие значения по фильтру
        /// </summary>
        bool Contains(System.Func<T, bool> func);

        /// <summary>
        /// Удаляет значение по ключу
        /// </summary>
        /// <param name="key"></param>
        void Remove(string key);

        /// <summary>
        /// Записать в кэш
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        void Set(string key, T value);

        /// <summary>
        /// Возвращает ключи
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> GetKeys();
    }
}
