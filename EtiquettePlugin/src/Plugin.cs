/*
 * Registers the plugin's payment processor and event handlers, and adds plugin-menu buttons that
 * each send one request to the socket client. Plugin builds all of these in its constructor after
 * checking the host version, and holds them in one CompositeDisposable so Dispose tears them all
 * down together. Each button handler picks an order, product, guest or table through chooser
 * popups, then builds a MessageInfo with event "api:call" and action "IikoPlugin", gets a fresh
 * Id, and sends it under the "message" event. Any exception in a handler is logged and shown as a
 * five-second error message, so a failed button press never propagates to the host.
 */
namespace EtiquettePlugin
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reactive.Disposables;
	using System.Security.Principal;
	using Resto.Front.Api;
	using Resto.Front.Api.Attributes;
	using Resto.Front.Api.Data.Common;
	using Resto.Front.Api.Data.View;
	using Resto.Front.Api.UI;
	using LogManager;
	using RegistryManager;
	using Processors;
	using EventHandler;
	using Resto.Front.Api.Data.Assortment;
	using Workers;
	using EtiquetteSocketClients;
	using EtiquetteSocketClients.Models;
	using System.Runtime.CompilerServices;
	using Resto.Front.Api.Data.Orders;
	using Resto.Front.Api.Data.Organization;
	using Resto.Front.Api.Data.Organization.Sections;

	[PluginLicenseModuleId( 21016318 )]
	public sealed class Plugin : IFrontPlugin
	{
		#region Fields

		/// <summary>
		/// Registry value name under which the constructor records the plugin version string on
		/// each start.
		/// </summary>
		private const string PluginVersionRegistryKey = "EtiquettePluginVersion";

		/// <summary>
		/// Регистратор событий
		/// </summary>
		private readonly ILogger Logger;

		/// <summary>
		/// Подписки плагина
		/// </summary>
		private readonly CompositeDisposable Subscriptions;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Создает экземпляр плагина
		/// </summary>
		public Plugin()
		{
			Logger = LogDIController.GetLogger( "Plugin" );
			try
			{
				var applicationVersion = PluginContext.Integration.GetApplicationVersion();

				if ( System.Version.Parse( applicationVersion ) < System.Version.Parse( "7.9.0.0" ) )
				{
					throw new Exception( "The iikoFront:" + applicationVersion + " version is not suitable for the plugin to work correctly, the minimum version is 7.9.x" );
				}

				Logger.Info( "Starting..." );

				// Every registration below goes into this one composite, so disposing
				// Subscriptions releases handlers, workers and menu buttons alike.
				var composite = new CompositeDisposable ();
				// Register may return null; substituting Disposable.Empty keeps a null out of the
				// composite, whose Add rejects null.
				composite.Add( EtiquettePaymentProcessor.Register() ?? Disposable.Empty );
				composite.Add( new WorkerInitializer() );
				composite.Add( new EtiquetteEventsHandler() );
				composite.Add( new OrderChangeEventsHandler() );
				composite.Add( new OrderChangeHandler() );
				composite.Add( new CafeSessionChangeHandler() );
				composite.Add( new TimeChangeHandler() );

				// AddButtonToPluginsMenu returns a disposable that removes the button, which is
				// why each result is kept in the composite.
				composite.Add( PluginContext.Operations.AddButtonToPluginsMenu( "Инициировать зпарос обновления столов", RequestTablesUpdate ) );
				composite.Add( PluginContext.Operations.AddButtonToPluginsMenu( "Инициировать добавления позиции из заказа", AddOrderItem ) );
				composite.Add( PluginContext.Operations.AddButtonToPluginsMenu( "Инициировать подписку на стол", SubscribeToTable ) );
				composite.Add( PluginContext.Operations.AddButtonToPluginsMenu( "Инициировать перевод заказа в статус пречека", BillOrder ) );
				composite.Add( PluginContext.Operations.AddButtonToPluginsMenu( "Инициировать отмену статуса пречека для заказа", CancelOrderBill ) );
				composite.Add( PluginContext.Operations.AddButtonToPluginsMenu( "Инициировать добавление предоплаты", AddPrepay ) );
				composite.Add( PluginContext.Operations.AddButtonToPluginsMenu( "Инициировать закрытие заказа", CloseOrder ) );

				Subscriptions = composite;

				// Only an access-denied registry write is tolerated here; any other exception from
				// the write reaches the outer catch and aborts plugin construction.
				try
				{
					RegistryDIController.Get<IRegistry>().WriteRegistryValue( PluginVersionRegistryKey, "1.1.0.496113598" );
				}
				catch ( UnauthorizedAccessException ex )
				{
					Logger?.Error( ex, ex.Message );
				}
			}
			catch ( Exception ex )
			{
				// The error is logged and then rethrown, so the host still sees the start-up
				// failure.
				Logger?.Error( ex, ex.Message );
				throw;
			}
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Осободить подписки
		/// </summary>
		public void Dispose()
		{
			// Dispose(true) releases all subscriptions, and SuppressFinalize stops the finalizer
			// from running afterwards.
			Logger.Info( "Stop..." );
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		private void Dispose( bool disposing )
		{
			// The finalizer passes false and so releases nothing, leaving the managed
			// subscriptions to explicit Dispose only.
			if ( disposing && Subscriptions != null )
			{
				Subscriptions.Dispose();
			}
		}

		/// <summary>
		/// Завершить подписки
		/// </summary>
		~Plugin()
		{
			Dispose( false );
		}

		private void RequestTablesUpdate( (IViewManager ViewManager, IReceiptPrinter ReceiptPrinter) arg )
		{
			try
			{
				var socketClient = EtiquetteDIController.Get<IEtiquetteSocketClient>();
				// Takes no arguments, so Args is an empty read-only list.
				MessageInfo Message = new MessageInfo { Event = "api:call", Id = Guid.NewGuid(), Action = "IikoPlugin", Method = "getUpdateListOfTables", Args = new List<object> { }.AsReadOnly () };
				socketClient.Send( "message", Message );
			}
			catch ( Exception ex )
			{
				Logger.Error( ex, ex.Message );
				PluginContext.Operations.AddErrorMessage( ex.Message, "Test", TimeSpan.FromSeconds( 5 ) );
			}
		}

		private void AddOrderItem( (IViewManager ViewManager, IReceiptPrinter ReceiptPrinter) arg )
		{
			try
			{
				var socketClient = EtiquetteDIController.Get<IEtiquetteSocketClient>();

				// Only orders with status New are offered, and the chosen popup index is used
				// directly against this same list.
				List<IOrder> Orders = PluginContext.Operations.GetOrders( false ).Where( item => item.Status == OrderStatus.New ).ToList();

				List<String> OrderList = Orders.Select( item => String.Format( "№{0} {1}", item.Number, item.ResultSum ) ).ToList();

				int IndexOrder = arg.ViewManager.ShowChooserPopup( "Выбор заказа", OrderList );
				IOrder Order = Orders[ IndexOrder ];

				// The product list is built from the product items only, so the chosen index is
				// mapped back through the same OfType filter, keeping popup positions and item
				// positions aligned.
				List<String> ProdList = Order.Items.OfType<IOrderProductItem>().Select( item => String.Format( "№{0} - {1}", item.Product.Name, item.ResultSum ) ).ToList();

				int IndexPosition = arg.ViewManager.ShowChooserPopup( "Выбор товара", ProdList );
				IProduct position = Order.Items.OfType<IOrderProductItem>().ToList()[ IndexPosition ].Product;

				List<String> GestList = Order.Guests.Select( item => String.Format( "№{0}", item.Id ) ).ToList();

				int IndexGest = arg.ViewManager.ShowChooserPopup( "Выбор гостя", GestList );
				// Guests are listed and indexed in the order Order.Guests yields them, so the
				// chosen index matches the popup.
				IOrderGuestItem Guest = Order.Guests.ToList()[ IndexGest ];

				// Sends a single item with amount 1 of the chosen product, assigned to the chosen
				// guest, targeting the chosen order.
				var Message = new MessageInfo {
					Event = "api:call",
					Id = Guid.NewGuid(),
					Action = "IikoPlugin",
					Method = "addItems",
					Args = new List<object> () {
						new { targetOrderId = Order.Id, showNotification = System.Guid.NewGuid(), userName = "STRING", items = new List<object>() {
							new { productId = position.Id, guestId = Guest.Id, amount = 1 }
						} }
					}.AsReadOnly()
				};

				socketClient.Send( "message", Message );
			}
			catch ( Exception ex )
			{
				Logger.Error( ex, ex.Message );
				PluginContext.Operations.AddErrorMessage( ex.Message, "Test", TimeSpan.FromSeconds( 5 ) );
			}
		}

		private void SubscribeToTable( (IViewManager ViewManager, IReceiptPrinter ReceiptPrinter) arg )
		{
			try
			{
				var socketClient = EtiquetteDIController.Get<IEtiquetteSocketClient>();

				ITerminalsGroup terminalsGroup = PluginContext.Operations.GetHostTerminalsGroup ();
				// Keeps only tables whose section belongs to the host's terminals group; a table
				// with no section or no group compares null against the group Id and is dropped.
				List<ITable> Tables = PluginContext.Operations.GetTables().Where( item => item.RestaurantSection?.TerminalsGroup?.Id == terminalsGroup.Id ).ToList();

				List<String> TableList = Tables.Select( item => "№" + item.Name ).ToList();

				int IndexTable = arg.ViewManager.ShowChooserPopup( "Выбор стола", TableList );
				ITable Table = Tables[ IndexTable ];

				// Args is positional: the table Id first, then a freshly generated Guid.
				var Message = new MessageInfo { Event = "api:call", Id = Guid.NewGuid(), Action = "IikoPlugin", Method = "subscribeToTable", Args = new List<object> () { Table.Id, System.Guid.NewGuid() }.AsReadOnly() };
				socketClient.Send( "message", Message );
			}
			catch ( Exception ex )
			{
				Logger.Error( ex, ex.Message );
				PluginContext.Operations.AddErrorMessage( ex.Message, "Test", TimeSpan.FromSeconds( 5 ) );
			}
		}

		private void BillOrder( (IViewManager ViewManager, IReceiptPrinter ReceiptPrinter) arg )
		{
			try
			{
				var socketClient = EtiquetteDIController.Get<IEtiquetteSocketClient>();

				// Only New orders are offered, since these are the ones moved to the bill state.
				List<IOrder> Orders = PluginContext.Operations.GetOrders( false ).Where( item => item.Status == OrderStatus.New ).ToList();

				List<String> OrderList = Orders.Select( item => String.Format( "№{0} {1}", item.Number, item.ResultSum ) ).ToList();

				int IndexOrder = arg.ViewManager.ShowChooserPopup( "Выбор заказа", OrderList );
				IOrder Order = Orders[ IndexOrder ];

				var Message = new MessageInfo { Event = "api:call", Id = Guid.NewGuid(), Action = "IikoPlugin", Method = "orderBill", Args = new List<object> () { new { targetOrderId = Order.Id, showNotification = System.Guid.NewGuid(), userName = "STRING" } }.AsReadOnly() };
				socketClient.Send( "message", Message );
			}
			catch ( Exception ex )
			{
				Logger.Error( ex, ex.Message );
				PluginContext.Operations.AddErrorMessage( ex.Message, "Test", TimeSpan.FromSeconds( 5 ) );
			}
		}

		private void CancelOrderBill( (IViewManager ViewManager, IReceiptPrinter ReceiptPrinter) arg )
		{
			try
			{
				var socketClient = EtiquetteDIController.Get<IEtiquetteSocketClient>();

				// Unlike the other handlers, this lists orders already in Bill status, the ones
				// whose bill can be cancelled.
				List<IOrder> Orders = PluginContext.Operations.GetOrders( false ).Where( item => item.Status == OrderStatus.Bill ).ToList();

				List<String> OrderList = Orders.Select( item => String.Format( "№{0} {1}", item.Number, item.ResultSum ) ).ToList();

				int IndexOrder = arg.ViewManager.ShowChooserPopup( "Выбор заказа", OrderList );
				IOrder Order = Orders[ IndexOrder ];

				var Message = new MessageInfo { Event = "api:call", Id = Guid.NewGuid(), Action = "IikoPlugin", Method = "orderBillCancel", Args = new List<object> () { new { targetOrderId = Order.Id, showNotification = System.Guid.NewGuid(), userName = "STRING" } }.AsReadOnly() };
				socketClient.Send( "message", Message );
			}
			catch ( Exception ex )
			{
				Logger.Error( ex, ex.Message );
				PluginContext.Operations.AddErrorMessage( ex.Message, "Test", TimeSpan.FromSeconds( 5 ) );
			}
		}

		private void AddPrepay( (IViewManager ViewManager, IReceiptPrinter ReceiptPrinter) arg )
		{
			try
			{
				var socketClient = EtiquetteDIController.Get<IEtiquetteSocketClient>();

				List<IOrder> Orders = PluginContext.Operations.GetOrders( false ).Where( item => item.Status == OrderStatus.New ).ToList();

				List<String> OrderList = Orders.Select( item => String.Format( "№{0} {1}", item.Number, item.ResultSum ) ).ToList();

				int IndexOrder = arg.ViewManager.ShowChooserPopup( "Выбор заказа", OrderList );
				IOrder Order = Orders[ IndexOrder ];

				// The default is the unpaid remainder cast to int, which drops the fraction:
				// 1250.75 - 200 gives 1050. If the dialog returns any other result type,
				// Settlement is null and reading Number throws into the catch.
				var Settlement = arg.ViewManager.ShowInputDialog( "", InputDialogTypes.Number, (int)( Order.ResultSum - Order.ProcessedPaymentsSum ) ) as NumberInputDialogResult;
				decimal Summ = Settlement.Number;

				// Args is positional: order Id, the entered amount as a decimal, then a freshly
				// generated Guid.
				var Message = new MessageInfo { Event = "api:call", Id = Guid.NewGuid(), Action = "IikoPlugin", Method = "addPrepay", Args = new List<object> () { Order.Id, Summ, System.Guid.NewGuid() }.AsReadOnly() };
				socketClient.Send( "message", Message );
			}
			catch ( Exception ex )
			{
				Logger.Error( ex, ex.Message );
				PluginContext.Operations.AddErrorMessage( ex.Message, "Test", TimeSpan.FromSeconds( 5 ) );
			}
		}

		private void CloseOrder( (IViewManager ViewManager, IReceiptPrinter ReceiptPrinter) arg )
		{
			try
			{
				var socketClient = EtiquetteDIController.Get<IEtiquetteSocketClient>();

				// Offers only New orders; the request carries just the order Id and a fresh Guid,
				// with no payment data.
				List<IOrder> Orders = PluginContext.Operations.GetOrders( false ).Where( item => item.Status == OrderStatus.New ).ToList();

				List<String> OrderList = Orders.Select( item => String.Format( "№{0} {1}", item.Number, item.ResultSum ) ).ToList();

				int IndexOrder = arg.ViewManager.ShowChooserPopup( "Выбор заказа", OrderList );
				IOrder Order = Orders[ IndexOrder ];

				var Message = new MessageInfo { Event = "api:call", Id = Guid.NewGuid(), Action = "IikoPlugin", Method = "orderClose", Args = new List<object> () { Order.Id, System.Guid.NewGuid() }.AsReadOnly() };
				socketClient.Send( "message", Message );
			}
			catch ( Exception ex )
			{
				Logger.Error( ex, ex.Message );
				PluginContext.Operations.AddErrorMessage( ex.Message, "Test", TimeSpan.FromSeconds( 5 ) );
			}
		}

		#endregion Methods
	}
}
