using System;
using System.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;

namespace PluginKernel.Extensions
{
    public static class OperationServiceExtensions
    {
        /// <summary>
        /// Name under which EtiquettePaymentProcessor registers its payment system.
        /// </summary>
        private const string EtiquettePaymentSystemName = "Etiquette external pay";

        /// <summary>
        /// The enabled external payment type of the Etiquette payment system.
        /// </summary>
        public static IPaymentType GetEtiquettePaymentType(this IOperationService operationService)
        {
            return operationService.GetPaymentTypes()
                       .FirstOrDefault(item => item.Kind == PaymentTypeKind.External
                                               && item.IsEnabled
                                               && item.Name == EtiquettePaymentSystemName)
                   ?? throw new InvalidOperationException($"Payment type '{EtiquettePaymentSystemName}' is not found");
        }
    }
}
