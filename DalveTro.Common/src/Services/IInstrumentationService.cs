using Microsoft.Practices.Prism.Modularity;
using DalveTro.Common.Types.Instrumentation;

namespace DalveTro.Common.Services
{
    /// <summary>
    /// Common framework for application instrumentation. 
    /// </summary>
    public interface IInstrumentationService : IModule
    {
        /// <summary>
        /// Logs the action.
        /// </summary>
        /// <param name="userActionEventData">The user action event data.</param>
        void LogAction(UserActionEventData userActionEventData);
    }
}
