/*
 * Defines synchronous and asynchronous sending of a value under a named event.
 */
using System.Threading.Tasks;

namespace EtiquetteSocketClients
{
    public interface IEtiquetteSocketClientBase
    {
        void Send(string eventName, object value);
        Task SendAsync(string eventName, object value);
    }
}
