using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Ixdalor.Core.Base.Common;

namespace Ixdalor.Core.Base.Util
{
    /// <summary>
    /// A named store of [Serializable] objects by key, kept in one file under
    /// persistentDataPath through SerializeBinUtil, which reads back only the SDK's events and
    /// billing products. Changes stay in memory until Commit.
    /// </summary>
    public class ObjectStorage
    {
        private readonly string name;
        private Hashtable objects;

        private ObjectStorage(string name)
        {
            this.name = Const.SDKIxdalorName + "-" + name;
            this.objects = SerializeBinUtil.Load(this.name) as Hashtable;
            if (this.objects == null)
            {
                this.objects = new Hashtable();
            }
        }

        /// <summary>
        /// Opens the store, reading what was last committed under this name.
        /// </summary>
        public static ObjectStorage GetInstance(string name)
        {
            return new ObjectStorage(name);
        }

        /// <summary>
        /// Stores the object under the key, replacing one stored there before.
        /// </summary>
        public void Store(string key, object obj)
        {
            this.objects[key] = obj;
        }

        /// <summary>
        /// The object under the key, or null when there is none or it is not a T.
        /// </summary>
        public T Load<T>(string key) where T : class
        {
            return this.objects[key] as T;
        }

        /// <summary>
        /// Every stored object that is a T (subclasses included).
        /// </summary>
        public List<T> LoadAll<T>() where T : class
        {
            List<T> all = new List<T>();
            foreach (object obj in this.objects.Values)
            {
                if (obj is T)
                {
                    all.Add((T)obj);
                }
            }
            return all;
        }

        public void Remove(string key)
        {
            this.objects.Remove(key);
        }

        public int CountAll()
        {
            return this.objects.Count;
        }

        /// <summary>
        /// Writes the store to its file; throws when it can't be written.
        /// </summary>
        public void Commit()
        {
            if (!SerializeBinUtil.Save(this.name, this.objects))
            {
                throw new IOException("ObjectStorage " + this.name + " could not be written.");
            }
        }

        /// <summary>
        /// Removes every object and writes the empty store.
        /// </summary>
        public void Truncate()
        {
            this.objects.Clear();
            Commit();
        }

        /// <summary>
        /// Lets go of the objects read; the store is not used after this.
        /// </summary>
        public void Release()
        {
            this.objects = null;
        }
    }
}
