/*
 * Holds a transaction id, which is Guid.Empty until it is set.
 */
using System;

namespace EventHandler.Models
{
    public class EtiquetteAdditionalData
    {
        public Guid TransactionId { get; set; } = Guid.Empty;
    }
}
