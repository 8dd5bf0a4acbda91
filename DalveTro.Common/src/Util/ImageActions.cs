using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace DalveTro.Common.Util
{
    /// <summary>
    /// Opens an image in the default viewer, or saves it where the user chooses.
    /// </summary>
    public static class ImageActions
    {
        public static void OpenImage(BitmapImage image)
        {
            if (image == null)
                return;
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            try
            {
                File.WriteAllBytes(path, image.ToByteArray());
                Process.Start(path);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Write("Unable to open the image", ex);
            }
        }

        public static void SaveImage(System.Drawing.Image image)
        {
            var dialog = new SaveFileDialog
            {
                Filter = Resources.Properties.Resources.SaveImageDialogFilter,
                RestoreDirectory = true,
                Title = Resources.Properties.Resources.SaveDialogTitle
            };
            if (dialog.ShowDialog() != true)
                return;

            var extension = Path.GetExtension(dialog.FileName).ToLowerInvariant();
            var format = extension == ".jpg" || extension == ".jpeg" ? ImageFormat.Jpeg : extension == ".bmp" ? ImageFormat.Bmp : ImageFormat.Png;
            image.Save(dialog.FileName, format);
        }
    }
}
