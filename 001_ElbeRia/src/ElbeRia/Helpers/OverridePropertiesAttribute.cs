/*
 * Attribute carrying a file extension suffix: the parameterless form uses ".glob", and the other
 * form stores any given string.
 */
using System;

namespace ElbeRia.Helpers
{
    class OverridePropertiesAttribute : Attribute
    {
        public string FileExtensionSuffix { get; set; }
        public OverridePropertiesAttribute()
        {
            this.FileExtensionSuffix = ".glob";
        }

        public OverridePropertiesAttribute(string fileExtensionSuffix)
        {
            this.FileExtensionSuffix = fileExtensionSuffix;
        }
    }
}
