/*
 * Base for clipboard history items. A subclass is filled in one of three ways: from a live
 * clipboard data object through Populate, from a service result, or by copying another item for a
 * recopy. The item then serves itself back to the clipboard as a read-only IDataObject. Unity
 * injects the dependencies as properties, so the logging and event members work only after the
 * container has built up the item. SendToClipboardAndNotify puts the item on the clipboard on the
 * UI dispatcher and publishes a notification whose pin and click actions publish further events.
 * Subclasses supply the content type and the hash.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Unity;
using DalveTro.Common.Azure;
using DalveTro.Common.Events;
using DalveTro.Common.Events.UI;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Common.Properties;
using DalveTro.Common.Services;
using DalveTro.Common.Util;
using DalveTro.Resources.Properties;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Win32;

namespace DalveTro.Common.Types.ClipboardTypes
{
    public abstract class ClipboardDataItem : BindableBase, IDataObject, IActionProvider
    {
        /// <summary>
        /// Filled lazily by ContentHash through CreateContentHash, or set directly from a service
        /// result.
        /// </summary>
        private string _contentHash;
        private bool _isPinned;

        private bool _isCurrentClipboardItem;




        /// <summary>
        /// Set by Unity property injection. It stays null on an item created with plain new, and
        /// every action that logs through it depends on it.
        /// </summary>
        [Dependency]
        public IInstrumentationService InstrumentationService { get; set; }

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        [Dependency]
        public IAzureDownloadService DownloadService { get; set; }



        /// <summary>
        /// Null when the item came from a service result that had no raw content.
        /// </summary>
        public ApplicationInfo SourceProcess { get; set; }

        public ClipboardOfficeFormatData OfficeFormat { get; set; }
        
        public DateTime Timestamp { get; set; }

        public string DeviceId { get; set; }

        public string DeviceName { get; set; }

        public string ItemId { get; set; }

        public string SourceApp { get; set; }

        public string Text { get; set; }

        public string SourceUrl { get; set; }

        /// <summary>
        /// A fresh GUID for each instance. Equals falls back to it when either item lacks an
        /// ItemId.
        /// </summary>
        public string LocalItemId { get; private set; }

        /// <summary>
        /// GetData returns this for the recopy clipboard format; the copy constructor sets it to
        /// true.
        /// </summary>
        public bool IsRecopy { get; set; }

        /// <summary>
        /// Unlike the plain auto-properties, IsPinned and IsCurrentClipboardItem raise
        /// PropertyChanged through SetProperty.
        /// </summary>
        public bool IsPinned
        {
            get { return _isPinned; }
            set { SetProperty(ref _isPinned, value); }
        }

        public bool IsCurrentClipboardItem
        {
            get { return _isCurrentClipboardItem; }
            set { SetProperty(ref _isCurrentClipboardItem, value); }
        }

        /// <summary>
        /// Null unless it is taken from a service result's metadata or from another item. The copy
        /// constructor shares the source's bag instance rather than cloning it.
        /// </summary>
        public ConcurrentBag<ClipboardMetadataProperty> Metadata { get; protected set; }

        /// <summary>
        /// A null or empty cached hash triggers CreateContentHash on each read, so an empty
        /// computed hash is never kept. A value assigned through the setter, such as the service's
        /// hash, is returned without computing.
        /// </summary>
        public string ContentHash
        {
            get
            {
                if (string.IsNullOrEmpty(_contentHash))
                    _contentHash = CreateContentHash();

                return _contentHash;
            }
            set { _contentHash = value; }
        }

        public abstract DalveTroContentType ContentType { get; }

        /// <summary>
        /// Stamps the current local time and this device's id. The other constructors chain here
        /// and then overwrite these values.
        /// </summary>
        protected ClipboardDataItem()
        {
            Timestamp = DateTime.Now;
            DeviceId = Settings.Default.DeviceId;
            IsPinned = false;
            LocalItemId = Guid.NewGuid().ToString();

        }

        /// <summary>
        /// Maps a service result. The office data, source application and source URL all come from
        /// RawContent and are null when it is absent.
        /// </summary>
        protected ClipboardDataItem(ClipboardDataResult clipboardDataResult): this()
        {
            ItemId = clipboardDataResult.ItemId;
            Text = clipboardDataResult.Content;
            Timestamp = clipboardDataResult.CreatedAt;
            OfficeFormat = clipboardDataResult.RawContent != null ? clipboardDataResult.RawContent.OfficeData : null;
            ContentHash = clipboardDataResult.ContentHash;
            DeviceId = clipboardDataResult.DeviceId;
            SourceApp = clipboardDataResult.SourceApp;
            SourceProcess = clipboardDataResult.RawContent != null ? clipboardDataResult.RawContent.SourceApplicationData : null;
            SourceUrl = clipboardDataResult.RawContent != null ? clipboardDataResult.RawContent.SourceUrl : null;
            IsPinned = clipboardDataResult.IsPinned;
            Metadata = clipboardDataResult.Metadata != null ? new ConcurrentBag<ClipboardMetadataProperty>(clipboardDataResult.Metadata.Properties) : null;
        }

        /// <summary>
        /// Copies every public property that both types share and that has a public setter.
        /// Properties are paired by metadata token, so only properties declared once in a common
        /// type, such as this base class, match up. A same-named property declared separately in
        /// each subclass has its own token and is skipped. LocalItemId has a private setter, so
        /// GetSetMethod returns null and the copy keeps its own new GUID.
        /// </summary>
        protected ClipboardDataItem(ClipboardDataItem clipboardDataItem): this()
        {
            var fromType = clipboardDataItem.GetType();
            var toType = GetType();
            var fromProperties = fromType.GetProperties();
            var toProperties = toType.GetProperties();
            var fromPropertiesTokens = fromProperties.Select(item => item.MetadataToken).ToList();

            var commonPropertyInfos = toProperties.Where(item => fromPropertiesTokens.Contains(item.MetadataToken));

            foreach (var propertyInfo in commonPropertyInfos.Where(propertyInfo => propertyInfo.GetSetMethod() != null))
            {
                propertyInfo.SetValue(this, propertyInfo.GetValue(clipboardDataItem, null), null);
            }

            // Metadata has a protected setter, so the reflection loop skips it and it is assigned
            // here directly.
            Metadata = clipboardDataItem.Metadata; 

            // The copy is marked as a recopy and given a new ItemId, which makes it distinct from
            // its source under Equals.
            IsRecopy = true;
            ItemId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Records the source application and captures any rich format and the HTML source URL. The
        /// base always returns true; subclasses decide whether the data object actually held their
        /// content.
        /// </summary>
        public virtual bool Populate(ApplicationInfo sourceApplicationInfo, IDataObject dataObject)
        {
            SourceProcess = sourceApplicationInfo;
            LoadClipboardOfficeFormatData(dataObject);
            SetUrlSource(dataObject);

            return true;
        }

        /// <summary>
        /// The office data is included only when it has a non-empty BlobUrl. Without one, the raw
        /// data carries just the source application and URL.
        /// </summary>
        public virtual RawData GetRawData()
        {
            var rawData = new RawData
            {
                SourceApplicationData = SourceProcess,
                SourceUrl = SourceUrl
            };


            if (OfficeFormat != null && !String.IsNullOrEmpty(OfficeFormat.BlobUrl))
            {
                rawData.OfficeData = OfficeFormat;
            }

            return rawData;
        }

        /// <summary>
        /// Items match by content hash, except that an image or file item never matches an item of
        /// a different type. Example: a text item and an address item with the same text match,
        /// because both hash the text. An image item and a text item never match, even if their
        /// hashes were equal.
        /// </summary>
        public bool ContentEquals(ClipboardDataItem dataItem)
        {
            //Checks if _dataItem is equal to curent item
            if (dataItem == null)
                return false;

            if ((ContentType == DalveTroContentType.Image
                 || dataItem.ContentType == DalveTroContentType.Image
                 || ContentType == DalveTroContentType.File
                 || dataItem.ContentType == DalveTroContentType.File)
                && ContentType != dataItem.ContentType)
                return false;


            return ContentHash == dataItem.ContentHash;
        }

        /// <summary>
        /// Reads the header of the HTML clipboard format and looks for 'SourceURL:' only in the
        /// text before the first '&lt;html&gt;' tag.
        /// </summary>
        private void SetUrlSource(IDataObject dataObject)
        {
            //gets the snag/copy url
            var htmlFormat = dataObject.GetData(DataFormats.Html) as string;
            if (String.IsNullOrEmpty(htmlFormat))
                return;

            var index = htmlFormat.IndexOf("<html>", StringComparison.InvariantCultureIgnoreCase);
            if (index == -1)
                return;

            var sourcePosition = htmlFormat.Substring(0, index).IndexOf("SourceURL:", StringComparison.InvariantCultureIgnoreCase);
            if (sourcePosition == -1)
                return;

            // Keeps the text after 'SourceURL:' up to the first carriage return. Example: a header
            // containing 'SourceURL:x\r\n' before '<html>' sets SourceUrl to 'x'.
            var sourceLines = htmlFormat.Substring(sourcePosition + "SourceURL:".Length, index - sourcePosition).Split('\r');
            if (sourceLines.Any())
                SourceUrl = sourceLines[0];
        }

        /// <summary>
        /// Picks the first format, in the data object's own order, that is listed in
        /// OfficeFormats.OfficeFormatStrings. A string payload is stored as UTF-8 bytes and a
        /// MemoryStream is copied out whole. Any other payload type leaves OfficeFormat unset.
        /// </summary>
        private void LoadClipboardOfficeFormatData(IDataObject dataObject)
        {
            var matchingOfficeFormat = dataObject.GetFormats().FirstOrDefault(OfficeFormats.OfficeFormatStrings.Contains);
            if (matchingOfficeFormat == null)
                return;

            var formatData = dataObject.GetData(matchingOfficeFormat);

            byte[] binaryData = null;
            if (formatData is string)
                binaryData = Encoding.UTF8.GetBytes(formatData as string);
            else if (formatData is MemoryStream)
            {
                var stream = formatData as MemoryStream;
                binaryData = stream.ToArray();
            }

            if (binaryData == null)
                return;

            OfficeFormat = new ClipboardOfficeFormatData
                {
                    Format = matchingOfficeFormat,
                    TypeLabel = OfficeFormats.OfficeFormatLabel[matchingOfficeFormat],
                    Data = binaryData
                };
        }

        /// <summary>
        /// Generates a label indicating what "rich" information might be available with the data item. 
        /// This label is typically displayed in the Paste Window.
        /// </summary>
        /// <returns>An appropriate string indicating the type of data item.</returns>
        public string GetTypeLabel()
        {
            // Falls back to the resource string named after ContentType when there is no
            // rich-format label. It also falls back for an image whose rich format is only HTML,
            // so that item is labelled by its content type rather than as HTML.
            if(OfficeFormat == null || string.IsNullOrEmpty(OfficeFormat.TypeLabel) || (ContentType == DalveTroContentType.Image && OfficeFormat.TypeLabel == Resources.Properties.Resources.OfficeFormatHTML))
                return Resources.Properties.Resources.ResourceManager.GetString(ContentType.ToString());

            return OfficeFormat.TypeLabel;
        }

        #region Implementation of IDataObject

        /// <summary>
        /// Format names are matched case-insensitively. Both text formats return Text. The rich
        /// format returns a new MemoryStream over its bytes on every call. The recopy format
        /// returns the IsRecopy bool, and the app's own format returns ItemId. Any other format
        /// gives null.
        /// </summary>
        public virtual object GetData(string format)
        {
            if (format.Equals(DataFormats.Text, StringComparison.InvariantCultureIgnoreCase)
                || format.Equals(DataFormats.UnicodeText, StringComparison.InvariantCultureIgnoreCase))
                return Text;

            if (OfficeFormat != null && format.Equals(OfficeFormat.Format, StringComparison.InvariantCultureIgnoreCase))
                return new MemoryStream(OfficeFormat.Data);

            if (format.Equals(Settings.Default.RecopyClipboardFormat, StringComparison.InvariantCultureIgnoreCase))
                return IsRecopy;

            if (format.Equals(Settings.Default.DalveTroClipboardFormat, StringComparison.InvariantCultureIgnoreCase))
                return ItemId;

            return null;
        }

        /// <summary>
        /// Returns Text only when the requested type can hold a string, such as string or object;
        /// otherwise it returns null.
        /// </summary>
        public virtual object GetData(Type format)
        {
            if (!format.IsAssignableFrom(typeof (string))) return null;
            
            return Text;
        }

        /// <summary>
        /// autoConvert is ignored here and in the other overloads that take it.
        /// </summary>
        public object GetData(string format, bool autoConvert)
        {
            return GetData(format);
        }

        /// <summary>
        /// Matches case-insensitively against the formats this item advertises.
        /// </summary>
        public virtual bool GetDataPresent(string format)
        {
            if (OfficeFormat != null && format.Equals(OfficeFormat.Format, StringComparison.InvariantCultureIgnoreCase))
                return true;

            var supportedFormats = GetFormats();
            return supportedFormats.Any(supportedFormat => format.Equals(supportedFormat, StringComparison.InvariantCultureIgnoreCase));

        }

        public virtual bool GetDataPresent(Type format)
        {
            return format.IsAssignableFrom(typeof(string));
        }


        public bool GetDataPresent(string format, bool autoConvert)
        {
            return GetDataPresent(format);
        }

        /// <summary>
        /// Advertises both text formats and the two app-specific formats from Settings, plus the
        /// rich format when one was captured. The method is virtual, so subclasses can change this
        /// list.
        /// </summary>
        public virtual String[] GetFormats()
        {
            var formats = new List<string>(2)
                {
                    DataFormats.UnicodeText, DataFormats.Text,
                    Settings.Default.DalveTroClipboardFormat,
                    Settings.Default.RecopyClipboardFormat
                };

            if (OfficeFormat != null)
                formats.Add(OfficeFormat.Format);

            return formats.ToArray();
        }

        public String[] GetFormats(bool autoConvert)
        {
            return GetFormats();
        }

        /// <summary>
        /// As an IDataObject the item is read-only, and every SetData overload throws
        /// NotSupportedException.
        /// </summary>
        public void SetData(Object data)
        {
            throw new NotSupportedException();
        }

        public void SetData(String format, Object data)
        {
            throw new NotSupportedException();
        }

        public void SetData(Type format, Object data) {
            throw new NotSupportedException();
        }

        public void SetData(String format, Object data, bool autoConvert)
        {
            throw new NotSupportedException();
        }
        #endregion

        /// <summary>
        /// The item goes on the clipboard only when it is a recopy or came from another device. The
        /// clipboard call runs synchronously on the application dispatcher because WPF's clipboard
        /// needs the UI thread. Text items and recopies then return without a notification.
        /// </summary>
        public void SendToClipboardAndNotify(bool isRecopy = false)
        {
            // A null DeviceId compares unequal here, so such an item is treated as coming from
            // another device.
            var fromCurrentDevice = Settings.Default.DeviceId.Equals(DeviceId, StringComparison.InvariantCultureIgnoreCase);

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (isRecopy || !fromCurrentDevice)
                    Clipboard.SetDataObject(this);
            });

            if (ContentType == DalveTroContentType.Text || isRecopy)
                return;

            // The message is chosen by origin, copied on this device versus received from a paired
            // device. The title embeds GetTypeLabel. Pinning is routed to PinFromNotification.
            EventAggregator.GetEvent<NotificationEvent>().Publish(new NotificationEventData
            {
                ContentId = ItemId,
                Message = fromCurrentDevice ? Resources.Properties.Resources.AvailableOnPairedDevices : Resources.Properties.Resources.FromAPairedDevice,
                NotificationType = NotificationType.IncomingContent,
                ShowPinCommand = true,
                Title = string.Format(Resources.Properties.Resources.Copied, GetTypeLabel()),
                ClickAction = () =>
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() => EventAggregator.GetEvent<LaunchLastShownWindowEvent>().Publish(this));
                },
                PinAction = PinFromNotification
            });

            
        }

        /// <summary>
        /// Compares identity rather than content. Two nulls are equal, and a null and a non-null
        /// item are not. When both items have a service ItemId, those ids are compared
        /// case-insensitively. Otherwise the per-instance LocalItemId decides, so two items without
        /// ItemIds are equal only if they are the same instance.
        /// </summary>
        public static bool Equals(ClipboardDataItem dataItem1, ClipboardDataItem dataItem2)
        {
            if (dataItem1 == null || dataItem2 == null)
            {
                return ReferenceEquals(dataItem1, dataItem2);
            }

            if (!string.IsNullOrEmpty(dataItem1.ItemId) && !string.IsNullOrEmpty(dataItem2.ItemId))
            {
                return string.Equals(dataItem1.ItemId, dataItem2.ItemId, StringComparison.InvariantCultureIgnoreCase);
            }

            return string.Equals(dataItem1.LocalItemId, dataItem2.LocalItemId, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Logs the pin and then publishes the pinned event carrying this item.
        /// </summary>
        private void PinFromNotification()
        {
            InstrumentationService.LogAction(new UserActionEventData(UserAction.PinItemFromTray, ItemId, ContentType, ActionSource.CustomAction));
            EventAggregator.GetEvent<Events.Clipboard.ClipboardDataItemPinnedEvent>().Publish(this);
        }

        protected abstract string CreateContentHash();

        #region Implementation of IActionProvider

        /// <summary>
        /// Writes Text to a fixed temp file and opens it with the shell's default handler. An empty
        /// Text or a failed write returns an empty path, which File.Exists rejects, so a warning
        /// box is shown instead.
        /// </summary>
        public virtual void Open(ActionSource actionSource)
        {
            var txtFilePath = SaveAsTextFile();
            if (!File.Exists(txtFilePath))
            {
                MessageBox.Show(Resources.Properties.Resources.FileRunErrorNotFound, Resources.Properties.Resources.FileRunErrorCaption, MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                return;
            }

            Process.Start(txtFilePath);
            InstrumentationService.LogAction(new UserActionEventData(UserAction.OpenInTextViewer, ItemId, ContentType, actionSource));
        }

        /// <summary>
        /// Sends Text with a resource subject and no recipient through MailToHelper.
        /// </summary>
        public virtual void Email(ActionSource actionSource)
        {
            MailToHelper.SendPlainMailMessage(string.Empty, Resources.Properties.Resources.SharedFromDalveTro, Text);
            InstrumentationService.LogAction(new UserActionEventData(UserAction.OpenInEmail, ItemId, ContentType, actionSource));
        }

        /// <summary>
        /// Writes the same temp file as Open, then lets the user copy it to a chosen location.
        /// </summary>
        public virtual void Save(ActionSource actionSource)
        {
            var txtFilePath = SaveAsTextFile();
            if (!File.Exists(txtFilePath))
            {
                MessageBox.Show(Resources.Properties.Resources.FileRunErrorNotFound, Resources.Properties.Resources.FileRunErrorCaption, MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                return;
            }

            OpenSaveAsDialog(txtFilePath);
            InstrumentationService.LogAction(new UserActionEventData(UserAction.Save, ItemId, ContentType, actionSource));
        }

        /// <summary>
        /// Copies the file already written to the chosen name, overwriting any file there; a
        /// cancelled dialog does nothing. FilterIndex is 1-based, so 2 preselects the second
        /// filter.
        /// </summary>
        protected void OpenSaveAsDialog(string filePath)
        {
            var saveFileName = Path.GetFileName(filePath);
            var saveFileDialog = new SaveFileDialog
                {
                    Filter = Resources.Properties.Resources.SaveAsDlgFilter,
                    FilterIndex = 2,
                    RestoreDirectory = true,
                    FileName = saveFileName,
                    Title = Resources.Properties.Resources.SaveDialogTitle
                };

            var result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                File.Copy(filePath, saveFileDialog.FileName, true);
            }
        }

        /// <summary>
        /// Every call writes to the same temp path, named by a resource string, and replaces
        /// whatever an earlier item left there.
        /// </summary>
        private string SaveAsTextFile()
        {
            if (String.IsNullOrEmpty(Text))
            {
                TraceLogger.Write("Attempt to save a blank text data item to file", false);
                return string.Empty;
            }

            var textFilePath = Path.Combine(Path.GetTempPath(), Resources.Properties.Resources.DefaultTextFileName);
            try
            {
                File.WriteAllText(textFilePath, Text);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Write("GetTxtFile encountered an exception", ex);
                return string.Empty;
            }

            return textFilePath;
        }
        #endregion
    }
}
