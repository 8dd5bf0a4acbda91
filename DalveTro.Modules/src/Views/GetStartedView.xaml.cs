using System.Windows.Controls;
using DalveTro.Common;
using DalveTro.Modules.ViewModels;

namespace DalveTro.Modules.Views
{
    /// <summary>
    /// Interaction logic for GetStartedView.xaml.
    /// </summary>
    public partial class GetStartedView : UserControl
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref = "GetStartedView" /> class.
        /// </summary>
        /// <param name="viewmodel">The view model to set for this view's <see cref="System.Windows.FrameworkElement.DataContext" />.</param>
        public GetStartedView(GetStartedViewModel viewmodel)
        {
            // InitializeComponent builds the XAML elements before the DataContext is set, so the
            // bindings resolve against this view model.
            InitializeComponent();
            DataContext = viewmodel;
        }
    }
}
