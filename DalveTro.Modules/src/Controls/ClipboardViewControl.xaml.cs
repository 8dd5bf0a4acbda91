/*
 * Hosts the clipboard item preview: an embedded map for addresses, a web browser for URLs, and a
 * pan-and-zoom image for pictures. XAML load and DataContextChanged events pick the preview from
 * the item's ContentType and call the matching Set*Preview or SetCurrentImage method. The image
 * path keeps one _currentImage, moving its mouse handlers and a fresh scale-plus-translate
 * transform group onto whichever image is current; the mouse, wheel and touch handlers change
 * those transforms and then clamp them. The browser path keeps the last navigated browser in
 * _activeBrowser so it can be blanked before another navigation or on unload.
 */
using System;
using ImageMetadata = DalveTro.Common.Azure.ImageMetadata;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Input.Manipulations;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Maps.MapControl.WPF.Core;
using Microsoft.Maps.MapControl.WPF.Design;
using DalveTro.Common;
using DalveTro.Common.Types.ClipboardTypes;
using DalveTro.Common.Util;
using DalveTro.Modules.ViewModels;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using DalveTro.Common.Azure;
using DalveTro.Common.Types;
using DalveTro.Common.Types.Instrumentation;
using SHDocVw;

namespace DalveTro.Modules.Controls
{
	/// <summary>
    /// Interaction logic for ClipboardViewControl.xaml
    /// </summary>
    public partial class ClipboardViewControl : UserControl
    {
        /// <summary>
        /// Supplies the InstrumentationService that the pan and zoom handlers log to, so those
        /// handlers need it set before the user touches an image.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = 
            DependencyProperty.Register("ViewModel", typeof(TileFeedViewModel), typeof(ClipboardViewControl));

        /// <summary>
        /// Width used as the basis for the page zoom: a browser this wide shows the page at the
        /// display's own scaling, and narrower browsers zoom out in proportion.
        /// </summary>
        private const double MaxBrowserWidth = 1100;
        /// <summary>
        /// Floor on the rendered width and height below which wheel zoom-out is refused.
        /// </summary>
        private const int MinImageSize = 60;

        private const string ImageInstrumentationCategory = "ImageManipulation";

        /// <summary>
        /// The image whose transforms and mouse handlers are live; SetCurrentImage replaces it and
        /// unhooks the previous one.
        /// </summary>
        private Image _currentImage;
        /// <summary>
        /// Translate X/Y captured at mouse-down, so a drag is applied from the start position
        /// rather than summed across moves.
        /// </summary>
        private Point _translateMatrixOrigin;
        /// <summary>
        /// Pointer position at mouse-down, measured in the image's parent, the same frame MouseMove
        /// measures in.
        /// </summary>
        private Point _mouseClickOrigin;
        /// <summary>
        /// Browser from the last successful Navigate call, kept so DisableOldBrowser can blank it.
        /// </summary>
        private WebBrowser _activeBrowser;

        public TileFeedViewModel ViewModel
        {
            get { return GetValue(ViewModelProperty) as TileFeedViewModel; }
            set { SetValue(ViewModelProperty, value); }
        }
	
        public ClipboardViewControl()
        {
            InitializeComponent();
        }

        /*
         * Maps stuff
         */
        public static CredentialsProvider MapsCredentials { get { return new ApplicationIdCredentialsProvider(DalveTro.Common.Properties.Settings.Default.MapsCredentials); } }

