using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using ConfigManager;
using ConfigManager.Models;

using LogManager;

using Newtonsoft.Json;

using SocketIOClient;
using SocketIOClient.JsonSerializer;
using SocketIOClient.Newtonsoft.Json;
using SocketIOClient.Transport;

namespace EtiquetteSocketClients
{
  /// <summary>
  /// Базовый класс клиента для взаимодействия с сервером автоматизации.
  /// </summary>
  public abstract class EtiquetteSocketClientBase : IDisposable, IEtiquetteSocketClientBase
  {
    #region Константы

    /// <summary>
    /// Имя клиента для логгера.
    /// </summary>
    private const string CLIENT_NAME = "EtiquetteSocketClient";

    #endregion

    #region Свойства

    /// <summary>
    /// Логгер.
    /// </summary>
    public ILogger Logger { get; set; }

    /// <summary>
    /// Конфигурация.
    /// </summary>
    public IEtiquetteConfig EtiquetteConfig { get; set; }
    
    /// <summary>
    /// Конфигурация.
    /// </summary>
    public IPluginConfig PluginConfig { get; set; }

    /// <summary>
    /// Сокет клиент.
    /// </summary>
    public SocketIO SocketClient { get; set; }

    #endregion
    
    #region Конструкторы

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <exception cref="TimeoutException">Response timed out for connect.</exception>
    protected EtiquetteSocketClientBase()
    {
      // Dependencies are read from the config and log containers inside the constructor, so those
      // containers must be set up before this client is first resolved.
      Logger = LogDIController.GetLogger(CLIENT_NAME);
      EtiquetteConfig = ConfigDIController.Get<IEtiquetteConfig>();
      PluginConfig = ConfigDIController.Get<IPluginConfig>();

      var serializer = new NewtonsoftJsonSerializer();
      // The connection is opened inside the constructor, so creating an instance blocks for up to
      // six seconds and throws if the server does not answer.
      SocketClient = new SocketIO(EtiquetteConfig.Server, new SocketIOOptions
      {
        Path = "/socket.io",
        ExtraHeaders = new Dictionary<string, string>
        {
          {"Authorization", EtiquetteConfig.Token}
        },
        Transport = TransportProtocol.WebSocket,
        Reconnection = true,
        EIO = 4
      })
      {
        JsonSerializer = serializer
      };

      SocketClient.OnAny((eventName, resp) =>
      {
        try
        {
          // An event with no payload makes GetValue(0) throw ArgumentOutOfRangeException; the
          // handler below then logs only the event name.
          Logger.Info($"On '{eventName}' => {resp.GetValue(0)}");
        }
        catch (ArgumentOutOfRangeException)
        {
          Logger.Info($"On '{eventName}'");
        }
      });

      SocketClient.OffAny((eventName, resp) =>
      {
        try
        {
          Logger.Info($"Off '{eventName}' => {resp?.GetValue(0)}");
        }
        catch (ArgumentOutOfRangeException)
        {
          Logger.Info($"Off '{eventName}'");
        }
      });

      SocketClient.OnConnected += (sender, arg) => Logger.Info("Connected");
      SocketClient.OnDisconnected += (sender, arg) => Logger.Info("Disconnected");
      SocketClient.OnError += (sender, arg) => Logger.Error("Error: " + arg);
      SocketClient.OnReconnected += (sender, arg) => Logger.Info("Reconnected");

      // If the wait runs out, the socket is disposed, so it stops connecting, and the
      // TimeoutException reaches the caller.
      bool result = SocketClient.ConnectAsync().Wait(TimeSpan.FromSeconds(5));
      if (result == false)
      {
        SocketClient.Dispose();
        throw new TimeoutException("Response timed out for connect");
      }

      // This one-second pause runs after every successful connect, before any handler can be
      // registered.
      Thread.Sleep(TimeSpan.FromSeconds(1));
    }

    #endregion
    
    #region Методы

    /// <summary>
    /// Отправить асинхронно данные по сокету.
    /// </summary>
    /// <param name="eventName">Имя события.</param>
    /// <param name="value">Данные для отправки.</param>
    /// <returns>Результат.</returns>
    public Task SendAsync(string eventName, object value)
    {
      try
      {
        // EmitAsync starts the send; the finally block logs the payload as soon as the call
        // returns, before the send completes.
        return SocketClient.EmitAsync(eventName, value);
      }
      finally
      {
        // The value is serialized a second time just for the log, so values that Newtonsoft cannot
        // serialize fail here as well.
        Logger.Info($"Send '{eventName}' => {JsonConvert.SerializeObject(value)}");
      }
    }

    /// <summary>
    /// Отправить данные по сокету.
    /// </summary>
    /// <param name="eventName">Имя события.</param>
    /// <param name="value">Данные для отправки.</param>
    /// <exception cref="TimeoutException">Response timed out for send.</exception>
    public void Send(string eventName, object value)
    {
      if (!SendAsync(eventName, value).Wait(TimeSpan.FromSeconds(5)))
        throw new TimeoutException("Response timed out for send");
    }

    #endregion

    #region IDisposable Support

    /// <summary>
    /// Освободить ресурсы.
    /// </summary>
    /// <param name="disposing">Освобождать ресурсы.</param>
    private void Dispose(bool disposing)
    {
      // The finalizer path does nothing, because the socket may already have been finalized.
      if (!disposing)
        return;

      SocketClient?.Dispose();
    }

    /// <summary>
    /// Деструктор.
    /// </summary>
    ~EtiquetteSocketClientBase() => Dispose(false);

    /// <summary>
    /// Освободить ресурсы.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}
