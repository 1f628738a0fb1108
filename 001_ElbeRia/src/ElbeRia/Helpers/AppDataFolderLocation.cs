namespace ElbeRia.Helpers
{
    /// <summary>
    /// Which application data folder AppDataFolderAttribute picks.
    /// </summary>
    public enum AppDataFolderLocation
    {
        Roaming,
        Local
    }
}
