using DalveTro.Common.Types;

namespace DalveTro.Common.Services
{
    /// <summary>
    /// The status code for a service.
    /// </summary>
    public interface IServiceStatus
    {
        /// <summary>
        /// Gets the status code.
        /// </summary>
        /// <value>The status.</value>
        ServiceStatus Status { get; }
    }
}
