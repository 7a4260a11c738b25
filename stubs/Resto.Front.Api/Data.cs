// Stand-in for the terminal's API assembly (Resto.Front.Api): the data types that the plug-in reads.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Organization.Sections;
using Resto.Front.Api.Data.Payments;

namespace Resto.Front.Api.Data.Common
{
    public interface IEntity
    {
        Guid Id { get; }
    }

    public class EntityChangedEventArgs<T> : EventArgs
    {
        public EntityChangedEventArgs(T entity) => Entity = entity;
        public T Entity { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
    }

    public enum UserType
    {
        Waiter,
        Cashier,
        Manager,
    }

    public interface IUser : IEntity
    {
        string Name { get; }
        string Code { get; }
        string Card { get; }
        string CellPhone { get; }
        string TaxpayerId { get; }
        string InsuranceNumber { get; }
        bool IsSessionOpen { get; }
        UserType Type { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface ITerminalsGroup : IEntity
    {
        string Name { get; }
    }

    public interface ITable : IEntity
    {
        string Name { get; }
        IRestaurantSection RestaurantSection { get; }
    }

    public interface IPointOfSale : IEntity
    {
    }

    public enum OrderServiceTypes
    {
        Common,
        DeliveryByCourier,
        DeliveryPickUp,
    }
}

namespace Resto.Front.Api.Data.Organization.Sections
{
    public interface IRestaurantSection : IEntity
    {
        string Name { get; }
        IReadOnlyList<ITable> Tables { get; }
        ITerminalsGroup TerminalsGroup { get; }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public enum ProductType
    {
        Dish,
        Goods,
        Modifier,
        Service,
    }

    public interface IProductCategory : IEntity
    {
        string Name { get; }
    }

    public interface IProductSize : IEntity
    {
        string Name { get; }
        string KitchenName { get; }
        int MenuIndex { get; }
    }

    public interface IProductScale : IEntity
    {
        string Name { get; }
        IProductSize DefaultSize { get; }
    }

    /// <summary>Named by the plug-in's product model only.</summary>
    public interface ICompoundItemTemplate
    {
    }

    /// <summary>Named by the plug-in's product model only.</summary>
    public interface IBarcodeContainer
    {
    }

    /// <summary>Named by the plug-in's product model only.</summary>
    public class RateSchedule
    {
    }

    public interface IProduct : IEntity
    {
        string Name { get; }
        string FullName { get; }
        string Description { get; }
        string ForeignName { get; }
        string DescriptionForeign { get; }
        string KitchenName { get; }
        decimal FoodValueFat { get; }
        decimal FoodValueProtein { get; }
        decimal FoodValueCarbohydrate { get; }
        decimal FoodValueCaloricity { get; }
        decimal Price { get; }
        bool CanSetOpenPrice { get; }
        Orders.OrderItemCourse DefaultCourse { get; }
        ProductType Type { get; }
        IProductCategory Category { get; }
        bool IsActive { get; }
        int MenuIndex { get; }
        string Number { get; }
        TimeSpan? ExpirationTime { get; }
        IProductScale Scale { get; }
        decimal? TaxPercent { get; }
        string MeasuringUnitName { get; }
        string FastCode { get; }
        bool HasMenuImage { get; }
        bool ImmediateCookingStart { get; }
    }
}

namespace Resto.Front.Api.Data.Brd
{
    public enum DeliveryStatus
    {
        New,
        Waiting,
        OnWay,
        Delivered,
        Closed,
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public enum PaymentTypeKind
    {
        Cash,
        Card,
        External,
    }

    public interface IPaymentType : IEntity
    {
        string Name { get; }
        PaymentTypeKind Kind { get; }
        bool IsEnabled { get; }
    }

    public interface IPaymentItem : IEntity
    {
        decimal Sum { get; }
        IPaymentType Type { get; }
        bool IsProcessed { get; }
        bool IsPrepay { get; }
    }

    public interface IPaymentDataContext
    {
        string GetCustomData();
    }
}

namespace Resto.Front.Api.Data.Orders.Payments
{
    /// <summary>What an external payment carries to its processor.</summary>
    public class ExternalPaymentItemAdditionalData
    {
        public string CustomData { get; set; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus
    {
        New,
        Bill,
        Paid,
        Closed,
        Deleted,
    }

    public enum OrderItemStatus
    {
        NotPrinted,
        Printed,
        CookingStarted,
        CookingCompleted,
        Served,
    }

    public enum OrderItemCourse
    {
        Main,
        Vip,
        Second,
    }

    public interface IOrderType : IEntity
    {
        string Name { get; }
        OrderServiceTypes OrderServiceType { get; }
    }

    public interface IOrderGuestItem : IEntity
    {
        string Name { get; }
    }

    public interface IOrderRootItem : IEntity
    {
        OrderItemStatus Status { get; }
    }

    public interface IOrderCookingItem : IOrderRootItem
    {
    }

    public interface IOrderProductItem : IOrderCookingItem
    {
        IProduct Product { get; }
        decimal Amount { get; }
        decimal ResultSum { get; }
    }

    public interface IOrder : IEntity
    {
        int Number { get; }
        int Revision { get; }
        OrderStatus Status { get; }
        bool IsBanquetOrder { get; }
        decimal ResultSum { get; }
        decimal ProcessedPaymentsSum { get; }
        IReadOnlyList<ITable> Tables { get; }
        IReadOnlyList<IOrderGuestItem> Guests { get; }
        IReadOnlyList<IOrderRootItem> Items { get; }
    }

    public interface IDeliveryOrder : IOrder
    {
        IOrderType OrderType { get; }
        DeliveryStatus DeliveryStatus { get; }
    }
}

namespace Resto.Front.Api.Data.Settings
{
    /// <summary>Named by the plug-in's terminal-less integration service only.</summary>
    public interface IPluginSettings
    {
    }
}
