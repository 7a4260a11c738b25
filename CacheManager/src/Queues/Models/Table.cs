using System;

namespace CacheManager.Queues.Models
{
    /// <summary>
    /// Модель данных для подписки на столик
    /// </summary>
    public class Table
    {
        /// <summary>
        /// Id столика
        /// </summary>
        public Guid Id { get; set; }
    }
}
