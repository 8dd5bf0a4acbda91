/*
 * Code-behind for a small metadata display control that exposes one bindable Text property.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DalveTro.Modules.Controls
{
    public partial class DetailsViewMetadataControl : UserControl
    {
        /// <summary>
        /// Defaults to String.Empty, so the getter returns an empty string, not null, until a value
        /// is set.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(DetailsViewMetadataControl), new FrameworkPropertyMetadata(String.Empty));

        public string Text
        {
            get { return GetValue(TextProperty) as string; }
            set { SetValue(TextProperty, value); }
        }

        public DetailsViewMetadataControl()
        {
            InitializeComponent();
        }
    }
}
