/*
 * Listens to order notifications for non-banquet orders at a table whose id is a key in the
 * subscription-tables cache, and queues each change with that table's transaction id. Unpaid
 * changes go to OrderChanged, the first Paid notice for an order goes to OnOrderClosed, and
 * storned orders are passed on without filtering. If a stream fails, all subscriptions are
 * disposed and rebuilt through SetUp.
 */
using LogManager;
using PluginKernel.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Organization.Sections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ObjectExtensions = PluginKernel.Extensions.ObjectExtensions;
using CacheManager;
using CacheManager.Queues;
using NinjectKernel;
using EventHandler.Helpers;

namespace EventHandler
{
	public class OrderChangeEventsHandler : IDisposable
	{
		private readonly ILogger Logger;
		private IUpdateOrderQueue UpdateOrderQueue => CacheDIController.Get<IUpdateOrderQueue>();
		private IOperationService OperationService => PluginDIController.Get<IOperationService>();
		private INotificationService NotificationService => PluginDIController.Get<INotificationService>();

		/// <summary>
		/// This list is static, so all instances share it, and each constructor call replaces it
		/// with an empty list.
		/// </summary>
		private static List<Guid> IgnoredOrderIds;

		private CompositeDisposable _subscriptions;
		/// <summary>
		/// Holds the ids of orders already treated as paid, so that a second Paid notification for
		/// the same order is filtered out.
		/// </summary>
		private List<Guid> _closedOrderIds;

		public OrderChangeEventsHandler()
		{
			Logger = LogManager.LogDIController.GetLogger("OrderChangeEventsHandler");
			IgnoredOrderIds = new List<Guid>();
			SetUp();
		}

		public static void SetIgnoredOrderId(Guid orderId)
		{
			if (IgnoredOrderIds == null)
				IgnoredOrderIds = new List<Guid>();
			if (IgnoredOrderIds.Any(item => item == orderId) == false)
				IgnoredOrderIds.Add(orderId);
		}
		public static void DeleteIgnoredOrderId(Guid orderId)
		{
			if (IgnoredOrderIds == null)
				IgnoredOrderIds = new List<Guid>();
			IgnoredOrderIds.RemoveAll(item => item == orderId);
		}

		public void OnOrderClosed(IOrder order)
		{
			try
			{
				// If the order has no subscribed table, Value throws and the catch below logs the
				// error.
				Guid tableId = GetSubscriptionTable(order).Value;
				// The query is deferred, so it runs at each Any and Select below, which is after
				// OrderChanged has run.
				var retainedOrders = OperationService.GetOrders(false, true)
					.Where(item => item.Id != order.Id)
					.Where(item => !item.IsBanquetOrder)	
					.Where(item => item.Status != OrderStatus.Paid && item.Status != OrderStatus.Deleted && !_closedOrderIds.Contains(item.Id))
					.Where(item => item.Tables.Any(table => table.Id == tableId));

				// Runs before the removal, so the closing order is queued with the table's
				// transaction id even when it was the table's last open order.
				OrderChanged(order);

				// The table's cache entry is removed once no other unpaid, undeleted, non-banquet
				// order is left at that table.
				if (!retainedOrders.Any())
					CacheRegionsLibrary.SubscriptionTablesCache.Remove(tableId.ToString());

				Logger.Info($"Order №{order.Number}:{order.Revision} closed\n" +
					$"Remaining orders at the table: {retainedOrders.Select(item => item.Number).ToJson()}");
			}
			catch (Exception ex)
			{
				Logger.Error(ex, ex.Message);
			}
		}
		public void OrderChanged(IOrder order)
		{
			try
			{
				Logger.Info($"Order №{order.Number}:{order.Revision} changed");

				// Falls back to Guid.Empty when the cache gives no transaction id.
				var transactionId = CacheRegionsLibrary
					.SubscriptionTablesCache.Get(GetSubscriptionTable(order)?.ToString())?.TransactionId ?? Guid.Empty;

				EventHandler.Helpers.EtiquetteOrderUpdater.EtiquetteOrderUpdate(order, transactionId);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, ex.Message);
			}
		}
		public Guid? GetSubscriptionTable(IOrder order)
		{
			try
			{
				// A cache key that is not a GUID makes Parse throw, and the method then returns
				// null.
				var subscriptionTablesIds = CacheRegionsLibrary.SubscriptionTablesCache.GetKeys()
					.Select(item => Guid.Parse(item));

				var orderSubscriptionTablesIds = order.Tables.Select(item => item.Id)
					.Intersect(subscriptionTablesIds);

				// For order tables {A, B} and cached keys {B, C}, the result is B; when several
				// tables match, the first one is used.
				return orderSubscriptionTablesIds.Any() ? orderSubscriptionTablesIds.First() : (Guid?)null;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, ex.Message);
				return null;
			}
		}

		private void SetUp()
		{
			// Orders that were paid before subscribing count as closed, so their later
			// notifications are ignored.
			_closedOrderIds = OperationService.GetOrders(false, false)
				.Where(o => o.Status == OrderStatus.Paid)
				.Select(o => o.Id)
				.ToList();

			// The second stream adds a paid order to _closedOrderIds in Do before OnOrderClosed
			// runs, so repeated Paid notifications skip the close; the first stream also drops
			// orders on the ignore list.
			_subscriptions = new CompositeDisposable
			{
				NotificationService.OrderChanged
					.Select(e => e.Entity)
					.Where(o => o.Status != OrderStatus.Paid && o.Status != OrderStatus.Deleted &&
								!_closedOrderIds.Contains(o.Id))
					.Where(o => GetSubscriptionTable(o).HasValue)
					.Where(item => !item.IsBanquetOrder)
					.Where(item => !IgnoredOrderIds.Any(ignoredItem => ignoredItem == item.Id))
					.Subscribe(OrderChanged, OnError),

				NotificationService.OrderChanged
					.Select(e => e.Entity)
					.Where(o => o.Status == OrderStatus.Paid && o.Status != OrderStatus.Deleted &&
								!_closedOrderIds.Contains(o.Id))
					.Where(o => GetSubscriptionTable(o).HasValue)
					.Where(item => !item.IsBanquetOrder)
					.Do(o => _closedOrderIds.Add(o.Id))
					.Subscribe(OnOrderClosed, OnError),

				NotificationService.OrderStorned.Subscribe(args =>
				{
					OrderChanged(args.Item1);
				})
			};
		}
		/// <summary>
		/// SetUp also reads the paid orders again, which replaces _closedOrderIds.
		/// </summary>
		private void OnError(Exception exception)
		{
			try
			{
				Logger.Error(exception, exception.Message);

				_subscriptions?.Dispose();
				_subscriptions = null;

				SetUp();
			}
			catch (Exception ex)
			{
				Logger.Error(ex, ex.Message);
			}
		}

		#region IDisposable
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Only the explicit Dispose call disposes the subscriptions; the call from the finalizer
		/// does nothing.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_subscriptions != null)
					_subscriptions.Dispose();
			}
		}
		~OrderChangeEventsHandler()
		{
			Dispose(false);
		}
		#endregion
	}
}
