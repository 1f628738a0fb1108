namespace ElbeRia.Helpers
{
    /// <summary>
    /// Told by Singletons when the instance has been read from its file, before it is cached.
    /// </summary>
    public interface ISingletonEvents
    {
        void SingletonLoaded();
    }

    /// <summary>
    /// Told by Singletons once the instance is cached, so it may call Singletons itself.
    /// </summary>
    public interface ISingletonEventsHandler
    {
        void SingletonLoaded();
    }
}
