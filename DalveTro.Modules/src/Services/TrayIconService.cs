/*
 * Owns a single tray icon created with the instance and exposes it in several ways: the command,
 * image and tooltip properties pass straight through to it, the context menu methods edit its
 * menu, and TaskbarIcon hands out the icon itself so other services, such as notifications, can
 * show balloons on it.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Practices.Prism.Modularity;
using Unity;
using DalveTro.Resources;

namespace DalveTro.Modules.Services
{
    public class TrayIconService : ITrayIconService, IModule
    {
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        public ICommand LeftClickCommand
        {
            get { return _taskbarIcon.LeftClickCommand; }
            set { _taskbarIcon.LeftClickCommand = value; }
        }

        public ICommand DoubleClickCommand
        {
            get { return _taskbarIcon.DoubleClickCommand; }
            set { _taskbarIcon.DoubleClickCommand = value; }
        }

        public ImageSource IconSource
        {
            get { return _taskbarIcon.IconSource; }
            set { _taskbarIcon.IconSource = value; }
        }

        public string ToolTipText
        {
            get { return _taskbarIcon.ToolTipText; }
            set { _taskbarIcon.ToolTipText = value; }
        }

        /// <summary>
        /// Initialized with the field, before the constructor body runs, so the constructor and
        /// every pass-through property can use it.
        /// </summary>
        private readonly TaskbarIcon _taskbarIcon = new TaskbarIcon();

        public TrayIconService()
        {
            // The as cast leaves the icon image null if the resource is missing or is not an image
            // source.
            _taskbarIcon.IconSource = StaticAssetDictionary.Dictionary["DalveTroTrayIcon"] as ImageSource;

            // An empty menu is created up front so the add, remove and reset methods always have a
            // menu to work on.
            _taskbarIcon.ContextMenu = new ContextMenu();
        }

        public TaskbarIcon TaskbarIcon
        {
            get { return _taskbarIcon; }
        }

        /// <summary>
        /// Register this service instance.
        /// </summary>
        public void Initialize()
        {
            // Only the interface mapping is registered here.
            UnityContainer.RegisterInstance<ITrayIconService>(this);
        }

        public void AddContextMenuItem(Control menuItem)
        {
            _taskbarIcon.ContextMenu.Items.Add(menuItem);
        }

        public void RemoveContextMenuItem(Control menuItem)
        {
            _taskbarIcon.ContextMenu.Items.Remove(menuItem);
        }

        public void ResetContextMenu()
        {
            _taskbarIcon.ContextMenu.Items.Clear();
        }
    }
}
