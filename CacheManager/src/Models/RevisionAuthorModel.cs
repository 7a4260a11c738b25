using System;

namespace CacheManager.Models
{
    /// <summary>
    /// Модель кэша транзакций, породивших ревизии заказов
    /// </summary>
    public class RevisionAuthorModel
    {
        /// <summary>
        /// Transaction Id, породивший ревизию, с сервера
        /// </summary>
        public Guid TransactionId { get; set; }
    }
}
