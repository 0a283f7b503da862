/*
 * Declares schema options and the delegate for validation callbacks, plus serialization contracts:
 * one resolves a JsonContract for a given Type, one reads and writes a member value on a target,
 * and a delegate builds objects from params arguments.
 */
using UnityEngine;


using System;


namespace Newtonsoft.Json.Schema
{
	public enum UndefinedSchemaIdHandling
	{
		/// <summary>
		/// None is 0, so an UndefinedSchemaIdHandling that is never assigned reads as None.
		/// </summary>
		None,
		UseTypeName,
		UseAssemblyQualifiedName
	}

	public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
namespace Newtonsoft.Json.Serialization
{
	public interface IContractResolver
	{
		JsonContract ResolveContract(Type type);
	}
	internal interface IMetadataTypeAttribute
	{
		Type MetadataClassType { get; }

	}
	public interface IValueProvider
	{
		void SetValue(object target, object value);
		object GetValue(object target);
	}
	public delegate object ObjectConstructor<T>(params object[] args);
}
