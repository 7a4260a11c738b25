using CacheManager.Queues.Models;


namespace CacheManager.Queues
{
    public interface IUpdateOrderQueue : ICachedQueue<UpdateOrderModel>
    {
        /// <summary>
        /// Добавляет элемент в кэш
        /// </summary>
        /// <param name="revision"> Ревизия заказа </param>
        /// <param name="item"> Модель запроса на обновление заказа </param>
        void Enqueue(int revision, UpdateOrderModel item); 
    }
}
