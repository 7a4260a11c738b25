/*
 * Names three cache regions and exposes a typed cache for each one, built by the ICacheBuilder
 * from the DI container with that region name set. Each property getter resolves a builder and
 * returns a new cache object on every read, so callers share data only through the region name and
 * folder, never through one instance.
 */
using CacheManager.Models;
using CacheManager.Queues.Models;


namespace CacheManager
{
    /// <summary>
    /// Библиотека регионов кэша
    /// </summary>
    public static class CacheRegionsLibrary
    {
        /// <summary>
        /// Stored entries are found by this name, so renaming a region leaves its earlier entries
        /// unread.
        /// </summary>
        public const string RevisionAuthorsRegionName = "Revision_Authors";
        /// <summary>
        /// Кэш, хранящий транзакции, породившие ревизии
        /// </summary>
        public static ICache<RevisionAuthorModel> RevisionAuthorsCache => CacheDIController.Get<ICacheBuilder>()
                                                                                            .SetRegionName(RevisionAuthorsRegionName)
                                                                                            .GetCache<RevisionAuthorModel>();

        public const string SubscriptionTablesRegionName = "Subscription_Tables";
        /// <summary>
        /// Кэш, хранящий транзакции, породившие попытки подписки на столики
        /// </summary>
        public static ICache<SubscriptionTableModel> SubscriptionTablesCache => CacheDIController.Get<ICacheBuilder>()
                                                                                                  .SetRegionName(SubscriptionTablesRegionName)
                                                                                                  .GetCache<SubscriptionTableModel>();

        /// <summary>
        /// UpdateOrderQueue builds its queue on this cache and keys its entries by order revision.
        /// </summary>
        public const string UpdateOrderQueueRegionName = "Update_Order_Queue";
        /// <summary>
        /// Кэш, хранящий запросы на обновление заказа по ревизии
        /// </summary>
        public static ICache<UpdateOrderModel> UpdateOrderQueueCache => CacheDIController.Get<ICacheBuilder>()
                                                                                          .SetRegionName(UpdateOrderQueueRegionName)
                                                                                          .GetCache<UpdateOrderModel>();
    }
}
