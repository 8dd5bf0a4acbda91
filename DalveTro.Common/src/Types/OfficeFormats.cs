/*
 * Names the Office clipboard format strings the program supports. It keeps a list of them and a
 * map from each to a display label from resources, where several shape formats share one label. It
 * also holds two logging category names and a settable RenderOfficeFormatId.
 */
using System.Collections.Generic;
using DalveTro.Resources.Properties;

namespace DalveTro.Common.Types
{
    using Resources = DalveTro.Resources.Properties.Resources;
    internal class OfficeFormats
    {
        public const string PPTFormat = "PowerPoint 14.0 Slides Package";
        public const string GVMLFormat = "Art::GVML ClipFormat";
        public const string OfficeShapeFormat = "Office Drawing Shape Format";
        public const string VisioFormat = "Visio 15.0 Shapes";
        public const string HTMLFormat = "HTML Format";
        public const string RTFFormat = "Rich Text Format";
        /// <summary>
        /// Static and settable, so one value is shared across the process; it stays zero until
        /// something assigns it.
        /// </summary>
        public static uint RenderOfficeFormatId { get; set; }

        public static readonly string LogUserActionCopyCategory = "OfficeFormat.Copy";
        public static readonly string LogUserRenderClipboardCategory = "OfficeFormat.RenderOfficeClipboardData";

        /// <summary>
        /// List of supported MS Office Clipboard Format Strings
        /// </summary>
        public static readonly List<string> OfficeFormatStrings = new List<string>()
        {
            PPTFormat,
            GVMLFormat,
            OfficeShapeFormat,
            VisioFormat,
            HTMLFormat,
            RTFFormat
        };

        /// <summary>
        /// Keys match OfficeFormatStrings one for one. Looking up any other format with the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<string, string> OfficeFormatLabel = new Dictionary<string, string>()
        {
            {PPTFormat,     Resources.OfficeFormatSlideLabel},
            {GVMLFormat,    Resources.OfficeFormatShapeLabel},
            {OfficeShapeFormat, Resources.OfficeFormatShapeLabel},
            {VisioFormat,   Resources.OfficeFormatShapeLabel},
            {HTMLFormat,    Resources.OfficeFormatHTML},
            {RTFFormat,     Resources.OfficeFormatRTF}
        };
    }
}
