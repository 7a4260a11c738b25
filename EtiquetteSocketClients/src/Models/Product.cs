using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using Newtonsoft.Json;

using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;

using ProductType = Resto.Front.Api.Data.Assortment.ProductType;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Товар.
  /// </summary>
  public class Product: IProduct
  {
    #region Свойства
        
    /// <summary>
    /// ID.
    /// </summary>
    [JsonProperty("Id")]
    public Guid Id { get; set; }
        
    /// <summary>
    /// Название.
    /// </summary>
    [JsonProperty("Name")]
    public string Name { get; set; }

    /// <summary>
    /// Полное название - состоит из наименования группы, из которой происходит выбор позиции и наименования позиции.
    /// Например, "Заказ из канала Яндекс Еда".
    /// </summary>
    [JsonProperty("FullName")]
    public string FullName { get; set; }

    /// <summary>
    /// Описание.
    /// </summary>
    [JsonProperty("Description")]
    public string Description { get; set; }

    /// <summary>
    /// Иностранное название.
    /// </summary>
    [JsonProperty("ForeignName")]
    public string ForeignName { get; set; }

    /// <summary>
    /// Описание на иностранном языке.
    /// </summary>
    [JsonProperty("DescriptionForeign")]
    public string DescriptionForeign { get; set; }

    /// <summary>
    /// Название на кухне.
    /// </summary>
    [JsonProperty("KitchenName")]
    public string KitchenName { get; set; }

    /// <summary>
    /// Пищевая ценность: жиры.
    /// </summary>
    [JsonProperty("FoodValueFat")]
    public decimal FoodValueFat { get; set; }

    /// <summary>
    /// Пищевая ценность: белки.
    /// </summary>
    [JsonProperty("FoodValueProtein")]
    public decimal FoodValueProtein { get; set; }

    /// <summary>
    /// Пищевая ценность: углеводы.
    /// </summary>
    [JsonProperty("FoodValueCarbohydrate")]
    public decimal FoodValueCarbohydrate { get; set; }

    /// <summary>
    /// Пищевая ценность: калорийность.
    /// </summary>
    [JsonProperty("FoodValueCaloricity")]
    public decimal FoodValueCaloricity { get; set; }

    /// <summary>
    /// Базовая цена.
    /// </summary>
    [JsonProperty("Price")]
    public decimal Price { get; set; }

    /// <summary>
    /// Индикатор открытой цены.
    /// </summary>
    [JsonProperty("CanSetOpenPrice")]
    public bool CanSetOpenPrice { get; set; }

    /// <summary>
    /// Блюдо по умолчанию.
    /// </summary>
    [JsonProperty("DefaultCourse")]
    public OrderItemCourse DefaultCourse { get; set; }

    /// <summary>
    /// Тип.
    /// </summary>
    [JsonProperty("Type")]
    public ProductType Type { get; set; }

    /// <summary>
    /// Продуктовая категория.
    /// </summary>
    [JsonProperty("Category")]
    public ProductCategory ProductCategory
    {
      // Only the concrete ProductCategory class is exposed for JSON; a category of another
      // IProductCategory type reads as null and is not written out.
      get => Category as ProductCategory;
      // The setter writes through to Category, which is the only way to set it from outside
      // because its own setter is private.
      set => Category = value;
    }

    /// <summary>
    /// Признак, является ли товар активным (не переведен в архив)
    /// </summary>
    [JsonProperty("IsActive")]
    public bool IsActive { get; set; }

    /// <summary>
    /// Индекс меню.
    /// </summary>
    [JsonProperty("MenuIndex")]
    public int MenuIndex { get; set; }

    /// <summary>
    /// Внешний код или номер в iikoOffice месте распознавания на ВС.
    /// </summary>
    [JsonProperty("Number")]
    public string Number { get; set; }

    /// <summary>
    /// Срок годности в часах.
    /// </summary>
    [JsonProperty("ExpirationTime")]
    public TimeSpan? ExpirationTime { get; set; }

    /// <summary>
    /// Весовая шкала.
    /// </summary>
    [JsonProperty("Scale")]
    public ProductScale ProductScale
    {
      get => Scale as ProductScale;
      set => Scale = value;
    }

    /// <summary>
    /// Процент налога.
    /// </summary>
    [JsonProperty("TaxPercent")]
    public decimal? TaxPercent { get; set; }

    /// <summary>
    /// Единица измерения товара.
    /// </summary>
    [JsonProperty("MeasuringUnitName")]
    public string MeasuringUnitName { get; set; }

    /// <summary>
    /// Фаст-код.
    /// </summary>
    [JsonProperty("FastCode")]
    public string FastCode { get; set; }

    /// <summary>
    /// Товар имеет картинку для экрана меню.
    /// </summary>
    [JsonProperty("HasMenuImage")]
    public bool HasMenuImage { get; set; }

    /// <summary>
    /// Немедленная отправка товара на кухню.
    /// </summary>
    [JsonProperty("ImmediateCookingStart")]
    public bool ImmediateCookingStart { get; set; }

    #endregion

    #region Интерфейс IProduct

    /// <summary>
    /// Весовая шкала.
    /// </summary>
    [JsonIgnore]
    public IProductScale Scale { get; private set; }

    /// <summary>
    /// Доступные для этого товара периоды продаж и цены.
    /// </summary>
    /// <example> Период - продажи с 10 до 11, цена товара - 300 руб.</example>
    [JsonIgnore]
    public RateSchedule RateSchedule { get; private set; }

    /// <summary>
    /// Категория.
    /// </summary>
    [JsonIgnore]
    public IProductCategory Category { get; private set; }

    /// <summary>
    /// Шаблон составного товара. <see langword="null" /> если товар простой.
    /// </summary>
    [JsonIgnore]
    public ICompoundItemTemplate Template { get; private set; }

    /// <summary>
    /// Цвет фона (<see langword="null" /> если цвет не задан).
    /// </summary>
    [JsonIgnore]
    public Color? BackgroundColor { get; private set; }

    /// <summary>
    /// Цвет шрифта (<see langword="null" /> если цвет не задан).
    /// </summary>
    [JsonIgnore]
    public Color? FontColor { get; private set; }

    /// <summary>
    /// Контейнеры для штрих-кодов.
    /// </summary>
    [JsonIgnore]
    public IReadOnlyList<IBarcodeContainer> BarcodeContainers { get; private set; }

    #endregion

    /// <summary>
    /// Получить данные объекта для сериализации.
    /// </summary>
    /// <param name="info">Данные.</param>
    /// <param name="context">Состояние потока для сериализации.</param>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      //do nothing
    }
  }
}