        /// <summary>
        /// The sender must be a Grid. Index 0 puts the map first among the grid's children, so
        /// children added later in XAML render on top of it.
        /// </summary>
        private void LoadEmbeddedMap(object sender, EventArgs e)
        {
            var map = new Map
            {
                CredentialsProvider = MapsCredentials,
                SupportedManipulations = Manipulations2D.TranslateX | Manipulations2D.TranslateY | Manipulations2D.Scale,
                ZoomLevel = 14,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            // The map gets its own DataContextChanged hook, so a reused map re-centres when the
            // item behind it changes.
            map.DataContextChanged += OnDataContextChanged;

            // insert map into control
            (sender as Grid).Children.Insert(0, map);

            // initialize map and location settings
            SetMapPreview(map);
        }

        private void LoadWebBrowser(object sender, EventArgs e)
        {
            SetWebPreview(sender);
        }

        /// <summary>
        /// The content type is read from the control's own DataContext, not from args.NewValue. The
        /// URL and image branches rely on SetWebPreview and SetCurrentImage to ignore a sender of
        /// the wrong type. The image branch passes metadata only when the new value is a
        /// ClipboardImageDataItem; otherwise it passes null, and the bitmap's own width is used.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var clipboardDataItem = DataContext as ClipboardDataItem;
            if (clipboardDataItem == null)
            {
                return;
            }

            if (clipboardDataItem.ContentType == DalveTroContentType.Address && sender is Map)
            {
                SetMapPreview(sender);
            }
            if (clipboardDataItem.ContentType == DalveTroContentType.Url)
            {
                SetWebPreview(sender);
            }
            if (clipboardDataItem.ContentType == DalveTroContentType.Image)
            {
                SetCurrentImage(sender, args.NewValue is ClipboardImageDataItem ? (args.NewValue as ClipboardImageDataItem).ImageMetadata : null);
            }
        }

        private void SetMapPreview(object sender)
        {
            var addressDataItem = DataContext as ClipboardAddressDataItem;
            var map = sender as Map;
            // Returns silently when the sender is not a Map or the item is not an address.
            if (map == null || addressDataItem == null)
            {
                return;
            }

            // The map stays hidden while no location is known, so an unresolved address never
            // shows a default view.
            map.Visibility = Visibility.Hidden;

            var addressLocation = addressDataItem.AddressLocation;
            if (addressLocation == null)
            {
                return;
            }

            // found a location - stop loading, prepare to display
            map.Visibility = Visibility.Visible;

            // credentials must be set before ZoomLevel or Center
            map.CredentialsProvider = MapsCredentials;
            map.ZoomLevel = 14;
            map.Center = addressLocation;

            // Add a pushpin at the found location
            var pushpin = new Pushpin { Location = map.Center };
            // Clearing first keeps exactly one pushpin after repeated data-context changes.
            map.Children.Clear();
            map.Children.Add(pushpin);
        }

        private void OnMapsTextboxDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var addressDataItem = DataContext as ClipboardAddressDataItem;
            var textbox = sender as TextBox;
            if (textbox == null || addressDataItem == null)
            {
                return;
            }

            // Unresolved addresses get the muted resource brushes; located ones get white text on
            // dim gray.
            if (addressDataItem.AddressLocation == null)
            {
                textbox.Foreground = FindResource("DarkDimGrayBrush") as SolidColorBrush;
                textbox.Background = FindResource("BrightGrayBrush") as SolidColorBrush;
            }
            else
            {
                textbox.Foreground = new BrushConverter().ConvertFromString("White") as SolidColorBrush;
                textbox.Background = new BrushConverter().ConvertFromString("DimGray") as SolidColorBrush;
            }
        }

        private void MapsTextboxLoaded(object sender, RoutedEventArgs e)
        {
            // Empty args are enough because the handler reads only the sender and DataContext.
            OnMapsTextboxDataContextChanged(sender, new DependencyPropertyChangedEventArgs());
        }

