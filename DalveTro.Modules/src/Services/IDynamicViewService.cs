using System;
using System.Windows.Controls;

namespace DalveTro.Modules.Services
{
    /// <summary>
    /// Shows, activates and removes views in the regions of the shell.
    /// </summary>
    public interface IDynamicViewService
    {
        bool ViewExists(string regionName, string viewName);

        void ShowViewInRegion(string regionName, Type viewType);

        void ShowViewInRegion(string regionName, string viewName, Type viewType);

        void RemoveAllViewsFromRegion(string regionName);

        void RemoveViewFromRegion(string regionName, string viewName);

        void ActivateView(string regionName, Type viewType);

        UserControl GetView(string viewName, string regionName);
    }
}
