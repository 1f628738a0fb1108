/*
 * Holds the shared ResourceManager for the application's localized strings, created from this
 * assembly on first request. It also holds a culture value that stays null until SetCulture is
 * called.
 */
using System.Globalization;

[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
internal sealed class LocalizedStrings
{
    private static global::System.Resources.ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal LocalizedStrings()
    {
    }

    internal static global::System.Resources.ResourceManager ResourceManager()
    {
        if (resourceMan == null)
        {
            resourceMan = new global::System.Resources.ResourceManager(StringResolver.GetString(-71975741), typeof(LocalizedStrings).Assembly);
        }
        return resourceMan;
    }

    internal static CultureInfo Culture()
    {
        return resourceCulture;
    }

    /// <summary>
    /// Sets a static value shared by every caller; it does not change the thread's culture.
    /// </summary>
    internal static void SetCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }
}
