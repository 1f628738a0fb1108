namespace ElbeRia.Helpers
{
    /// <summary>
    /// A singleton whose values another stored instance (the override file) may impose.
    /// </summary>
    public interface IOverrideProperties
    {
        void OverrideProperties(IOverrideProperties otherInstance);

        void HandleNoOverrideInstance();
    }
}
