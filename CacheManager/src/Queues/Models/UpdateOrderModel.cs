using System;


namespace CacheManager.Queues.Models
{
    /// <summary>
    /// Модель данных для обновления заказа
    /// </summary>
    public class UpdateOrderModel
    {
        /// <summary>
        /// Заказ
        /// </summary>
        public string OrderJson { get; set; }

        /// <summary>
        /// Id заказа
        /// </summary>
        public Guid OrderId { get; set; }

        /// <summary>
        /// Ревизия
        /// </summary>
        public int Revision { get; set; }

        /// <summary>
        /// Время обновления заказа
        /// </summary>
        public DateTimeOffset UpdateTime { get; set; }

        /// <summary>
        /// Id транзакции
        /// </summary>
        public Guid DefaultTransactionId { get; set; }
    }
}
