using System;

namespace ElbeRia.Exceptions
{
    /// <summary>
    /// Thrown when a share starts while the settings are not complete.
    /// </summary>
    public class FBSettingsNotValidException : Exception
    {
        public FBSettingsNotValidException()
            : base("The settings are not valid or not defined.")
        {
        }
    }
}
