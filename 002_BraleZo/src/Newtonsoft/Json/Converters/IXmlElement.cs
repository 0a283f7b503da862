/*
 * An XML element node that can add an attribute node and look up the prefix for a namespace URI.
 */
namespace Newtonsoft.Json.Converters
{
	internal interface IXmlElement : IXmlNode
	{
		void SetAttributeNode(IXmlNode attribute);
		string GetPrefixOfNamespace(string namespaceURI);
	}
}
