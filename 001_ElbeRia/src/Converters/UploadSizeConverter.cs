/*
 * Sums the sizes of a list of upload files and hands the total to ByteSizeConverter for display;
 * the binding is one-way.
 */
#pragma warning disable 1591

namespace Converters
{
    using System.Windows.Data;

    /// <summary>
    /// Converts all upload files in the item source to a string consisting
    /// of the combined size of the files in a readable format.
    /// </summary>
    [ValueConversion(typeof(System.Collections.ObjectModel.ObservableCollection<ElbeRia.Data.UploadFile>), typeof(long))]
    internal sealed class UploadSizeConverter
    : IValueConverter
    {
        public UploadSizeConverter()
        {
        }
        
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null value or another type leaves files null, so the foreach throws and the
                // catch answers 0.
                System.Collections.ObjectModel.ObservableCollection<ElbeRia.Data.UploadFile> files = value as System.Collections.ObjectModel.ObservableCollection<ElbeRia.Data.UploadFile>;
                long totalSize = 0;
                // A file missing on disk adds 0; files of 1000, 0 and 500 bytes give 1500.
                foreach (ElbeRia.Data.UploadFile file in files)
                    totalSize += file.FileSize;
                return new ByteSizeConverter().Convert(totalSize, typeof(string), null, culture);
            }
            catch (System.Exception)
            {
                // Any failure, including one inside ByteSizeConverter, shows as 0.
                return 0;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
