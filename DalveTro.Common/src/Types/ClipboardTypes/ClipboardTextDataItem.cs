/*
 * Plain-text clipboard item. Populate reads Unicode text when the data object offers it and ANSI
 * text otherwise, and succeeds only if non-empty text was found. The content hash is the MD5 of
 * the text's UTF-8 bytes, written as hex.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using DalveTro.Common.Azure;

namespace DalveTro.Common.Types.ClipboardTypes
{
    class ClipboardTextDataItem : ClipboardDataItem
    {
        public override DalveTroContentType ContentType
        {
            get { return DalveTroContentType.Text; }
        }

        public ClipboardTextDataItem() : base() { }

        public ClipboardTextDataItem(ClipboardDataResult dataItem)
            : base(dataItem)
        {
        }

        public ClipboardTextDataItem(ClipboardDataItem clipboardDataItem)
            : base(clipboardDataItem)
        {

        }


        public override bool Populate(ApplicationInfo sourceApplicationInfo, IDataObject dataObject)
        {
            base.Populate(sourceApplicationInfo, dataObject);

            if (dataObject.GetDataPresent(DataFormats.UnicodeText))
                Text = dataObject.GetData(DataFormats.UnicodeText) as string;
            else
                Text = dataObject.GetData(DataFormats.Text) as string;

            return !string.IsNullOrEmpty(Text);
        }

        /// <summary>
        /// BitConverter.ToString gives dash-separated uppercase pairs such as '0C-CD'. Removing the
        /// dashes leaves a 32-character hex string for the 16-byte digest.
        /// </summary>
        protected override string CreateContentHash()
        {
            return BitConverter.ToString(MD5.Create().ComputeHash(new UTF8Encoding().GetBytes(Text))).Replace("-", String.Empty);
        }
    }
}
