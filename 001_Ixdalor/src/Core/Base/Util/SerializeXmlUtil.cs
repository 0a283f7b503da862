/*
 * XmlSerializer-based persistence with three targets: Unity Resources text assets, a project
 * Resources folder written directly, and files in the persistent data path. It also converts
 * objects to and from in-memory XML strings. Resource access and data-file access each have their
 * own lock. The disk methods only run in the editor or a desktop player and throw elsewhere. Load
 * and Save here back SharedPreferences' XML store, and toXMLString and LoadFromXML back
 * SerializableContainer.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using Ixdalor.Core.Base.Common;

namespace Ixdalor.Core.Base.Util
{
    /// <summary>
    /// Serialize xml util.
    /// </summary>
    public class SerializeXmlUtil
    {
        /// <summary>
        /// A relative path, so SaveToAssets writes relative to the process's current directory; on
        /// the Windows editor its slashes become backslashes.
        /// </summary>
        private static string ASSETS_PATH = GetPath("Assets/Ixdalor/Resources/");

        private const string SUFFIX = ".xml";

        private static string DATA_PATH = UnityEngine.Application.persistentDataPath;

        private static readonly object assetsSyncLock = new object();
        private static readonly object dataSyncLock = new object();
        /// <summary>
        /// UTF-8 without a byte-order mark, so the written files and strings carry no leading BOM.
        /// </summary>
        private static readonly UTF8Encoding UTF8Enc = new UTF8Encoding(false);

        /// <summary>
        /// Loads from assets folder.
        /// </summary>
        /// <returns>The from assets.</returns>
        /// <param name="name">Name.</param>
        /// <param name="type">Type.</param>
        public static object LoadFromAssets(string name, Type type)
        {
            lock (assetsSyncLock)
            {
                try
                {
                    // Resources.Load takes a path relative to a Resources folder and without the
                    // file extension; a missing asset, or one that is not a TextAsset, gives null.
                    var assets = UnityEngine.Resources.Load(name) as UnityEngine.TextAsset;

                    if (assets == null)
                    {
                        MLog.ifo("{0} dose not exists.", name);
                        return null;
                    }

                    if (MLog.isDebugLogEnabled())
                    {
                        MLog.d(assets.text);
                    }

                    var serializer = new XmlSerializer(type);

                    using (Stream s = new MemoryStream(assets.bytes))
                    {
                        object obj = serializer.Deserialize(s);
                        return obj;
                    }
                }
                catch (Exception e)
                {
                    MLog.e("Unable to load from " + name);
                    MLog.ex(e);
                    return null;
                }
            }
        }



        /// <summary>
        /// Save to assets.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="obj">Object.</param>
        public static void SaveToAssets(string name, object obj)
        {
            // Unlike LoadFromAssets, writing throws on platforms other than the editor or a
            // desktop player.
            if (!Runtime.IsUnityEditorOrPCPlayer())
            {
                throw new Exception("illegal state exception!!");
            }

            lock (assetsSyncLock)
            {
                try
                {
                    // The file lands inside a Resources folder, the kind of location that
                    // Resources.Load in LoadFromAssets searches.
                    string path = ASSETS_PATH + name + SUFFIX;
                    using (FileStream s = new FileStream(path, FileMode.Create))
                    {
                        // Encoding.UTF8 makes StreamWriter emit a byte-order mark, unlike the
                        // BOM-free UTF8Enc used by Save.
                        var encoding = Encoding.UTF8;
                        var writer = new StreamWriter(s, encoding);

                        var serializer = new XmlSerializer(obj.GetType());
                        serializer.Serialize(writer, obj);

                        writer.Close();
                        s.Close();
                    }
                }
                catch (Exception e)
                {
                    MLog.e("Unable to write to " + name);
                    MLog.ex(e);
                }
            }
        }

        /// <summary>
        /// Load the specified name.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="type">Type.</param>
        public static object Load(string name, Type type)
        {
            if (!Runtime.IsUnityEditorOrPCPlayer())
            {
                throw new Exception("illegal state exception!!");
            }

            lock (dataSyncLock)
            {
                string path = Path.Combine(DATA_PATH, name + SUFFIX);
                try
                {
                    // A missing file and a file that fails to parse both return null; only the log
                    // text tells them apart.
                    if (!File.Exists(path))
                    {
                        MLog.ifo("{0} dose not exists.  path:{1}", name, path);
                        return null;
                    }

                    var serializer = new XmlSerializer(type);

                    using (FileStream s = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        object obj = serializer.Deserialize(s);
                        s.Close();
                        MLog.df("Load {0}.", path);
                        return obj;
                    }
                }
                catch
                {
                    MLog.w("Unable to read from " + name + " path:" + path);
                    return null;
                }
            }
        }

        /// <summary>
        /// Save the specified obj.
        /// </summary>
        /// <param name="obj">Object.</param>
        public static void Save(object obj)
        {
            // The bool result is discarded, and the file name is the short type name, for example
            // Foo.xml.
            Save(obj.GetType().Name, obj);
        }

        /// <summary>
        /// Save the specified name and obj.
        /// </summary>
        /// <returns><c>true</c>, if save was successed<c>false</c>.</returns>
        /// <param name="name">Name.</param>
        /// <param name="obj">Object.</param>
        public static bool Save(string name, object obj)
        {
            if (!Runtime.IsUnityEditorOrPCPlayer())
            {
                throw new Exception("illegal state exception!!");
            }

            // The directory is created before the lock is taken.
            if (!System.IO.Directory.Exists(DATA_PATH))
            {
                System.IO.Directory.CreateDirectory(DATA_PATH);
            }

            lock (dataSyncLock)
            {
                string path = Path.Combine(DATA_PATH, name + SUFFIX);

                try
                {
                    using (FileStream s = new FileStream(path, FileMode.Create))
                    {
                        // Writing through a FileMode.Create stream truncates any old file, so a
                        // save fully replaces the previous contents.
                        var writer = new StreamWriter(s, UTF8Enc);

                        var serializer = new XmlSerializer(obj.GetType());
                        serializer.Serialize(writer, obj);

                        writer.Close();
                        s.Close();
                        MLog.ifo("save {0}.", path);
                    }
                    return true;
                }
                catch (Exception e)
                {
                    MLog.e("Unable to save to " + name + " \npath:" + path);
                    MLog.ex(e);
                    return false;
                }
            }
        }


        public static T LoadFromXML<T>(string strXml) where T : class
		{
			// Returns null both on failure and when the XML deserializes to something that is not
			// a T.
			return LoadFromXML(strXml, typeof(T)) as T;
		}

		/// <summary>
		/// Loads the from xml.
		/// </summary>
		/// <param name="strXml">String xml.</param>
		/// <param name="type">Type.</param>
        public static object LoadFromXML(string strXml, Type type)
        {
			try
			{
				if (MLog.isVerboseLogEnabled())
				{
					MLog.vf("Type:{0}, strXML:{1}", type.Name, strXml);
				}

				// A null or empty string returns null before any serializer is built.
				if (string.IsNullOrEmpty(strXml))
				{
					return null;
				}
				var serializer = new XmlSerializer(type);
				using (Stream s = new MemoryStream(Encoding.UTF8.GetBytes(strXml)))
				{
					object obj = serializer.Deserialize(s);
					return obj;
				}
			}
			catch (Exception e)
			{
				// Parse failures are only warnings, and the full XML text goes into the log.
				MLog.w("Unable to load from " + strXml + "\n" + e.ToString());
				return null;
			}
        }

        /// <summary>
        /// Converts the to xml.
        /// </summary>
        /// <returns>To XML string.</returns>
        /// <param name="obj">Object.</param>
        public static string toXMLString(object obj)
        {
            using (MemoryStream memStream = new MemoryStream())
            using (var writer = new StreamWriter(memStream, UTF8Enc))
            {
                var serializer = new XmlSerializer(obj.GetType());
                serializer.Serialize(writer, obj);

                // Decodes the bytes written through the BOM-free encoder, so the returned string
                // does not start with a BOM character.
                string ret = System.Text.Encoding.UTF8.GetString(memStream.ToArray());

				if (MLog.isVerboseLogEnabled())
				{
					MLog.vf("Type:{0}, strXML:{1}", obj.GetType().Name, ret);
				}

                return ret;
            }
        }

        private static string GetPath(string path)
        {
            // Only the Windows editor gets backslashes; every other platform keeps the forward
            // slashes.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor)
            {
                path = path.Replace(@"/", @"\");
            }
            return path;
        }
    }
}
