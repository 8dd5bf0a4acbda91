using System.Threading.Tasks;

namespace DalveTro.Modules.Services
{
    /// <summary>
    /// Finds, downloads and installs a newer version of the program.
    /// </summary>
    public interface IUpdaterService
    {
        Task<bool> CheckForUpdate();

        Task<bool> DownloadUpdate();

        bool InstallUpdate();
    }
}
