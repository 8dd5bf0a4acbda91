using System;

namespace DalveTro.Modules.Services
{
    /// <summary>
    /// Remembers when the user was last active.
    /// </summary>
    public interface IUserActivityMonitorService
    {
        DateTime LastActivityTime { get; }

        void LogActivity();
    }
}
