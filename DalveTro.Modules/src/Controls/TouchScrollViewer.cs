using System.Windows.Controls;

namespace DalveTro.Modules.Controls
{
    /// <summary>
    /// A scroll viewer that also scrolls its content vertically by touch.
    /// </summary>
    public class TouchScrollViewer : ScrollViewer
    {
        public TouchScrollViewer()
        {
            PanningMode = PanningMode.VerticalOnly;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
    }
}
