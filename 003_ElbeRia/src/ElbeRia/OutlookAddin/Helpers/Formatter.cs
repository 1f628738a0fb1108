/*
 * Turns a byte count into text using 1000-based units.
 */
namespace ElbeRia.OutlookAddin.Helpers
{
    internal static class Formatter
    {
        #region API
        public static string FormatDataSize(long size, string[] sizeUnits = null)
        {
            sizeUnits = sizeUnits ?? new[] { "B", "kB", "MB", "GB", "TB", "PB" };
            double normSize = size;
            int counter = 0;
            // For example, 1500000 is divided twice to 1.5, giving "1.5 MB", while exactly 1000
            // stays "1000 B". sizeUnits needs an entry for each division.
            while (normSize > 1000)
            {
                normSize /= 1000;
                counter++;
            }
            return string.Format("{0:0.##} {1}", normSize, sizeUnits[counter]);
        }
        #endregion
    }
}
