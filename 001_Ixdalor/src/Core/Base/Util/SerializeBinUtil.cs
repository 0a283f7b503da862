/*
 * Saves objects to binary files and reads them back, one file per name with a ".bin" suffix in
 * Unity's persistent data directory. Save writes with BinaryFormatter and replaces any existing
 * file. Load reads the file back through a nested binder that allows only listed types. Both take
 * one shared static lock, so a save and a load cannot run at the same time within the process.
 * Errors are logged and returned as null or false instead of being thrown.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Ixdalor.Core.Base.Common;

namespace Ixdalor.Core.Base.Util
{
    /// <summary>
    /// Serialize bin util.
    /// </summary>
    public class SerializeBinUtil
    {
        private const string SUFFIX = ".bin";

        /// <summary>
        /// Read once, when the class is first used, and shared by every load and save.
        /// </summary>
        private static string BASE_PATH = UnityEngine.Application.persistentDataPath;

        private static readonly object syncLock = new object();

        /// <summary>
        /// Load the specified name.
        /// </summary>
        /// <param name="name">Name.</param>
        public static object Load(string name)
        {
            lock (syncLock)
            {
                try
                {
                    // For example, the name "Config" maps to "<persistentDataPath>/Config.bin".
                    string path = Path.Combine(BASE_PATH, name + SUFFIX);
                    if (!File.Exists(path))
                    {
                        Common.MLog.ifo("{0} dose not exists.", name);
                        // A missing file returns null, the same result as a failed read.
                        return null;
                    }

                    using (FileStream s = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        BinaryFormatter f = new BinaryFormatter();
                        // When the binder rejects a type it throws, and the catch below turns that
                        // into null.
                        f.Binder = new StoredTypesBinder();
                        object obj = f.Deserialize(s);
                        s.Close();
                        return obj;
                    }
                }
                catch (Exception e)
                {
                    MLog.e("Unable to read from " + name);
                    MLog.ex(e);
                    return null;
                }
            }
        }


        /// <summary>
        /// Save the specified obj.
        /// </summary>
        /// <returns>The save.</returns>
        /// <param name="obj">Object.</param>
        public static bool Save(object obj)
        {
            // The file name is the runtime type's short name, so a Hashtable is saved as
            // "Hashtable.bin". A null obj throws here, outside Save's try.
            return Save(obj.GetType().Name, obj);
        }

        /// <summary>
        /// Save the specified name and obj.
        /// </summary>
        /// <returns>true on success else false.</returns>
        /// <param name="name">Name.</param>
        /// <param name="obj">Object.</param>
        public static bool Save(string name, object obj)
        {
            lock (syncLock)
            {
                try
                {
                    string path = Path.Combine(BASE_PATH, name + SUFFIX);
                    MLog.ifo("save {0}", path);

                    // FileMode.Create truncates an existing file or creates a new one.
                    using (FileStream s = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        BinaryFormatter f = new BinaryFormatter();
                        f.Serialize(s, obj);
                        s.Close();
                        return true;
                    }
                }
                catch (Exception e)
                {
                    MLog.e("Unable to write to " + name);
                    MLog.ex(e);
                    return false;
                }
            }
        }

        /// <summary>
        /// Binds only the types that are stored here (ObjectStorage's table of the SDK's events and
        /// billing products); a file naming any other type is not read.
        /// </summary>
        private sealed class StoredTypesBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Hashtable lives in the core library, so it is matched by name. Other names are
                // looked up only in this assembly, and assemblyName is ignored. An unknown name
                // yields null, which fails every check below.
                Type type = typeName == typeof(Hashtable).FullName ? typeof(Hashtable) : typeof(SerializeBinUtil).Assembly.GetType(typeName);
                // IsAssignableFrom also admits subclasses of AdEvent and BillingProduct.
                if (type == typeof(Hashtable) || type == typeof(SerializableHashtable)
                    || typeof(Ixdalor.Ad.AdEvent).IsAssignableFrom(type) || typeof(Ixdalor.Ad.BillingProduct).IsAssignableFrom(type))
                {
                    return type;
                }
                throw new SerializationException("Unable to read type " + typeName);
            }
        }
    }
}
