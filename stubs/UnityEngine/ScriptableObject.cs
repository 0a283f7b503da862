// Stands in for Unity (ScriptableObject, TextAsset): the engine can't be had here.
using System;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal void Created()
        {
            Call("Awake");
            Call("OnEnable");
        }

        private void Call(string message)
        {
            var m = GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            m?.Invoke(this, null);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            o.name = "";
            o.Created();
            return o;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var t in asm.GetTypes())
                {
                    if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t))
                    {
                        return CreateInstance(t);
                    }
                }
            }
            return null;
        }

    }

    public class TextAsset : Object
    {
        private readonly byte[] mBytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            mBytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            mBytes = bytes;
        }

        public string text
        {
            get
            {
                // A UTF-8 byte order mark is dropped, as Unity does.
                int skip = mBytes.Length >= 3 && mBytes[0] == 0xEF && mBytes[1] == 0xBB && mBytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(mBytes, skip, mBytes.Length - skip);
            }
        }

        public byte[] bytes
        {
            get { return mBytes; }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