        /*
         * Web browser stuff
         */
        private void SetWebPreview(object sender)
        {
            // The previous browser is blanked even when this call then returns early, so a stale
            // page never keeps loading.
            DisableOldBrowser();

            var urlDataItem = DataContext as ClipboardUrlDataItem;
            var browser = sender as WebBrowser;
            if (browser == null || urlDataItem == null)
            {
                return;
            }

            // The browser stays hidden until Browser_OnNavigated fires and makes it visible.
            browser.Visibility = Visibility.Hidden;

            Uri url;
            // Only absolute URIs are accepted. On failure the failure panel is shown and the
            // loading panel hidden, both looked up by name in the browser's parent grid.
            if (!Uri.TryCreate(urlDataItem.Text, UriKind.Absolute, out url))
            {
                // invalid URL - fail out
                var grid = browser.Parent as Grid;
                if (grid == null)
                {
                    return;
                }
                var failedGrid = grid.FindName("BrowserLoadingFailedGrid") as Grid;
                if (failedGrid != null)
                {
                    failedGrid.Visibility = Visibility.Visible;
                }

                var loadingGrid = grid.FindName("BrowserLoadingGrid") as Grid;
                if (loadingGrid != null)
                {
                    loadingGrid.Visibility = Visibility.Hidden;
                }
                return;
            }

            // Hooked per navigation; the handler unhooks itself after the first Navigated event.
            browser.Navigated += Browser_OnNavigated;
            browser.Navigate(url);
            _activeBrowser = browser;
        }

        private void Browser_OnNavigated(object sender, NavigationEventArgs navigationEventArgs)
        {
            var browser = sender as WebBrowser;
            if (browser == null)
            {
                return;
            }

            DisableScriptErrorsOnWebPreview(browser);

            // unhide the preview
            browser.Visibility = Visibility.Visible;

            // find the device-independant-pixel multiplier for resizing, default to 1 if we can't determine the monitor
            var source = PresentationSource.FromVisual(Application.Current.MainWindow);
            // M11 is the horizontal DPI scale. At 120 DPI, for example, it is 1.25.
            double multiplier = 1; // default to 1
            if (source != null && source.CompositionTarget != null)
            {
                multiplier = source.CompositionTarget.TransformToDevice.M11;
            }

            // find the current zoom level
            var currentZoom = (int)(multiplier * 100);
            // Example at 1.25: currentZoom is 125 and the basis width is 1100 / 1.25 = 880. A
            // 440-wide browser gives 440 / 880 * 125 = 62. A 1000-wide browser gives 142, which
            // the next line caps at 125, so pages are never enlarged beyond the display scale.
            var newZoom = (int)((browser.ActualWidth / (MaxBrowserWidth / multiplier)) * currentZoom);

            SetZoomLevel(browser, newZoom > currentZoom ? currentZoom : newZoom);

            // unsubscribe
            browser.Navigated -= Browser_OnNavigated;
        }

