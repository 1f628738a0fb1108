namespace ElbeRia.OutlookAddin
{
    /// <summary>
    /// Markup used when the link block is put into an HTML body.
    /// </summary>
    internal static class MailConstants
    {
        public const string Greater = ">";

        public const string EndBodyComment = "<!-- ElbeRia -->";
    }
}
