// Plain stand-in for the Bing Maps WPF control. A map renderer is not rebuilt: the Map is an empty panel that
// keeps its center, zoom level and pushpins, so that DalveTro's address preview runs.
using System.Windows.Controls;
using System.Windows.Input.Manipulations;

namespace Microsoft.Maps.MapControl.WPF
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
        }
    }

    public abstract class CredentialsProvider
    {
    }

    public class ApplicationIdCredentialsProvider : CredentialsProvider
    {
        public ApplicationIdCredentialsProvider(string applicationId)
        {
        }
    }

    public class Map : Grid
    {
        public CredentialsProvider CredentialsProvider { get; set; }

        public Manipulations2D SupportedManipulations { get; set; }

        public double ZoomLevel { get; set; }

        public Location Center { get; set; }
    }

    public class Pushpin : ContentControl
    {
        public Location Location { get; set; }
    }
}
