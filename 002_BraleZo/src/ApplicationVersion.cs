/*
 * Exposes the application version as one constant string, "2.3.1".
 */
using UnityEngine;
using System.Security.Cryptography;
public static class ApplicationVersion
{
	public const string VERSION = "2.3.1";
}
