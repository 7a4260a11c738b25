using EtiquetteSocketClients.Models;
using Resto.Front.Api.Data.Orders;
using System;
using System.Collections.Generic;

namespace EtiquetteSocketClients
{
    /// <summary>
    /// Contract between the terminal and the outside service. Incoming requests surface as settable
    /// Action properties, one handler per property, and outgoing data goes through the Send
    /// methods. A property left null means that request has no handler.
    /// </summary>
    public interface IEtiquetteSocketClient: IEtiquetteSocketClientBase
    {

        /// <summary>
        /// Reports the link state only. The interface itself does not say whether sending is
        /// refused or queued while this is false.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Вызывается при получении запроса на обновление списка столов
        /// </summary>
        Action GetUpdateListOfTablesEvent { get; set; }

        /// <summary>
        /// Вызывается при получении запроса на обновление списка сотрудников
        /// </summary>
        Action GetUpdateListOfEmployeesEvent { get; set; }

        /// <summary>
        /// Вызывается при получении запроса на обновление списка блюд
        /// </summary>
        Action GetUpdateListOfProductsEvent { get; set; }

        /// <summary>
        /// Вызывается при получении запроса на добавление блюда в заказ
        /// </summary>
        Action<AddItemsArg> AddItemsEvent { get; set; }

        /// <summary>
        /// Вызывается при получении запроса на добавление предоплаты
        /// </summary>
        Action<AddPrepayArg> AddPrepayEvent { get; set; }

        /// <summary>
        /// Вызывается при получении запроса на проведение оплат
        /// </summary>
        Action<OrderBillArg> OrderBillEvent { get; set; }

        /// <summary>
        /// Вызывается при получении запроса на отмену проведения оплат
        /// </summary>
        Action<OrderBillCancelArg> OrderBillCancelEvent { get; set; }

        /// <summary>
        /// Вызывается при получении запроса на закрытие заказа
        /// </summary>
        Action<OrderCloseArg> OrderCloseEvent { get; set; }

        /// <summary>
        ///  Вызывается при получении запроса о подписке на обновление информации о заказах на столе
        /// </summary>
        Action<SubscribeToTableArg> SubscribeToTableEvent { get; set; }

        /// <summary>
        /// Вызывается при получении запроса на добавление гостя
        /// </summary>
        Action<AddGuestArg> AddGuestEvent { get; set; }

        /// <summary>
        /// Вызывается при получении запроса на удаление гостя
        /// </summary>
        Action<DeleteGuestArg> DeleteGuestEvent { get; set; }


        /// <summary>
        /// Отправить список сотрудников
        /// </summary>
        /// <param name="employees">Список сотрудников</param>
        void SendEmployees(List<User> employees, Guid? transactionId = null, bool success = true, string error = null);

        /// <summary>
        /// Отправить список блюд
        /// </summary>
        /// <param name="products">Список блюд</param>
        void SendProducts(List<Product> products, Guid? transactionId = null, bool success = true, string error = null);

        /// <summary>
        /// Отправить список столов
        /// </summary>
        /// <param name="list">Список столов</param>
        void SendTables(List<RestaurantSection> list, Guid? transactionId = null, bool success = true, string error = null);

        /// <summary>
        /// Отправить заказ
        /// </summary>
        /// <param name="order">Заказ</param>
        /// <param name="dateTime">Дата и время</param>
        /// <param name="transactionId">Идентификатор транзакции</param>
        void SendOrder(IOrder order, DateTimeOffset dateTime, Guid? transactionId, bool success = true, string error = null);

        /// <summary>
        /// Отправить заказ
        /// </summary>
        /// <param name="orderJson">Заказ</param>
        /// <param name="dateTimeOffset">Дата и время</param>
        /// <param name="transactionId">Идентификатор транзакции</param>
        void SendOrder(string orderJson, DateTimeOffset dateTimeOffset, Guid? transactionId, bool success = true, string error = null);
    }
}
