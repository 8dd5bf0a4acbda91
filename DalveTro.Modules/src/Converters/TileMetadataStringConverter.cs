/*
 * Builds the caption under a tile: the device name, then the source app, falling back to the
 * source process's display name, each formatted through UIMetadataDividerFormat, followed by the
 * timestamp. A "timeonly" parameter, matched case-insensitively, drops the source parts. Non-clip
 * input yields an empty string.
 */
using System;
using DalveTro.Common.Types.ClipboardTypes;
using System.Globalization;
using System.Windows.Data;
using System.Text;

namespace DalveTro.Modules.Converters
{
    using DalveTro.Resources.Properties;

    class TileMetadataStringConverter :  IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var clip = value as ClipboardDataItem;
            if (clip == null) return string.Empty;

            var metadataStringBuilder = new StringBuilder();
            if(!(parameter is string) || !(parameter as string).Equals("timeonly", StringComparison.InvariantCultureIgnoreCase))
            {
                if(!string.IsNullOrEmpty(clip.DeviceName))
                {
                    metadataStringBuilder.AppendFormat(Resources.UIMetadataDividerFormat, clip.DeviceName);
                }

                if(!string.IsNullOrEmpty(clip.SourceApp))
                {
                    metadataStringBuilder.AppendFormat(Resources.UIMetadataDividerFormat, clip.SourceApp);
                }
                else if(clip.SourceProcess != null && !string.IsNullOrEmpty(clip.SourceProcess.DisplayName))
                {
                    metadataStringBuilder.AppendFormat(Resources.UIMetadataDividerFormat, clip.SourceProcess.DisplayName);
                }
            }

            // The windows are rolling 24-hour spans counted back from now, not calendar days. A
            // clip from 23:00 yesterday viewed at 10:00 today shows only its time, while one from
            // 09:00 yesterday shows the yesterday format.
            if (clip.Timestamp > DateTime.Now.AddDays(-1))
            {
                metadataStringBuilder.Append(clip.Timestamp.ToShortTimeString());
            }
            else if (clip.Timestamp > DateTime.Now.AddDays(-2))
            {
                metadataStringBuilder.AppendFormat(Resources.UIMetadataTimeFormat, Resources.Yesterday, clip.Timestamp.ToShortTimeString());
            }
            else
            {
                // Older clips show month and day. This and ToShortTimeString use the current
                // thread culture rather than the culture argument.
                metadataStringBuilder.AppendFormat(Resources.UIMetadataTimeFormat, clip.Timestamp.ToString("MMM d"),
                                                    clip.Timestamp.ToShortTimeString());
            }

            return metadataStringBuilder.ToString();
        }

          public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
          {
              throw new NotImplementedException();
          }
    }
}
