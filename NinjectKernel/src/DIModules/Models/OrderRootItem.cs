/*
 * Gives a plain object that satisfies the order item, cooking item and product item interfaces of
 * Resto.Front.Api, plus their stub variants, so one instance can be passed wherever any of them is
 * expected. Only the members with setters hold data. A caller assigns them directly and reads them
 * back through the class or through any of the interfaces. Every other member, and GetObjectData,
 * throws NotImplementedException when touched.
 */
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization.Sections;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors.Stubs;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NinjectKernel.DIModules.Models
{
    /// <summary>
    /// One object answers for all six interfaces, and a member they share, such as Price or Amount,
    /// is backed by a single auto-property. Setting it once therefore changes what every interface
    /// view returns.
    /// </summary>
    class OrderRootItem : IOrderRootItem, IOrderRootItemStub, IOrderProductItem, IOrderCookingItem, IOrderCookingItemStub, IOrderProductItemStub
    {
        public IOrderGuestItem Guest => throw new NotImplementedException();

        public DateTime? PrintTime { get; set; }
        public OrderItemStatus Status { get; set; }

        public bool Deleted { get; set; }

        public IDeletionMethod DeletionMethod => throw new NotImplementedException();

        public IUser Waiter => throw new NotImplementedException();

        public Guid Id { get; set; }

        public IProduct Product { get; set; }

        public decimal Price { get; set; }

        public decimal Cost => throw new NotImplementedException();

        public decimal? OpenPrice => throw new NotImplementedException();

        public bool PricePredefined => throw new NotImplementedException();

        /// <summary>
        /// ResultSum is stored on its own and is not computed from Price and Amount. With Price 150
        /// and Amount 2 it keeps whatever was assigned unless the caller sets 300 itself.
        /// </summary>
        public decimal ResultSum { get; set; }

        public decimal? TaxPercent => throw new NotImplementedException();

        public IReadOnlyList<IOrderModifierItem> AssignedModifiers => throw new NotImplementedException();

        public IReadOnlyList<IFixedSimpleModifier> AvailableSimpleModifiers => throw new NotImplementedException();

        public IReadOnlyList<IFixedGroupModifier> AvailableGroupModifiers => throw new NotImplementedException();

        public decimal Amount { get; set; }

        public DateTime? CookingStartTime => throw new NotImplementedException();

        public DateTime? CookingFinishTime => throw new NotImplementedException();

        public TimeSpan? CookingTime => throw new NotImplementedException();

        public DateTime? ServeTime => throw new NotImplementedException();

        public IOrderCookingItemComment Comment => throw new NotImplementedException();

        public OrderItemCourse Course => throw new NotImplementedException();

        public IProductSize Size => throw new NotImplementedException();

        public IRestaurantSection Kitchen => throw new NotImplementedException();

        public string ProductCustomName => throw new NotImplementedException();

        /// <summary>
        /// IsPricePredefined and PricePredefined both exist and both throw, so neither can be used
        /// to test this object for a fixed price.
        /// </summary>
        public bool IsPricePredefined => throw new NotImplementedException();

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // A call to GetObjectData fails here with NotImplementedException, so this method
            // cannot serialize the object.
            throw new NotImplementedException();
        }
    }
}
