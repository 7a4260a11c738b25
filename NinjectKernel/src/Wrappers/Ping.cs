namespace NinjectKernel.Wrappers
{
    /// <summary>
    /// Bound in EtiquetteDiModule; no caller uses a member yet.
    /// </summary>
    public interface IPing
    {
    }

    public class Ping : IPing
    {
    }
}
