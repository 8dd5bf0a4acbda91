/*
 * Text clipboard item treated as a postal address. It geocodes its text through a maps web service
 * configured in Settings and keeps the first display location it finds. Open launches a directions
 * URL built from the same text. Population and hashing come from the text item, so address and
 * text items with equal text hash alike.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using Microsoft.Maps.MapControl.WPF;
using DalveTro.Common.Azure;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Common.Properties;
using DalveTro.Common.Util;
using System.Xml;

namespace DalveTro.Common.Types.ClipboardTypes
{
    class ClipboardAddressDataItem : ClipboardTextDataItem
    {
        private Location _addressLocation;

        public override DalveTroContentType ContentType
        {
            get { return DalveTroContentType.Address; }
        }

        public Location AddressLocation
        {
            get
            {
                // Only a successful lookup is cached. A null result or a failure is retried on the
                // next read, and each retry makes another web request.
                if (_addressLocation != null)
                    return _addressLocation;

                try
                {
                    //remove the CR+LF and replace them with space, then escape the text for the URL
                    var url = String.Format(Settings.Default.MapsEndpoint, Uri.EscapeDataString(Text
                        .Replace("\r", " ")
                        .Replace("\n", " ")), Settings.Default.MapsCredentials);
                    var doc = Xml.Get(url);
                    if (doc == null)
                        return null;

                    var nsMgr = new XmlNamespaceManager(doc.NameTable);
                    nsMgr.AddNamespace("rest", "http://schemas.microsoft.com/search/local/ws/rest/v1");

                    var locations = doc.SelectNodes("//rest:Location", nsMgr);
                    if (locations == null || locations.Count == 0) return null;

                    // Takes the first Location element, then inside it the GeocodePoint whose
                    // UsageType is 'Display', and reads that point's Latitude and Longitude. Any
                    // missing step returns null.
                    var bValue = locations[0].SelectNodes(".//rest:GeocodePoint/rest:UsageType[.='Display']/parent::node()", nsMgr);
                    if (bValue == null || bValue.Count == 0) return null;

                    var latNode = bValue[0].SelectSingleNode(".//rest:Latitude", nsMgr);
                    var lonNode = bValue[0].SelectSingleNode(".//rest:Longitude", nsMgr);

                    if (latNode == null || lonNode == null) return null;

                    // Coordinates are parsed with the invariant culture, so a '.' decimal
                    // separator is read correctly on any locale.
                    return _addressLocation = new Location(double.Parse(latNode.InnerText, CultureInfo.InvariantCulture), double.Parse(lonNode.InnerText, CultureInfo.InvariantCulture));
                }
                catch (WebException ex)
                {
                    ExceptionLogger.Write("Maps lookup failed, credentials possibly invalid", ex);
                }

                return null;
            }
        }
        public ClipboardAddressDataItem() : base() { }

        public ClipboardAddressDataItem(ClipboardDataResult dataItem)
            : base(dataItem)
        {
        }

        public ClipboardAddressDataItem(ClipboardDataItem clipboardDataItem)
            : base(clipboardDataItem)
        {
        }

        /// <summary>
        /// Logs the action before launching. The raw text is URL-escaped into the directions
        /// template from Settings and opened through the shell's default handler.
        /// </summary>
        public override void Open(ActionSource actionSource)
        {
            InstrumentationService.LogAction(new UserActionEventData(UserAction.OpenInMap, ItemId, ContentType, actionSource));

            var url = string.Format(Settings.Default.BingMapsGetDirectionsURL, Uri.EscapeDataString(Text));
            Process.Start(url);
        }
    }
}
