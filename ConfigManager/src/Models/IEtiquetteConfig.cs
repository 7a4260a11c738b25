/*
 * Declares three string settings that any implementation must expose, each both readable and
 * writable.
 */
namespace ConfigManager.Models
{
    public interface IEtiquetteConfig
    {
        string MachineToken { get; set; }
        string Server { get; set; }
        string Token { get; set; }
    }
}
