using System;


namespace CacheManager
{
    /// <summary>
    /// Persistent FIFO ordered by long keys rather than by insertion time.
    /// </summary>
    public interface ICachedQueue<T> where T : class
    {
        /// <summary>
        /// Добавляет элемент в кэш
        /// </summary>
        /// <param name="item"></param>
        void Enqueue(T item, long? key = null);

        /// <summary>
        /// Получить первый элемент кэша
        /// </summary>
        T Peek();

        /// <summary>
        /// Удалить первый элемент из кэша
        /// </summary>
        T Dequeue();

        /// <summary>
        /// Проверка на наличие значения по фильтру
        /// </summary>
        bool Contains(Func<T, bool> func);
    }
}