        private void DisableScriptErrorsOnWebPreview(WebBrowser browser)
        {
            var webBrowser2 = GetIWebBrowser2(browser);
            if (webBrowser2 == null)
            {
                return;
            }
            // Silent is set late-bound through reflection, which suppresses script error dialogs
            // in the preview.
            webBrowser2.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, webBrowser2, new object[] { true });
        }

        private void SetZoomLevel(WebBrowser browser, int amount)
        {
            var webBrowser2 = GetIWebBrowser2(browser);
            if (webBrowser2 == null)
            {
                return;
            }
            // OLECMDID_OPTICAL_ZOOM takes the zoom as a percentage boxed in an object, passed by
            // reference.
            object zoom = amount;
            object output = IntPtr.Zero;
            webBrowser2.ExecWB(OLECMDID.OLECMDID_OPTICAL_ZOOM, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref zoom, ref output);
        }

        private IWebBrowser2 GetIWebBrowser2(WebBrowser browser)
        {
            // Reads the WPF WebBrowser's non-public ActiveX field by reflection. Returns null if
            // the field is absent or does not hold an IWebBrowser2, and the callers then do
            // nothing.
            var axIWebBrowser2 = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (axIWebBrowser2 == null)
            {
                return null;
            }
            return axIWebBrowser2.GetValue(browser) as IWebBrowser2;
        }

        /*
         * Image stuff
         */
        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
            SetCurrentImage(sender);
        }

        private void SetCurrentImage(object sender, ImageMetadata newDims = null) // Necessary to keep track of the current image so that the events don't get confused if it changes before
        {
            if (_currentImage != null)
            {
                _currentImage.MouseWheel -= Image_MouseWheel;
                _currentImage.MouseLeftButtonDown -= Image_MouseLeftButtonDown;
                _currentImage.MouseLeftButtonUp -= Image_MouseLeftButtonUp;
                _currentImage.MouseMove -= Image_MouseMove;
            }
            _currentImage = sender as Image;
            if (_currentImage == null)
            {
                return;
            }
            // Each call builds a new transform group, which resets pan and zoom; a double-click
            // relies on this to restore the image.
            var transforms = new TransformGroup();
            var scale = new ScaleTransform();
            transforms.Children.Add(scale);
            var translate = new TranslateTransform();
            transforms.Children.Add(translate);

            _currentImage.RenderTransform = transforms;
            // Centre origin makes scaling grow and shrink around the image's middle.
            _currentImage.RenderTransformOrigin = new Point(0.5, 0.5);

            _currentImage.MouseWheel += Image_MouseWheel;
            _currentImage.MouseLeftButtonDown += Image_MouseLeftButtonDown;
            _currentImage.MouseLeftButtonUp += Image_MouseLeftButtonUp;
            _currentImage.MouseMove += Image_MouseMove;

            // Clamps the initial scale against the known width: the metadata width if given,
            // otherwise the bitmap width.
            LimitImageScale(newDims);
        }

        private void LimitImageScale(ImageMetadata newDims = null)
        {
            if (_currentImage == null || !(_currentImage.Source is BitmapSource))
            {
                return;
            }

            // Looks the transforms up by type, which depends on the group built in
            // SetCurrentImage.
            var scale = (ScaleTransform) ((TransformGroup)_currentImage.RenderTransform).Children.First(tr => tr is ScaleTransform);
            var currImage = _currentImage.Source as BitmapSource;

            var currWidth = newDims == null ? currImage.Width : newDims.Width;

            // Stops magnification past the native width. Example: ActualWidth 400 at ScaleX 2
            // renders 800; against a 600 width, both axes reset to 600 / 400 = 1.5.
            if (_currentImage.ActualWidth * scale.ScaleX > currWidth)
            {
                double newScale = currWidth / _currentImage.ActualWidth;
                scale.ScaleX = newScale;
                scale.ScaleY = newScale;
            }
        }

        private void LimitImageTranslate()
        {
            var translate = (TranslateTransform) ((TransformGroup) _currentImage.RenderTransform).Children.First(tr => tr is TranslateTransform);
            if (!(_currentImage != null && _currentImage.Parent is FrameworkElement && (_currentImage.Parent as FrameworkElement).Parent is FrameworkElement))
            {
                TraceLogger.Write("Could not find appropriate Image Manipulation container grid");
                return;
            }

            // The clamp box is the image's grandparent, not the control.
            var grid = (_currentImage.Parent as FrameworkElement).Parent as FrameworkElement;
            if (grid == null)
            {
                throw new NullReferenceException("Could not find Image pan/zoom control's parent");
            }
            
            // Keeps the offset within half the container on each axis. Example: an 800-wide
            // container with X = -500 becomes -400.
            if (Math.Abs(translate.X) > grid.ActualWidth / 2)
            {
                translate.X = grid.ActualWidth / 2 * Math.Sign(translate.X);
            }

            if (Math.Abs(translate.Y) > grid.ActualHeight / 2)
            {
                translate.Y = grid.ActualHeight / 2 * Math.Sign(translate.Y);
            }
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _currentImage.ReleaseMouseCapture();
        }

        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            if (_currentImage == null || !_currentImage.IsMouseCaptured || !(sender is FrameworkElement)) return;

            var translate = (TranslateTransform) (((TransformGroup) _currentImage.RenderTransform).Children.First(tr => tr is TranslateTransform));
            // Offset is the origin minus the current point, so subtracting it adds the pointer
            // movement. A drag from (100,100) to (130,90) moves the image by +30, -10.
            var offset = _mouseClickOrigin - e.GetPosition(((sender as FrameworkElement).Parent as FrameworkElement));

            translate.X = _translateMatrixOrigin.X - offset.X;
            translate.Y = _translateMatrixOrigin.Y - offset.Y;

            LimitImageTranslate();

            // Logs once for every mouse move during a drag.
            ViewModel.InstrumentationService.LogAction(new UserActionEventData("MousePan", ImageInstrumentationCategory, string.Empty, DalveTroContentType.Image, false));
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_currentImage == null || !(sender is FrameworkElement)) return;
            // A double-click rebuilds the transforms through SetCurrentImage, resetting pan and
            // zoom instead of starting a drag.
            if (e.ClickCount >= 2)
            {
                SetCurrentImage(sender);
                return;
            }

            // Capturing the mouse is what MouseMove checks to tell a drag apart from hovering, and
            // keeps moves arriving outside the image.
            _currentImage.CaptureMouse();
            var translate = (TranslateTransform)(((TransformGroup)_currentImage.RenderTransform).Children.First(tr => tr is TranslateTransform));
            _mouseClickOrigin = e.GetPosition(((sender as FrameworkElement).Parent as FrameworkElement));
            _translateMatrixOrigin = new Point(translate.X, translate.Y);
        }

        private void Image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_currentImage == null) return;

            var scale = (ScaleTransform) (((TransformGroup) _currentImage.RenderTransform).Children.First(tr => tr is ScaleTransform));
            var newWidth = _currentImage.ActualWidth * scale.ScaleX;
            var newHeight = _currentImage.ActualHeight * scale.ScaleY;
            // Zoom-in is always allowed, and LimitImageScale then caps it. Zoom-out stops once
            // either side is 60 or less; for example, width 64 goes to 57.6 and the next shrink is
            // refused.
            if ((newWidth > MinImageSize && newHeight > MinImageSize) || e.Delta > 0)
            {
                // Each wheel notch scales by 10% in its direction, whatever the size of the delta.
                var multiplier = e.Delta > 0 ? 1.1 : 0.9;
                scale.ScaleX *= multiplier;
                scale.ScaleY *= multiplier;
            }
            LimitImageScale();
            
            ViewModel.InstrumentationService.LogAction(new UserActionEventData("ScrollZoom", ImageInstrumentationCategory, string.Empty, DalveTroContentType.Image, false));
        }

        protected override void OnManipulationStarting(ManipulationStartingEventArgs args)
        {
            // Sets this control as the coordinate frame for touch deltas and marks the event
            // handled.
            args.ManipulationContainer = this;
            args.Handled = true;
            base.OnManipulationStarting(args);
        }

        protected override void OnManipulationDelta(ManipulationDeltaEventArgs args)
        {
            // from http://msdn.microsoft.com/en-us/library/ff967476.aspx

            var delta = args.DeltaManipulation;
            if (_currentImage == null)
            {
                return;
            }

            var translate = (TranslateTransform) (((TransformGroup) _currentImage.RenderTransform).Children.First(tr => tr is TranslateTransform));
            translate.X += delta.Translation.X;
            translate.Y += delta.Translation.Y;

            // Touch may scale X and Y unequally. Only the scale cap resets both axes to one value.
            var scale = (ScaleTransform) (((TransformGroup) _currentImage.RenderTransform).Children.First(tr => tr is ScaleTransform));
            scale.ScaleX *= delta.Scale.X;
            scale.ScaleY *= delta.Scale.Y;

            // Scale is clamped before the translate, then the translate is kept within the
            // container.
            LimitImageScale();
            LimitImageTranslate();

            args.Handled = true;
            base.OnManipulationDelta(args);

            ViewModel.InstrumentationService.LogAction(new UserActionEventData("TouchPanAndZoom", ImageInstrumentationCategory, string.Empty, DalveTroContentType.Image, false));
        }

        /*
         * Browser cleanup
         */
        private void DisableOldBrowser()
        {
            // Navigating to about:blank stops the old page. Clearing the field makes repeated
            // calls harmless.
            if (_activeBrowser != null)
            {
                _activeBrowser.Navigate("about:blank");
                _activeBrowser = null;
            }
        }

        private void Browser_OnUnloaded(object sender, RoutedEventArgs e)
        {
            DisableOldBrowser();
        }
    }
}
