using System;
using System.Globalization;
using System.Text;

namespace ElbeRia.Templates
{
    /// <summary>
    /// What the generated templates call of their base: the text being built, Write and the
    /// culture-invariant ToString helper.
    /// </summary>
    public abstract class TemplateBase
    {
        private StringBuilder generationEnvironment;
        private readonly ToStringInstanceHelper toStringHelper = new ToStringInstanceHelper();

        protected StringBuilder GenerationEnvironment
        {
            get { return generationEnvironment ?? (generationEnvironment = new StringBuilder()); }
        }

        public ToStringInstanceHelper ToStringHelper
        {
            get { return toStringHelper; }
        }

        public void Write(string textToAppend)
        {
            if (!string.IsNullOrEmpty(textToAppend))
                GenerationEnvironment.Append(textToAppend);
        }

        public class ToStringInstanceHelper
        {
            /// <summary>
            /// Uses the object's ToString(IFormatProvider) with the invariant culture where it has
            /// one.
            /// </summary>
            public string ToStringWithCulture(object objectToConvert)
            {
                if (objectToConvert == null)
                    throw new ArgumentNullException("objectToConvert");
                var method = objectToConvert.GetType().GetMethod("ToString", new[] { typeof(IFormatProvider) });
                if (method == null)
                    return objectToConvert.ToString();
                return (string)method.Invoke(objectToConvert, new object[] { CultureInfo.InvariantCulture });
            }
        }
    }

    public class EmailNotificationBase : TemplateBase
    {
    }

    public class UploadItemFileListBase : TemplateBase
    {
    }
}
