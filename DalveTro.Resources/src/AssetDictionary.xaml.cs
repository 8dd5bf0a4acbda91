/*
 * Loads a WPF resource dictionary from its XAML and keeps one shared instance in a static field.
 */
using System.Windows;

namespace DalveTro.Resources
{
	/// <summary>
	/// Interaction logic for AssetDictionary.xaml
	/// </summary>
	public partial class AssetDictionary : ResourceDictionary
	{
		public AssetDictionary()
		{
			InitializeComponent();
		}
	}

    public static class StaticAssetDictionary
    {
        /// <summary>
        /// Created during type initialization, so every caller reads the same dictionary.
        /// </summary>
        public static readonly AssetDictionary Dictionary = new AssetDictionary();
    }
}
