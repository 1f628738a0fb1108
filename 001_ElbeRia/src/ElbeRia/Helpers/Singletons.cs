/*
 * Keeps one shared instance per type for the whole process, loading it from an XML file in the
 * application data folder on first request and writing it back through SaveSingleton. GetTypeMutex
 * hands out one lock object per type, and Instance, ReplaceInstance and SingletonFileExists take
 * that lock. Attributes on the type choose the folder (AppDataFolder), the file name (Singleton),
 * encryption of the file text (CryptoSerializable) and a second override file
 * (OverrideProperties). Instance follows a fixed order: check the cache, load the file, apply
 * overrides, raise the load events, then cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel.Security.Tokens;
using System.Xml.Serialization;

namespace ElbeRia.Helpers
{
    /// <summary>
    /// Examples:
    /// SettingsSingleton tempSettings = Singletons.Instance<SettingsSingleton>();
    /// Singletons.SaveSingleton<SettingsSingleton>();
    /// </summary>
    public class Singletons
    {

        /// <summary>
        /// Guards only the typeMutexes dictionary, not the singletons themselves.
        /// </summary>
        static object typeMutexesLocker = new object();

        /// <summary>
        /// Each lock object is created on first request for its type and is never removed, so the
        /// same type always gets the same lock.
        /// </summary>
        static Dictionary<Type, object> typeMutexes = new Dictionary<Type, object>();

        static object GetTypeMutex(Type T)
        {
            lock (typeMutexesLocker)
            {
                if (!typeMutexes.ContainsKey(T)) typeMutexes.Add(T, new object());
                return typeMutexes[T];
            }
        }

        /// <summary>
        /// Cache of loaded instances, looked up by exact runtime type, so an instance of a subclass
        /// never matches T.
        /// </summary>
        static List<object> singletonsList = new List<object>();

        public static T Instance<T>()
            where T : new()
        {
            return Instance<T>(true);
        }

        /// <summary>
        /// Returns the folder and creates it if it is missing. The default path ends with a
        /// backslash and the attribute path does not; Path.Combine accepts both.
        /// </summary>
        public static string GetInstanceFileLocation<T>()
            where T : new()
        {
            string folder;
            var folderAttr =
                typeof (T).GetCustomAttributes(true).FirstOrDefault(
                    x => x.GetType().Equals(typeof (AppDataFolderAttribute))) as AppDataFolderAttribute;

            // Without AppDataFolderAttribute the file goes to the roaming application data folder
            // under "ElbeRia"; with it, the attribute picks roaming or local and the subfolder
            // name.
            if (folderAttr == null)
                folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ElbeRia\\";
            else
            {
                var rootFolder =
                    Environment.GetFolderPath(folderAttr.FolderLocation == AppDataFolderLocation.Local
                                                  ? Environment.SpecialFolder.LocalApplicationData
                                                  : Environment.SpecialFolder.ApplicationData);

                folder = Path.Combine(rootFolder, folderAttr.FolderName);
            }

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        /// <summary>
        /// Example: a FileName of "settings.cfg" gives "settings.Debug.cfg", a FileName of
        /// "settings" gives "settings.Debug.xml", and a type Foo without the attribute gives
        /// "Foo.Debug.xml".
        /// </summary>
        private static string GetInstanceFilePath<T>()
            where T : new()
        {
            string folder = GetInstanceFileLocation<T>();

            var singletonAttribute =
                typeof (T).GetCustomAttributes(true).FirstOrDefault(x => x.GetType().Equals(typeof (SingletonAttribute))) as
                SingletonAttribute;

            string filename = singletonAttribute == null ? typeof (T).Name : Path.GetFileNameWithoutExtension(singletonAttribute.FileName);

            string extension = singletonAttribute == null ? "" : Path.GetExtension(singletonAttribute.FileName);
            extension = ".Debug" + (String.IsNullOrWhiteSpace(extension) ? ".xml" : extension);

            return Path.Combine(folder, filename + extension);
        }

        /// <summary>
        /// An error while finding the path is logged and reported as false.
        /// </summary>
        public static bool SingletonFileExists<T>()
            where T : new()
        {
            try
            {
                lock (GetTypeMutex(typeof (T)))
                {
                    string instanceFileName = Singletons.GetInstanceFilePath<T>();
                    return File.Exists(instanceFileName);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.WriteError(ex, false, false);
                return false;
            }
        }

        /// <summary>
        /// Decrypts the file text first when T carries CryptoSerializable. Any failure returns
        /// default(T). A zero-length file is deleted so the next load starts from new T(). A
        /// non-empty file that cannot be read is kept, and errors during this cleanup are ignored.
        /// </summary>
        private static T DeserializeObjectFromFile<T>(string filePath)
        {
            try
            {
                string xml = null;
                var singletonAttribute =
                    typeof (T).GetCustomAttributes(true).FirstOrDefault(
                        x => x.GetType().Equals(typeof (CryptoSerializableAttribute))) as CryptoSerializableAttribute;

                if (singletonAttribute != null)
                {
                    var encryptedStr = File.ReadAllText(filePath);
                    xml = TripleDESCrypt.DecryptString(encryptedStr);
                }
                else
                {
                    xml = File.ReadAllText(filePath);
                }
                var serializer = new XmlSerializer(typeof (T));
                var reader = new StringReader(xml);
                return (T) serializer.Deserialize(reader);
            }
            catch (Exception ex)
            {
                //empty files can't be deserialized, delete them
                try
                {
                    if (File.Exists(filePath))
                    {
                        long length = 0;
                        using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                            length = fs.Length;
                        if (length == 0) File.Delete(filePath);
                    }
                }
                catch
                {
                }
                return default(T);
            }
        }

        /// <summary>
        /// Serializes into memory first, so a serializer failure leaves the existing file as it
        /// was. Returns false and logs on any error.
        /// </summary>
        private static bool SerializeObjectToFile<T>(string filePath, T anObject)
        {
            try
            {
                string xml = null;
                var serializer = new XmlSerializer(typeof (T));
                var stringWriter = new StringWriter();
                serializer.Serialize(stringWriter, anObject);

                var singletonAttribute =
                    typeof (T).GetCustomAttributes(true).FirstOrDefault(
                        x => x.GetType().Equals(typeof (CryptoSerializableAttribute))) as CryptoSerializableAttribute;

                // Types marked CryptoSerializable are stored as encrypted text and must be read
                // back through the matching decrypt in DeserializeObjectFromFile.
                if (singletonAttribute != null)
                {
                    xml = TripleDESCrypt.EncryptString(stringWriter.ToString());
                }
                else
                {
                    xml = stringWriter.ToString();
                }

                if (File.Exists(filePath)) File.Delete(filePath);

                File.WriteAllText(filePath, xml);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.WriteError(ex, false, false);
                return false;
            }
        }

        /// <summary>
        /// Returns the cached object when present. Otherwise a new T() is the fallback, and it is
        /// replaced by the file content only when deserialization yields an object of exactly type
        /// T.
        /// </summary>
        public static T Instance<T>(bool loadFromXml)
            where T : new()
        {
            lock (GetTypeMutex(typeof (T)))
            {
                var instance = singletonsList.Find(x => x != null && x.GetType() == typeof (T));
                if (instance != null)
                {
                    return (T)instance;
                }

                var instanceFileName = GetInstanceFilePath<T>();
                T outInstance = default(T);
                // outInstance is still default(T) here: for reference types that is null, so a new
                // T() is made; for value types the boxed default is kept.
                object tempInstance = outInstance != null ? default(T) : new T();

                if (loadFromXml)
                {
                    if (File.Exists(instanceFileName))
                    {
                        outInstance = DeserializeObjectFromFile<T>(instanceFileName);

                        if (outInstance != null && outInstance.GetType() == typeof (T))
                            tempInstance = outInstance;
                    }

                    // The override file is read at the main path plus FileExtensionSuffix,
                    // deserialized as T, and handed to OverrideProperties; it may be null if that
                    // file could not be read. A missing file calls HandleNoOverrideInstance
                    // instead.
                    if (tempInstance is IOverrideProperties)
                    {
                        var overrideAttribute =
                            typeof (T).GetCustomAttributes(true).FirstOrDefault(
                                x => x.GetType().Equals(typeof (OverridePropertiesAttribute))) as
                            OverridePropertiesAttribute;

                        if (overrideAttribute != null)
                        {
                            string overrideFileName = instanceFileName + overrideAttribute.FileExtensionSuffix;
                            if (File.Exists(overrideFileName))
                            {
                                var overridePropertiesInstance =
                                    DeserializeObjectFromFile<T>(overrideFileName) as IOverrideProperties;

                                (tempInstance as IOverrideProperties).OverrideProperties(
                                    overridePropertiesInstance);
                            }
                            else
                            {
                                (tempInstance as IOverrideProperties).HandleNoOverrideInstance();
                            }
                        }
                    }

                    // This event fires only when the instance went through the XML loading path;
                    // the ISingletonEventsHandler call below fires for every newly cached
                    // instance. Both run while the type lock is held.
                    if (tempInstance is ISingletonEvents)
                    {
                        var singletonObject = tempInstance as ISingletonEvents;
                        singletonObject.SingletonLoaded();
                    }
                }

                if (tempInstance == null)
                {
                    outInstance = default(T);
                    return outInstance != null ? default(T) : new T();
                }

                // The instance is cached only after the load, override and event steps, so every
                // later call returns this same object.
                singletonsList.Add(tempInstance);

                if (tempInstance is ISingletonEventsHandler)
                {
                    (tempInstance as ISingletonEventsHandler).SingletonLoaded();
                }

                return (T) tempInstance;
            }
        }

        /// <summary>
        /// Swaps the cached object without touching the file; a later SaveSingleton writes the
        /// replacement.
        /// </summary>
        public static bool ReplaceInstance<T>(T instance)
            where T : new()
        {
            try
            {
                lock (GetTypeMutex(typeof (T)))
                {
                    var foundInstance = singletonsList.Find(x => x != null && x.GetType() == typeof (T));

                    if (foundInstance != null)
                        singletonsList.Remove(foundInstance);

                    singletonsList.Add(instance);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.WriteError(ex, false, false);
                return true;
            }
        }

        /// <summary>
        /// Gets or creates the instance, then writes it to its file. The serialization result is
        /// not returned, so a failed write is visible only in the error log. The write runs outside
        /// the type lock.
        /// </summary>
        public static T SaveSingleton<T>()
            where T : new()
        {
            T instance = Instance<T>();
            string instanceFileName = GetInstanceFilePath<T>();
            Singletons.SerializeObjectToFile(instanceFileName, instance);
            return instance;
        }
    }
}
