/*
 * Represents a menu product in two layers. Public auto-properties (Name, FullName, Price, Number,
 * Id) are set and read through a Product reference. Explicit IProduct, IEntity and ISerializable
 * members all throw NotImplementedException. Which member runs depends on the static type of the
 * reference, so a Product handed to code that sees only IProduct exposes none of the assigned
 * values. The remaining public members throw as well.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;

namespace NinjectKernel.DIModules.Models
{
    /// <summary>
    /// Because IProduct is implemented explicitly below, the same instance behaves differently
    /// depending on how it is typed. product.Name returns the stored string, while
    /// ((IProduct)product).Name throws.
    /// </summary>
    class Product : IProduct
    {
        public string Name { get; set; }

        public string FullName { get; set; }

        public string Description => throw new NotImplementedException();

        public string ForeignName => throw new NotImplementedException();

        public string DescriptionForeign => throw new NotImplementedException();

        public string KitchenName => throw new NotImplementedException();

        public decimal FoodValueFat => throw new NotImplementedException();

        public decimal FoodValueProtein => throw new NotImplementedException();

        public decimal FoodValueCarbohydrate => throw new NotImplementedException();

        public decimal FoodValueCaloricity => throw new NotImplementedException();

        /// <summary>
        /// Price is stored only in this public property. IProduct.Price below does not forward to
        /// it, so a price assigned here is invisible to consumers of the interface.
        /// </summary>
        public decimal Price { get; set; }

        public bool CanSetOpenPrice => throw new NotImplementedException();

        public ProductType Type => throw new NotImplementedException();

        public IProductCategory Category => throw new NotImplementedException();

        public bool IsActive => throw new NotImplementedException();

        public int MenuIndex => throw new NotImplementedException();

        public string Number { get; set; }

        public TimeSpan? ExpirationTime => throw new NotImplementedException();

        public IProductScale Scale => throw new NotImplementedException();

        public ICompoundItemTemplate Template => throw new NotImplementedException();

        public decimal? TaxPercent => throw new NotImplementedException();

        public string MeasuringUnitName => throw new NotImplementedException();

        public RateSchedule RateSchedule => throw new NotImplementedException();

        public Color? BackgroundColor => throw new NotImplementedException();

        public string FastCode => throw new NotImplementedException();

        public Color? FontColor => throw new NotImplementedException();

        public bool HasMenuImage => throw new NotImplementedException();

        /// <summary>
        /// Id is likewise not what IEntity.Id returns; that explicit member throws instead of
        /// reading this value.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// From here on, each explicit member is the one that runs whenever the object is accessed
        /// through the interface. Each one throws regardless of what was assigned to the same-named
        /// public property.
        /// </summary>
        string IProduct.Name => throw new NotImplementedException();

        string IProduct.FullName => throw new NotImplementedException();

        string IProduct.Description => throw new NotImplementedException();

        string IProduct.ForeignName => throw new NotImplementedException();

        string IProduct.DescriptionForeign => throw new NotImplementedException();

        string IProduct.KitchenName => throw new NotImplementedException();

        decimal IProduct.FoodValueFat => throw new NotImplementedException();

        decimal IProduct.FoodValueProtein => throw new NotImplementedException();

        decimal IProduct.FoodValueCarbohydrate => throw new NotImplementedException();

        decimal IProduct.FoodValueCaloricity => throw new NotImplementedException();

        decimal IProduct.Price => throw new NotImplementedException();

        bool IProduct.CanSetOpenPrice => throw new NotImplementedException();

        /// <summary>
        /// DefaultCourse, ImmediateCookingStart and BarcodeContainers exist only as explicit
        /// members, so a Product-typed reference cannot reach them without a cast.
        /// </summary>
        OrderItemCourse IProduct.DefaultCourse => throw new NotImplementedException();

        ProductType IProduct.Type => throw new NotImplementedException();

        IProductCategory IProduct.Category => throw new NotImplementedException();

        bool IProduct.IsActive => throw new NotImplementedException();

        int IProduct.MenuIndex => throw new NotImplementedException();

        string IProduct.Number => throw new NotImplementedException();

        TimeSpan? IProduct.ExpirationTime => throw new NotImplementedException();

        IProductScale IProduct.Scale => throw new NotImplementedException();

        ICompoundItemTemplate IProduct.Template => throw new NotImplementedException();

        decimal? IProduct.TaxPercent => throw new NotImplementedException();

        string IProduct.MeasuringUnitName => throw new NotImplementedException();

        RateSchedule IProduct.RateSchedule => throw new NotImplementedException();

        Color? IProduct.BackgroundColor => throw new NotImplementedException();

        string IProduct.FastCode => throw new NotImplementedException();

        Color? IProduct.FontColor => throw new NotImplementedException();

        bool IProduct.HasMenuImage => throw new NotImplementedException();

        bool IProduct.ImmediateCookingStart => throw new NotImplementedException();

        IReadOnlyList<IBarcodeContainer> IProduct.BarcodeContainers => throw new NotImplementedException();

        Guid IEntity.Id => throw new NotImplementedException();

        /// <summary>
        /// A direct call on a Product reference reaches this public overload. It rejects a null
        /// info with ArgumentNullException before throwing NotImplementedException, so such callers
        /// see the null check first.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// A call made through ISerializable binds to this explicit overload rather than the public
        /// one. It therefore skips the null check and throws NotImplementedException straight away.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            throw new NotImplementedException();
        }
    }
}
