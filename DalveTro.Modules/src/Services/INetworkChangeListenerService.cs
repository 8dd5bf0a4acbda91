namespace DalveTro.Modules.Services
{
    /// <summary>
    /// Announces when the network comes and goes.
    /// </summary>
    public interface INetworkChangeListenerService
    {
    }
}
