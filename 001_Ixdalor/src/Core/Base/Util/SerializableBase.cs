/*
 * XML serialization helpers. SerializableContainer wraps any object as its type name plus XML text
 * from SerializeXmlUtil, and rebuilds it by finding that type again. SerializableDictionary and
 * SerializableHashtable implement IXmlSerializable so key/value collections can be written by
 * XmlSerializer. SharedPreferences stores its data as a SerializableHashtable on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Ixdalor.Core.Base.Util
{
    /// <summary>
    /// Serializable container.
    /// </summary>
    [System.Serializable]
    public class SerializableContainer
    {
        /// <summary>
        /// Name of the type.
        /// </summary>
        /// <value>The name of the type.</value>
        [XmlElement("TypeName")]
        public string TypeName { get; set; }

        /// <summary>
        /// Gets or sets the serialized xml.
        /// </summary>
        /// <value>The serialized xml.</value>
        [XmlElement("serializedXML")]
        public string serializedXML { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Ixdalor.Core.Base.Util.SerializableContainer"/> class.
        /// </summary>
        public SerializableContainer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Ixdalor.Core.Base.Util.SerializableContainer"/> class.
        /// </summary>
        /// <param name="serializableObj">Serializable object.</param>
        public SerializableContainer(object serializableObj)
        {
            // FullName includes the namespace but not the assembly, which is why Deserialize has
            // to search loaded assemblies.
            this.TypeName = serializableObj.GetType().FullName;
            this.serializedXML = SerializeXmlUtil.toXMLString(serializableObj);
        }

        /// <summary>
        /// Deserialize this instance.
        /// </summary>
        public object Deserialize()
        {
            // Type.GetType with a bare full name only searches the calling assembly and mscorlib,
            // so other loaded assemblies are scanned in order as a fallback. If none has the type,
            // null reaches LoadFromXML, whose try block catches the failure and returns null.
            var type = Type.GetType(this.TypeName)
                ?? AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType(this.TypeName))
                    .FirstOrDefault(t => t != null);
            return SerializeXmlUtil.LoadFromXML(this.serializedXML, type);
        }
    }

    /// <summary>
    /// This class not available in strippinglevel(Usemicromscorlib).
    /// </summary>
    [System.Serializable]
    [Obsolete("it is not available in strippinglevel(Usemicromscorlib)")]
    class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// Public settable properties and the parameterless constructor are what XmlSerializer
        /// needs to read and write each pair as a KeyValueItem element.
        /// </summary>
        [Serializable, XmlType(TypeName = "KeyValueItem")]
        public class KeyValueItem<TItemKey, TItemValue>
        {
            public KeyValueItem(TItemKey key, TItemValue value)
            {
                this.Key = key;
                this.Value = value;
            }

            public KeyValueItem()
            {
            }

            public TItemKey Key { get; set; }

            public TItemValue Value { get; set; }
        }

        public SerializableDictionary()
        {
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Deserializer.
            var deserializer = new System.Xml.Serialization.XmlSerializer(typeof(KeyValueItem<TKey, TValue>));

            // Deserialize to DstData.
            reader.Read();
            // An empty wrapper element has no children or end tag, so reading stops at once.
            if (reader.IsEmptyElement) return;

            try
            {
                while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
                {
                    // Stops at the first child that is not a KeyValueItem, leaving any remaining
                    // children unread.
                    if (!deserializer.CanDeserialize(reader)) break;
                    var item = deserializer.Deserialize(reader) as KeyValueItem<TKey, TValue>;
                    // Add throws on a duplicate key, and the finally block still advances the
                    // reader before the exception propagates.
                    this.Add(item.Key, item.Value);
                }
            }
            finally
            {
                reader.Read();
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // XMLSerializerNameSpaces.
            var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
            // Registering an empty prefix and namespace keeps the default xsi/xsd namespace
            // declarations off every item.
            ns.Add(string.Empty, string.Empty);
            // Serializer.
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(KeyValueItem<TKey, TValue>));

            // Keys and values are copied into a list first, then each pair is written as its own
            // KeyValueItem element.
            var itemList = (from key in Keys
                            select new KeyValueItem<TKey, TValue>(key, this[key])).ToList();

            // Serialize to writer.
            itemList.ForEach(item => serializer.Serialize(writer, item, ns));
        }

        public override string ToString()
        {
            string str = "{\n";
            string separator = ";\n";
            // Example: pairs a=1 and b=2 format as "{", "a: 1;", "b: 2", "}" on separate lines.
            return str + string.Join(separator, this.Select(x => x.Key + ": " + x.Value).ToArray()) + "\n}";
        }
    }

    /// <summary>
    /// Alternate class for SerializableDictionary().
    /// </summary>
    [System.Serializable]
    public class SerializableHashtable : System.Collections.Hashtable, IXmlSerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Ixdalor.Core.Base.Util.SerializableHashtable"/> class.
        /// </summary>
        public SerializableHashtable() : base()
        {
        }

        /// <summary>
        /// Copies the entries of an existing dictionary.
        /// </summary>
        public SerializableHashtable(System.Collections.IDictionary d) : base(d)
        {
        }

        /// <summary>
        /// Needed by the runtime serialization that Hashtable supports, so binary deserialization
        /// can rebuild the table.
        /// </summary>
        protected SerializableHashtable(System.Runtime.Serialization.SerializationInfo info, 
                                        System.Runtime.Serialization.StreamingContext ctx) : base(info, ctx)
        {
        }

        /// <summary>
        /// Gets the schema.
        /// </summary>
        /// <returns>The schema.</returns>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the xml.
        /// </summary>
        /// <param name="reader">Reader.</param>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // The reader starts on the wrapper element; Read steps inside it and MoveToContent
            // skips whitespace to the dictionary element.
            reader.Read();
            // An empty container is written as one empty element, with no end element to read.
            reader.MoveToContent();
            // An empty dictionary element is consumed completely by ReadStartElement, so the flag
            // skips the container end tag that would otherwise be read after the loop.
            bool emptyContainer = reader.IsEmptyElement;
            // Move past container
            reader.ReadStartElement("dictionary");
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                // Move past container.
                reader.ReadStartElement("item");
                // Keys and values are always read back as strings, whatever type was written. For
                // example an int 3 is written as "3" and comes back as the string "3".
                string key = reader.ReadElementString("key");
                string value = reader.ReadElementString("value");
                reader.ReadEndElement();
                reader.MoveToContent();
                // Add throws on a repeated key.
                this.Add(key, value);
            }
            // Move past container.
            if (!emptyContainer)
            {
                reader.ReadEndElement();
            }
            // Move past wrapper element.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes the xml.
        /// </summary>
        /// <param name="writer">Writer.</param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Wraps with container element.

            writer.WriteStartElement("dictionary");
            foreach (var key in this.Keys)
            {
                var value = this[key];

                writer.WriteStartElement("item");
                writer.WriteElementString("key", key.ToString());
                // Both key and value are written through ToString, so only types whose text form
                // is meaningful survive the round trip.
                writer.WriteElementString("value", value.ToString());
                writer.WriteEndElement();
            }
            // Closing container element. 
            writer.WriteEndElement();
        }
    }
}
