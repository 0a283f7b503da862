/*
 * Calls a method by name on an object through reflection, invoking static methods without a
 * target. The result is false for a null object, null when no method matches, and otherwise the
 * method's return value.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
	public class DelegateUtils
	{
		public DelegateUtils ()
		{
		}
		public static object SendToDelegate(object delegateInstance,	string methodName, object[] methodParams)
		{
			if(delegateInstance == null)
			{
				return false;
			}
			Type type = delegateInstance.GetType();
			// GetMethod(string) finds public methods only, and it throws AmbiguousMatchException
			// when the name is overloaded.
			MethodInfo method = type.GetMethod( methodName );
			if( method != null )
			{
				if( method.IsStatic )
				{
					return method.Invoke( null, methodParams );
				}
				else
				{
					return method.Invoke( delegateInstance, methodParams );
				}
			}
			return null;
		}
	}
}
