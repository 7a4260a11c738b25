/*
 * Implements INotificationService for code that runs with no terminal behind it. Each of its four
 * streams is Rx's Observable.Never, so a subscription is accepted but no value, error or
 * completion ever arrives.
 */
using System;
using System.Reactive.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;

namespace NinjectKernel.DIModules
{
    /// <summary>
    /// Without a terminal nothing happens, so every notification stream stays silent.
    /// </summary>
    public class NonContextNotificationService : INotificationService
    {
        /// <summary>
        /// Never also never completes, so code that waits for the end of any of these streams waits
        /// forever.
        /// </summary>
        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => Observable.Never<EntityChangedEventArgs<IOrder>>();

        public IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged => Observable.Never<EntityChangedEventArgs<IDeliveryOrder>>();

        public IObservable<(IOrder Order, IUser Cashier)> OrderStorned => Observable.Never<(IOrder, IUser)>();

        public IObservable<(IUser Cashier, IPointOfSale PointOfSale)> CafeSessionOpening => Observable.Never<(IUser, IPointOfSale)>();
    }
}
