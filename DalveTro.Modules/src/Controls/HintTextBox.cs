/*
 * A TextBox with an extra bindable HintText string, null by default, for templates or styles to
 * display.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalveTro.Modules.Controls
{
    public class HintTextBox : TextBox
    {
        /// <summary>
        /// Registered on HintTextBox, so a style can bind to it through TemplatedParent.
        /// </summary>
        public static readonly DependencyProperty HintTextProperty =
            DependencyProperty.Register("HintText", typeof(string), typeof(HintTextBox), new FrameworkPropertyMetadata(null));

        public string HintText
        {
            get { return GetValue(HintTextProperty) as string; }
            set { SetValue(HintTextProperty, value); }
        }
    }
}
