// Part of the stand-in terminal (stubs/FrontHost), which stands in for the point-of-sale front terminal
// for local runs and tests. This file: the terminal's entities (the plug-in reads them through the API
// interfaces and serializes them with Newtonsoft) and the loading of the in-memory restaurant from its JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Organization.Sections;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors.Stubs;

namespace FrontHost
{
    public class TerminalsGroup : ITerminalsGroup { public Guid Id { get; set; } public string Name { get; set; } }

    public class RestaurantSection : IRestaurantSection
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public IReadOnlyList<ITable> Tables { get; set; }
        public ITerminalsGroup TerminalsGroup { get; set; }
    }

    public class Table : ITable
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        [JsonIgnore] public IRestaurantSection RestaurantSection { get; set; }
    }

    public class ProductCategory : IProductCategory { public Guid Id { get; set; } public string Name { get; set; } }

    public class ProductSize : IProductSize
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string KitchenName { get; set; }
        public int MenuIndex { get; set; }
    }

    public class ProductScale : IProductScale
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ProductSize DefaultSize { get; set; }
        IProductSize IProductScale.DefaultSize => DefaultSize;
    }

    public class Product : IProduct
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Description { get; set; }
        public string ForeignName { get; set; }
        public string DescriptionForeign { get; set; }
        public string KitchenName { get; set; }
        public decimal FoodValueFat { get; set; }
        public decimal FoodValueProtein { get; set; }
        public decimal FoodValueCarbohydrate { get; set; }
        public decimal FoodValueCaloricity { get; set; }
        public decimal Price { get; set; }
        public bool CanSetOpenPrice { get; set; }
        public OrderItemCourse DefaultCourse { get; set; }
        public ProductType Type { get; set; }
        public ProductCategory Category { get; set; }
        public bool IsActive { get; set; }
        public int MenuIndex { get; set; }
        public string Number { get; set; }
        public TimeSpan? ExpirationTime { get; set; }
        public ProductScale Scale { get; set; }
        public decimal? TaxPercent { get; set; }
        public string MeasuringUnitName { get; set; }
        public string FastCode { get; set; }
        public bool HasMenuImage { get; set; }
        public bool ImmediateCookingStart { get; set; }
        IProductCategory IProduct.Category => Category;
        IProductScale IProduct.Scale => Scale;
    }

    public class User : IUser
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Card { get; set; }
        public string CellPhone { get; set; }
        public string TaxpayerId { get; set; }
        public string InsuranceNumber { get; set; }
        public bool IsSessionOpen { get; set; }
        public UserType Type { get; set; }
    }

    public class PaymentType : IPaymentType
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public PaymentTypeKind Kind { get; set; }
        public bool IsEnabled { get; set; }
    }

    public class OrderType : IOrderType
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public OrderServiceTypes OrderServiceType { get; set; }
    }

    public class Guest : IOrderGuestItem { public Guid Id { get; set; } public string Name { get; set; } }

    /// <summary>An order line: the product at its price for one guest.</summary>
    public class OrderItem : IOrderProductItem
    {
        public Guid Id { get; internal set; }
        public OrderItemStatus Status { get; internal set; }
        public IProduct Product { get; internal set; }
        public decimal Amount { get; internal set; }
        public decimal Price { get; internal set; }
        public decimal ResultSum => Price * Amount;
        public IOrderGuestItem Guest { get; internal set; }
        internal OrderItem Copy() => (OrderItem)MemberwiseClone();
    }

    public class PaymentItem : IPaymentItem
    {
        public Guid Id { get; internal set; } = Guid.NewGuid();
        public decimal Sum { get; internal set; }
        public IPaymentType Type { get; internal set; }
        public bool IsProcessed { get; internal set; }
        public bool IsPrepay { get; internal set; }
        internal PaymentItem Copy() => (PaymentItem)MemberwiseClone();
    }

    /// <summary>
    /// A table order as of one revision. The terminal never changes a published order: a change copies it,
    /// changes the copy and puts the copy in its place, so the plug-in may read and serialize it on any thread.
    /// </summary>
    public class Order : IOrder
    {
        internal List<Guest> GuestList = new List<Guest>();
        internal List<OrderItem> ItemList = new List<OrderItem>();
        internal List<PaymentItem> PaymentList = new List<PaymentItem>();

        public Guid Id { get; internal set; }
        public int Number { get; internal set; }
        public int Revision { get; internal set; }
        public OrderStatus Status { get; internal set; }
        /// <summary>
        /// Fixed at false: the data file has no way to mark a banquet, so every order here reports
        /// itself as a regular one, while a terminal reports true for its banquet orders.
        /// </summary>
        public bool IsBanquetOrder => false;
        public decimal ResultSum => ItemList.Sum(item => item.ResultSum);
        public decimal ProcessedPaymentsSum => PaymentList.Where(payment => payment.IsProcessed).Sum(payment => payment.Sum);
        public IReadOnlyList<ITable> Tables { get; internal set; } = new ITable[0];
        public IReadOnlyList<IOrderGuestItem> Guests => GuestList;
        public IReadOnlyList<IOrderRootItem> Items => ItemList;
        public IReadOnlyList<IPaymentItem> Payments => PaymentList;

        internal Order Copy()
        {
            var copy = (Order)MemberwiseClone();
            copy.GuestList = new List<Guest>(GuestList);
            copy.ItemList = ItemList.Select(item => item.Copy()).ToList();
            copy.PaymentList = PaymentList.Select(payment => payment.Copy()).ToList();
            return copy;
        }
    }

    public class DeliveryOrder : Order, IDeliveryOrder, IDeliveryOrderStub
    {
        public IOrderType OrderType { get; internal set; }
        public DeliveryStatus DeliveryStatus { get; internal set; }
        public DateTime? ActualDeliverTime { get; internal set; }
        public DateTime? CloseTime { get; internal set; }
    }

    internal sealed class Credentials : ICredentials
    {
        public Credentials(IUser user) => User = user;
        public IUser User { get; }
    }

    internal sealed class PointOfSale : IPointOfSale { public Guid Id { get; set; } }

    /// <summary>The in-memory restaurant. Everything but the orders stays as loaded.</summary>
    internal sealed class Restaurant
    {
        public string ApplicationVersion;
        public TerminalsGroup HostGroup;
        public List<RestaurantSection> Sections;
        public List<Table> Tables;
        public List<Product> Products;
        public List<User> Users;
        public User Cashier;
        public Credentials Credentials;
        public PointOfSale PointOfSale;
        public List<PaymentType> PaymentTypes;
        public List<Order> Orders;

        public PaymentType Cash => PaymentTypes.First(type => type.Kind == PaymentTypeKind.Cash);

        public static Restaurant Load(string dataFile)
        {
            var file = JsonConvert.DeserializeObject<DataFile>(File.ReadAllText(dataFile));
            var sections = file.Sections.Select(data =>
            {
                var section = new RestaurantSection
                {
                    Id = data.Id,
                    Name = data.Name,
                    Tables = data.Tables,
                    TerminalsGroup = file.TerminalsGroups.Single(group => group.Id == data.TerminalsGroupId),
                };
                data.Tables.ForEach(table => table.RestaurantSection = section);
                return section;
            }).ToList();
            var tables = file.Sections.SelectMany(section => section.Tables).ToList();

            var orders = file.Orders.Select(data =>
            {
                var order = data.OrderTypeId == null
                    ? new Order()
                    : new DeliveryOrder
                    {
                        OrderType = file.OrderTypes.Single(type => type.Id == data.OrderTypeId),
                        DeliveryStatus = data.DeliveryStatus,
                    };
                order.Id = data.Id;
                order.Number = data.Number;
                order.Status = data.Status;
                order.Tables = data.TableIds.Select(id => tables.Single(table => table.Id == id)).ToList();
                order.GuestList.AddRange(data.Guests);
                order.ItemList.AddRange(data.Items.Select(item =>
                {
                    var product = file.Products.Single(p => p.Id == item.ProductId);
                    return new OrderItem
                    {
                        Id = item.Id,
                        Status = item.Status,
                        Product = product,
                        Amount = item.Amount,
                        Price = product.Price,
                        Guest = data.Guests.Single(guest => guest.Id == item.GuestId),
                    };
                }));
                return order;
            }).OrderBy(order => order.Number).ToList();

            var cashier = file.Users.Single(user => user.Id == file.CashierId);
            return new Restaurant
            {
                ApplicationVersion = file.ApplicationVersion,
                HostGroup = file.TerminalsGroups.Single(group => group.Id == file.HostTerminalsGroupId),
                Sections = sections,
                Tables = tables,
                Products = file.Products,
                Users = file.Users,
                Cashier = cashier,
                Credentials = new Credentials(cashier),
                PointOfSale = new PointOfSale { Id = file.PointOfSaleId },
                PaymentTypes = file.PaymentTypes,
                Orders = orders,
            };
        }

        // The data file's shape (restaurant.json); entities without links are read as they are.
#pragma warning disable CS0649 // the fields are filled by Newtonsoft
        private sealed class DataFile
        {
            public string ApplicationVersion;
            public Guid HostTerminalsGroupId, CashierId, PointOfSaleId;
            public List<TerminalsGroup> TerminalsGroups;
            public List<SectionData> Sections;
            public List<Product> Products;
            public List<User> Users;
            public List<PaymentType> PaymentTypes;
            public List<OrderType> OrderTypes = new List<OrderType>();
            public List<OrderData> Orders = new List<OrderData>();
        }

        private sealed class SectionData
        {
            public Guid Id, TerminalsGroupId;
            public string Name;
            public List<Table> Tables = new List<Table>();
        }

        private sealed class OrderData
        {
            public Guid Id;
            public int Number;
            public OrderStatus Status;
            public Guid? OrderTypeId;
            public DeliveryStatus DeliveryStatus;
            public List<Guid> TableIds = new List<Guid>();
            public List<Guest> Guests = new List<Guest>();
            public List<ItemData> Items = new List<ItemData>();
        }

        private sealed class ItemData
        {
            public Guid Id, ProductId, GuestId;
            public decimal Amount;
            public OrderItemStatus Status;
        }
#pragma warning restore CS0649
    }
}
