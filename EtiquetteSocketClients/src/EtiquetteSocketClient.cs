using System;
using System.Collections.Generic;

using EtiquetteSocketClients.Models;

using Newtonsoft.Json;

using Resto.Front.Api.Data.Orders;

using SocketIOClient;

namespace EtiquetteSocketClients
{
  /// <summary>
  /// Клиент для взаимодействия с сервером автоматизации.
  /// </summary>
  public class EtiquetteSocketClient : EtiquetteSocketClientBase, IEtiquetteSocketClient
  {
    #region Свойства

    /// <summary>
    /// Состояние подключения.
    /// </summary>
    public bool IsConnected => SocketClient.Connected;
    
    /// <summary>
    /// Обновление списка столов.
    /// </summary>
    public Action GetUpdateListOfTablesEvent { get; set; }
    
    /// <summary>
    /// Обновление списка сотрудников.
    /// </summary>
    public Action GetUpdateListOfEmployeesEvent { get; set; }
    
    /// <summary>
    /// Обновление списка товаров.
    /// </summary>
    public Action GetUpdateListOfProductsEvent { get; set; }

    /// <summary>
    /// Добавление позиций в заказ.
    /// </summary>
    public Action<AddItemsArg> AddItemsEvent { get; set; }

    /// <summary>
    /// Добавление оплаты заказа.
    /// </summary>
    public Action<AddPrepayArg> AddPrepayEvent { get; set; }

    /// <summary>
    /// Отправка заказа на стол.
    /// </summary>
    public Action<OrderBillArg> OrderBillEvent { get; set; }

    /// <summary>
    /// Отмена отправки заказа на стол.
    /// </summary>
    public Action<OrderBillCancelArg> OrderBillCancelEvent { get; set; }

    /// <summary>
    /// Закрытие заказа.
    /// </summary>
    public Action<OrderCloseArg> OrderCloseEvent { get; set; }

    /// <summary>
    /// Подписаться на стол.
    /// </summary>
    public Action<SubscribeToTableArg> SubscribeToTableEvent { get; set; }
    
    /// <summary>
    /// Добавить гостя.
    /// </summary>
    public Action<AddGuestArg> AddGuestEvent { get; set; }
    
    /// <summary>
    /// Удалить гостя.
    /// </summary>
    public Action<DeleteGuestArg> DeleteGuestEvent { get; set; }

    #endregion
    
    #region Конструкторы
    
    /// <summary>
    /// Конструктор.
    /// </summary>
    public EtiquetteSocketClient()
    {
      #region Обработчики событий сокета

      // Handlers are registered after the base constructor has connected, so events that arrive
      // between the connect and this point are not dispatched here.
      SocketClient.On("getUpdateListOfTables", arg => GetUpdateListOfTablesEvent?.Invoke());
      SocketClient.On("getUpdateListOfEmployees", arg => GetUpdateListOfEmployeesEvent?.Invoke());
      SocketClient.On("getUpdateListOfProducts", arg => GetUpdateListOfProductsEvent?.Invoke());
      SocketClient.On("addItems", arg =>
      {
        // The first argument is deserialized into the model; a missing or malformed payload throws
        // inside the socket handler, before the event is raised.
        var info = arg.GetValue<AddItemsArg>(0);
        // With no subscriber attached, the command is dropped without notice.
        AddItemsEvent?.Invoke(info);
      });
      SocketClient.On("addPrepay", arg =>
      {
        var info = arg.GetValue<AddPrepayArg>(0);
        AddPrepayEvent?.Invoke(info);
      });
      SocketClient.On("orderBill", arg =>
      {
        var info = arg.GetValue<OrderBillArg>(0);
        OrderBillEvent?.Invoke(info);
      });
      SocketClient.On("orderBillCancel", arg =>
      {
        var info = arg.GetValue<OrderBillCancelArg>(0);
        OrderBillCancelEvent?.Invoke(info);
      });
      SocketClient.On("orderClose", arg =>
      {
        var info = arg.GetValue<OrderCloseArg>(0);
        OrderCloseEvent?.Invoke(info);
      });
      SocketClient.On("subscribeToTable", arg =>
      {
        var info = arg.GetValue<SubscribeToTableArg>(0);
        SubscribeToTableEvent?.Invoke(info);
      });
      SocketClient.On("addGuest", arg =>
      {
        var info = arg.GetValue<AddGuestArg>(0);
        AddGuestEvent?.Invoke(info);
      });
      SocketClient.On("deleteGuest", arg =>
      {
        var info = arg.GetValue<DeleteGuestArg>(0);
        DeleteGuestEvent?.Invoke(info);
      });

      #endregion
    }
    
