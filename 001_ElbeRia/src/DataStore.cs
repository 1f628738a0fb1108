/*
 * Keeps one in-memory instance per settings type and persists it as an XML file, optionally
 * encrypted, under the user's application data folders. GetOrCreate and Get return the cached
 * instance, or on the first request for a type build one by loading the file, applying an override
 * file and calling lifecycle hooks. Store swaps the cached instance without touching disk, and
 * Refresh writes the cached instance to its file. Class attributes steer each step:
 * StorageLocation picks the folder, Singleton the file name, Encrypted the cipher and Override the
 * override file. Access per type is serialized by a lock object from LockFor, with a separate lock
 * around the shared cache list.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using ElbeRia.Common.Helpers.Logging;
using ElbeRia.Common.Helpers;
using ElbeRia.Helpers;

public sealed class DataStore
{
    private static object syncObject = new object();
    /// <summary>
    /// Holds one lock object per type, created on demand by LockFor and guarded by syncObject.
    /// </summary>
    private static Dictionary<Type, object> locksMap = new Dictionary<Type, object>();

    /// <summary>
    /// Cache of created instances, with at most one entry per exact runtime type. It is shared by
    /// every type and therefore has its own lock.
    /// </summary>
    private static List<object> loadedInstances = new List<object>();

    public static T Get<T>() where T : new()
    {
        return GetOrCreate<T>(true);
    }

    /// <summary>
    /// Without a StorageLocation attribute, the folder is a Velrilin folder under roaming AppData.
    /// With the attribute, MyDocuments maps to local AppData and any other value maps to roaming
    /// AppData, and the attribute's FolderName is appended. The folder is created if missing, so
    /// callers can write to it at once.
    /// </summary>
    public static string GetStorageFolder<T>() where T : new()
    {
        StorageLocationAttribute pathAttribute = typeof(T).GetCustomAttributes(true)
            .FirstOrDefault(a => a.GetType().Equals(typeof(StorageLocationAttribute))) as StorageLocationAttribute;

        string basePath;
        if (pathAttribute == null)
        {
            basePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Velrilin\";
        }
        else
        {
            basePath = Path.Combine(Environment.GetFolderPath(
                               pathAttribute.Folder == SpecialDirectoryType.MyDocuments
                               ? Environment.SpecialFolder.LocalApplicationData
                               : Environment.SpecialFolder.ApplicationData),
                               pathAttribute.FolderName);
        }

        if (!Directory.Exists(basePath))
        {
            Directory.CreateDirectory(basePath);
        }
        return basePath;
    }

    /// <summary>
    /// Builds the file path from the storage folder, the Singleton attribute's FileName and a .xml
    /// fallback. For a type Foo with no attribute the result is Foo.xml. FileName "prefs.json"
    /// keeps prefs.json, and FileName "prefs" becomes prefs.xml.
    /// </summary>
    private static string GetSettingsFilePath<T>() where T : new()
    {

        var settingsDir = GetStorageFolder<T>();
        var singletonPathAttribute = typeof(T).GetCustomAttributes(true)
            .FirstOrDefault(x => x.GetType().Equals(typeof(SingletonAttribute))) as SingletonAttribute;

        string fileName = singletonPathAttribute == null
            ? typeof(T).Name
            : Path.GetFileNameWithoutExtension(singletonPathAttribute.FileName);

        string fileExtension = singletonPathAttribute == null
            ? string.Empty
            : Path.GetExtension(singletonPathAttribute.FileName);

        fileExtension = string.IsNullOrWhiteSpace(fileExtension) ? ".xml" : fileExtension;
        var path = Path.Combine(settingsDir, fileName + fileExtension);
        return path;
    }

    public static bool Exists<T>() where T : new()
    {
        try
        {
            lock (LockFor(typeof(T)))
            {
                return File.Exists(GetSettingsFilePath<T>());
            }
        }
        catch (Exception e)
        {
            ErrorHandler.HandleException(e);
            return false;
        }
    }

    /// <summary>
    /// Returns default(T) on any failure, whether reading, decrypting or deserializing, so callers
    /// must treat null as meaning no usable data.
    /// </summary>
    private static T LoadSettings<T>(string filePath)
    {
        string settingsXml;
        try
        {
            settingsXml = null;
            var encryptedAttribute = typeof(T).GetCustomAttributes(true)
                .FirstOrDefault(x => x.GetType().Equals(typeof(EncryptedAttribute))) as EncryptedAttribute;
            if (encryptedAttribute != null)
            {
                settingsXml = StringCipher.DecryptString(File.ReadAllText(filePath));

                
            }
            else
            {
                settingsXml = File.ReadAllText(filePath);
            }
        
            var xmlSerializer = new XmlSerializer(typeof(T));

            T settings;

            settings = (T)xmlSerializer.Deserialize(new StringReader(settingsXml));
            return settings;
        }
        catch (Exception)
        {
            //Occasionally there is corruption in the files.  I am not sure what is causing this corruption
            //but I have noticed that the settings file is typically empty when this is occuring.  I have modified
            //the code so that when the settings file is found to be empty it is deleted.  This should fix the
            //problem as the file will not exist when the data is being saved, forcing the file to be recreated.
            try
            {
                if (File.Exists(filePath))
                {
                    long flength = 0;
                    FileStream fSource = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    flength = fSource.Length;
                    fSource.Close();
                    if (flength == 0)
                    {
                        File.Delete(filePath);
                    }
                }
            }
            catch { }
            return default(T);
        }
    }

    /// <summary>
    /// Serializes with the same XmlSerializer format that LoadSettings reads, and encrypts when the
    /// type has the Encrypted attribute. On any failure it reports through ErrorHandler and returns
    /// false instead of throwing.
    /// </summary>
    private static bool SaveSettings<T>(string filePath, T settings)
    {
        try
        {
            string settingsXml = null;

            var xmlSerializer = new XmlSerializer(typeof(T));

            StringWriter xmlToBeWritten = new StringWriter();


            xmlSerializer.Serialize(xmlToBeWritten, settings);

            var encryptedAttribute = typeof(T).GetCustomAttributes(true)
                .FirstOrDefault(x => x.GetType().Equals(typeof(EncryptedAttribute))) as EncryptedAttribute;
            if (encryptedAttribute != null)
            {
                settingsXml = StringCipher.EncryptString(xmlToBeWritten.ToString());
            }
            else
            {
                settingsXml = xmlToBeWritten.ToString();
            }

            //when overwriting the file the code below is really important because
            //it makes sure the file is completely written out.  In a previous implementation the file
            //was sometimes getting files written out with different lengths then was sent to the file.
            //I believe this happened because part of the file that was written out in the old code was
            //not overwritten when a smaller file was written out.  Hopefuly the code below will fix this
            //problem.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            File.WriteAllText(filePath, settingsXml);

            return true;
        }
        catch (Exception e)
        {
            ErrorHandler.HandleException(e);
            return false;
        }
    }

    /// <summary>
    /// Hands out the same lock object for a type on every call. The global syncObject makes the
    /// check-and-add atomic, so two threads cannot create two locks for one type.
    /// </summary>
    private static object LockFor(Type type)
    {
        lock (syncObject)
        {
            if (!locksMap.ContainsKey(type))
            {
                locksMap.Add(type, new object());
            }
            return locksMap[type];
        }
    }

    /// <summary>
    /// Takes the per-type lock first and the cache lock second. Store uses the same order, which
    /// keeps the two methods from deadlocking each other.
    /// </summary>
    public static T GetOrCreate<T>(bool shouldLoadExistingSettings) where T : new()
    {
        lock (LockFor(typeof(T)))
        {
            // The list is shared by all types, so it has a lock of its own beside the per-type one.
            object singletonInstance;
            lock (loadedInstances)
                singletonInstance = loadedInstances.Find(a => (a != null) && a.GetType() == typeof(T));
            // The cache matches by exact type, so an instance of a subclass is not returned for
            // its base type.
            if (singletonInstance != null)
            {
                return (T)singletonInstance;
            }

            var setingsFilePath = GetSettingsFilePath<T>();

            T settings = new T();

            // With shouldLoadExistingSettings false, the fresh default instance is still cached,
            // and later Get calls return it without reading the file.
            if (shouldLoadExistingSettings)
            {
                if (File.Exists(setingsFilePath))
                {
                    var loadedSettings = LoadSettings<T>(setingsFilePath);
                    // A loaded object of a different runtime type, or a null from a failed load,
                    // is ignored and the default values stay.
                    if (loadedSettings != null && loadedSettings.GetType() == typeof(T))
                    {
                        settings = loadedSettings;
                    }
                }

                if (settings is IOverridable)
                {
                    OverrideAttribute overrideAttribute = (OverrideAttribute)typeof(T).GetCustomAttributes(true)
                        .FirstOrDefault(a => a.GetType().Equals(typeof(OverrideAttribute)));
                    if (overrideAttribute != null)
                    {

                        // The override file sits next to the main file: its path is the main path
                        // with the attribute's suffix appended. For example, Foo.xml with a suffix
                        // of ".override" gives Foo.xml.override.
                        var pathToOverrideFile = setingsFilePath + overrideAttribute.OverrideFileFolderSufix;
                        if (File.Exists(pathToOverrideFile))
                        {
                            IOverridable settingsOverride = LoadSettings<T>(pathToOverrideFile) as IOverridable;

                            //Overrides all override-able fields with the ones from the override file.
                            (settings as IOverridable).OverrideProperties(settingsOverride);
                        }
                        else
                        {
                            (settings as IOverridable).HandleNoOverrideInstance();
                        }
                    }
                }

                if (settings is ISingletonAware)
                {
                    (settings as ISingletonAware).SingletonLoaded();
                }
            }


            if (settings == null)
            {
                return new T();
            }

            // This point is reached only on the first creation for this type, so ReportStarted
            // below runs once per type, even if Store later replaces the entry.
            lock (loadedInstances)
                loadedInstances.Add(settings);

            if (settings is IUploadTracker)
            {
                (settings as IUploadTracker).ReportStarted();
            }

            return (T)settings;
        }
    }

    /// <summary>
    /// Replaces the cached instance for T, so later Get calls return it. Nothing is written to disk
    /// until Refresh.
    /// </summary>
    public static bool Store<T>(T instance) where T : new()
    {
        try
        {
            var syncObject = LockFor(typeof(T));
            var lockTaken = false;

            try
            {
                // Monitor.Enter with lockTaken is the explicit form of lock. The finally block
                // releases the lock only if it was actually taken.
                System.Threading.Monitor.Enter(syncObject, ref lockTaken);
                lock (loadedInstances)
                {
                    var oldSettings = loadedInstances.Find(a => a != null && a.GetType() == typeof(T));

                    if (oldSettings != null)
                    {
                        loadedInstances.Remove(oldSettings);
                    }

                    loadedInstances.Add(instance);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(syncObject);
                }
            }

            return true;
        }
        catch (Exception e)
        {
            ErrorHandler.HandleException(e);
            return true;
        }
    }

    /// <summary>
    /// Saves whatever instance is cached for T, loading or creating it first if needed. Only the
    /// instance is returned, not the result of the save.
    /// </summary>
    public static T Refresh<T>() where T : new()
    {
        var settings = Get<T>();
        SaveSettings<T>(GetSettingsFilePath<T>(), settings);
        return settings;
    }
}
