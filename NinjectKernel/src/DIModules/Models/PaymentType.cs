/*
 * Holds a payment type as a property bag in which each member is an unchecked get/set
 * auto-property. A caller builds one by assigning the values and reads them back through
 * IPaymentType. Only GetObjectData throws.
 */
using System;
using System.Runtime.Serialization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Orders;

namespace NinjectKernel.DIModules.Models
{
    class PaymentType : IPaymentType
    {
        public string Name { get; set; }
        public bool IsCombinable { get; set; }
        public PaymentTypeKind Kind { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsHidden { get; set; }
        public bool CanDisplayChange { get; set; }
        public IDiscountType DiscountType { get; set; }
        public bool CanBeExternalProcessed { get; set; }
        public bool OpenCashDrawerOnPay { get; set; }
        public Guid Id { get; set; }
        public bool PrintCheque { get; set; }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Serializing through GetObjectData throws NotImplementedException.
            throw new NotImplementedException();
        }
    }
}
