// Stand-in for Hardcodet WPF NotifyIcon, on the notification-area icon of Windows Forms: the TaskbarIcon shows its
// icon and tooltip from its creation until the application shuts down, runs its left-click and double-click commands,
// opens its WPF context menu at the mouse on a right click, and shows custom balloons in a popup at the corner of the
// work area. Only the members DalveTro uses.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Forms = System.Windows.Forms;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement
    {
        private readonly Forms.NotifyIcon _notifyIcon = new Forms.NotifyIcon();
        private ImageSource _iconSource;
        private Popup _balloon;
        private DispatcherTimer _balloonTimer;

        public TaskbarIcon()
        {
            _notifyIcon.MouseClick += (s, e) =>
            {
                if (e.Button == Forms.MouseButtons.Left)
                    Run(LeftClickCommand);
                else if (e.Button == Forms.MouseButtons.Right)
                    ShowContextMenu();
            };
            _notifyIcon.MouseDoubleClick += (s, e) =>
            {
                if (e.Button == Forms.MouseButtons.Left)
                    Run(DoubleClickCommand);
            };
            // Disposed when the application shuts down, so that no dead icon stays in the notification area.
            Dispatcher.ShutdownStarted += (s, e) => _notifyIcon.Dispose();
            _notifyIcon.Visible = true;
        }

        public ICommand LeftClickCommand { get; set; }

        public ICommand DoubleClickCommand { get; set; }

        public ImageSource IconSource
        {
            get { return _iconSource; }
            set
            {
                _iconSource = value;
                _notifyIcon.Icon = ToIcon(value as BitmapSource);
            }
        }

        public string ToolTipText
        {
            get { return _notifyIcon.Text; }
            set { _notifyIcon.Text = value; }
        }

        public void ShowCustomBalloon(UIElement balloon, PopupAnimation animation, int? timeout)
        {
            CloseBalloon();
            _balloon = new Popup
            {
                Child = balloon,
                PopupAnimation = animation,
                AllowsTransparency = true,
                StaysOpen = true,
                Placement = PlacementMode.AbsolutePoint,
                HorizontalOffset = SystemParameters.WorkArea.Right,
                VerticalOffset = SystemParameters.WorkArea.Bottom
            };
            _balloon.IsOpen = true;
            if (timeout.HasValue)
            {
                _balloonTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(timeout.Value) };
                _balloonTimer.Tick += (s, e) => CloseBalloon();
                _balloonTimer.Start();
            }
        }

        public void CloseBalloon()
        {
            if (_balloonTimer != null)
            {
                _balloonTimer.Stop();
                _balloonTimer = null;
            }
            if (_balloon != null)
            {
                _balloon.IsOpen = false;
                _balloon.Child = null;
                _balloon = null;
            }
        }

        private static void Run(ICommand command)
        {
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }

        private void ShowContextMenu()
        {
            ContextMenu.Placement = PlacementMode.MousePoint;
            ContextMenu.IsOpen = true;
            // The menu's window comes to the foreground, so that a click anywhere else closes the menu.
            var source = PresentationSource.FromVisual(ContextMenu) as HwndSource;
            if (source != null)
                SetForegroundWindow(source.Handle);
        }

        private static System.Drawing.Icon ToIcon(BitmapSource source)
        {
            if (source == null)
                return null;
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                using (var bitmap = new System.Drawing.Bitmap(stream))
                    return System.Drawing.Icon.FromHandle(bitmap.GetHicon());
            }
        }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}

namespace Hardcodet.Wpf.TaskbarNotification.Interop
{
    /// <summary>Finds the screen edge of the taskbar from the part of the screen that the work area leaves out.</summary>
    public class AppBarInfo
    {
        public enum ScreenEdge
        {
            Undefined = -1,
            Left = 0,
            Top = 1,
            Right = 2,
            Bottom = 3
        }

        public ScreenEdge Edge { get; private set; }

        public void GetSystemTaskBarPosition()
        {
            var work = SystemParameters.WorkArea;
            if (work.Top > 0)
                Edge = ScreenEdge.Top;
            else if (work.Left > 0)
                Edge = ScreenEdge.Left;
            else if (work.Bottom < SystemParameters.PrimaryScreenHeight)
                Edge = ScreenEdge.Bottom;
            else if (work.Right < SystemParameters.PrimaryScreenWidth)
                Edge = ScreenEdge.Right;
            else
                Edge = ScreenEdge.Undefined;
        }
    }
}
