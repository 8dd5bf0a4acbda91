// Plain stand-in for Hardcodet WPF NotifyIcon. The shell's notification-area icon is not rebuilt: the TaskbarIcon
// keeps its commands, icon, tooltip and menu, and shows custom balloons in a popup at the corner of the work area.
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement
    {
        private Popup _balloon;
        private DispatcherTimer _balloonTimer;

        public ICommand LeftClickCommand { get; set; }

        public ICommand DoubleClickCommand { get; set; }

        public ImageSource IconSource { get; set; }

        public string ToolTipText { get; set; }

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
                _balloonTimer = new DispatcherTimer { Interval = System.TimeSpan.FromMilliseconds(timeout.Value) };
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
