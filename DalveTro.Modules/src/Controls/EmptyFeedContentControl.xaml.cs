/*
 * Code-behind for the placeholder shown when a feed is empty. It only declares bindable properties
 * for header, highlighted and trailing text, an image, and an Invert flag, leaving their use to
 * the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalveTro.Modules.Controls
{
	/// <summary>
	/// Interaction logic for EmptyFeedContentControl.xaml
	/// </summary>
	public partial class EmptyFeedContentControl : UserControl
	{
		/// <summary>
		/// The text properties and Image default to null, so the getters return null until bound or
		/// set.
		/// </summary>
		public static readonly DependencyProperty HeaderTextProperty =
			DependencyProperty.Register("HeaderText", typeof(string), typeof(EmptyFeedContentControl), new PropertyMetadata(null));

		public static readonly DependencyProperty HighlightTextProperty = 
			DependencyProperty.Register("HighlightText", typeof(string), typeof(EmptyFeedContentControl), new PropertyMetadata(null));

		public static readonly DependencyProperty TrailingTextProperty = 
			DependencyProperty.Register("TrailingText", typeof(string), typeof(EmptyFeedContentControl), new PropertyMetadata(null));

		public static readonly DependencyProperty ImageProperty = 
			DependencyProperty.Register("Image", typeof(ImageSource), typeof(EmptyFeedContentControl), new PropertyMetadata(null));

        /// <summary>
        /// A bool default of false keeps the hard cast in the getter from ever seeing null.
        /// </summary>
        public static readonly DependencyProperty InvertProperty =
			DependencyProperty.Register("Invert", typeof(bool), typeof(EmptyFeedContentControl), new PropertyMetadata(false));
		
        public string HeaderText 
		{
			get{ return (string) GetValue(HeaderTextProperty); }
			set { SetValue(HeaderTextProperty, value); }
		}

		public string HighlightText 
		{
			get { return (string) GetValue(HighlightTextProperty);  }
			set { SetValue (HighlightTextProperty, value); }
		}

		public string TrailingText
		{
			get { return (string)GetValue(TrailingTextProperty); }
			set { SetValue(TrailingTextProperty, value); }
		}

		/// <summary>
		/// Uses an as-cast, so a value that is not an ImageSource reads back as null instead of
		/// throwing.
		/// </summary>
		public ImageSource Image
		{
			get { return this.GetValue(ImageProperty) as ImageSource;  }
			set { SetValue(ImageProperty, value); }
		}

        public bool Invert
        {
            get { return (bool)GetValue(InvertProperty); }
            set { SetValue(InvertProperty, value); }
        }

        public EmptyFeedContentControl()
		{
			this.InitializeComponent();
		}
	}
}