    #endregion

    #region Методы

    /// <summary>
    /// Отправить список столов.
    /// </summary>
    /// <param name="list"></param>
    /// <param name="transactionId">Id транзакции.</param>
    public void SendTables(List<RestaurantSection> list, Guid? transactionId = null, bool success = true, string error = null)
    {
      // Every outgoing reply goes as one "message" event; Method tells the server which kind of
      // update is carried.
      var message = new MessageInfo
      {
        Event = "api:call",
        Id = Guid.NewGuid(),
        Action = "IikoPlugin",
        Method = "updateListOfTables",
        Success = success,
        Result = success,
        Message = error ?? "",
        Args = new List<object>
        {
          new
          {
            // These anonymous member names become the JSON keys the server reads, so renaming them
            // changes the wire format.
            restaurantSections = list,
            transactionId = transactionId ?? Guid.Empty
          }
        }.AsReadOnly()
      };
      // Send waits at most five seconds and throws when the emit has not completed by then.
      Send("message", message);
    }

    /// <summary>
    /// Отправить список сотрудников.
    /// </summary>
    /// <param name="employees"></param>
    /// <param name="transactionId">Id транзакции.</param>
    public void SendEmployees(List<User> employees, Guid? transactionId = null, bool success = true, string error = null)
    {
      var message = new MessageInfo
      {
        Event = "api:call",
        Id = Guid.NewGuid(),
        Action = "IikoPlugin",
        Method = "updateListOfEmployees",
        Success = success,
        Result = success,
        Message = error ?? "",
        Args = new List<object>
        {
          new
          {
            employees,
            transactionId = transactionId ?? Guid.Empty
          }
        }.AsReadOnly()
      };
      Send("message", message);
    }

    /// <summary>
    /// Отправить список товаров.
    /// </summary>
    /// <param name="products">Список товаров.</param>
    /// <param name="transactionId">Id транзакции.</param>
    public void SendProducts(List<Product> products, Guid? transactionId = null, bool success = true, string error = null)
    {
      var message = new MessageInfo
      {
        Event = "api:call",
        Id = Guid.NewGuid(),
        Action = "IikoPlugin",
        Method = "updateListOfProducts",
        Success = success,
        Result = success,
        Message = error ?? "",
        Args = new List<object>
        {
          new
          {
            products,
            transactionId = transactionId ?? Guid.Empty
          }
        }.AsReadOnly()
      };
      Send("message", message);
    }

    /// <summary>
    /// Отправить заказ.
    /// </summary>
    /// <param name="orderJson">Заказ в формате JSON.</param>
    /// <param name="dateTimeOffset">Дата и время события.</param>
    /// <param name="transactionId">Id транзакции.</param>
    /// <param name="success">Результат выполнения операции.</param>
    /// <param name="error">Сообщение для отправки в интерфес.</param>
    public void SendOrder(string orderJson, DateTimeOffset dateTimeOffset, Guid? transactionId, bool success = true, string error = null)
    {
      var message = new MessageInfo
      {
        Event = "api:call",
        Id = Guid.NewGuid(),
        Action = "IikoPlugin",
        Method = "updateOrder",
        Success = success,
        Result = success,
        Message = error,
        Args = new List<object>
        {
          new
          {
            // The string is parsed back into a JSON tree so the order is sent as a nested object
            // and not as an escaped string.
            order = JsonConvert.DeserializeObject<object>(orderJson),
            dateTime = dateTimeOffset,
            transactionId,
            success,
            msg = error,
          }
        }.AsReadOnly()
      };
      Send("message", message);
    }

    /// <summary>
    /// Отправить заказ.
    /// </summary>
    /// <param name="order"></param>
    /// <param name="dateTime">Дата и время события.</param>
    /// <param name="transactionId">Id транзакции.</param>
    /// <param name="success">Результат выполнения операции.</param>
    /// <param name="error">Сообщение для отправки в интерфес.</param>
    public void SendOrder(IOrder order, DateTimeOffset dateTime, Guid? transactionId, bool success = true, string error = null)
    {
      // Reference loops in the order graph are skipped and not thrown, and nulls are kept so every
      // field appears in the payload.
      var settings = new JsonSerializerSettings
      {
        Formatting = Formatting.None,
        NullValueHandling = NullValueHandling.Include,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        PreserveReferencesHandling = PreserveReferencesHandling.None,
        ObjectCreationHandling = ObjectCreationHandling.Replace
      };
      SendOrder(JsonConvert.SerializeObject(order, settings), dateTime, transactionId, success, error);
    }

    #endregion
  }
}
