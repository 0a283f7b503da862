/*
 * Build identification and fixed SDK settings: version and build strings, the SDK name, the Java
 * class AndroidHandler uses as its proxy, resource paths and a settings key.
 */
using UnityEngine;

namespace Ixdalor.Core.Base.Common
{ 
 public class Const {
   public const string SDKVersion = "0.7.0";
   public const string BUILD_HASH = "6f5feb3";
   public const string BUILD_TIME = "20170222_1952";

   internal static string SDKIxdalorName = "FensaTec";   
   internal const string SDKIdentifier = "Ad"; 
   /// <summary>
   /// ToLower cannot run in a const initialiser, so this is a static field set when the type
   /// initialises.
   /// </summary>
   internal static string SDKName = "unity-" + SDKIdentifier.ToLower(); //exp:unity-ad 
   
   internal const bool DEVELOP_MODE = false;
   
   //Android
   internal const string UNITYPROXY_CLASS = "com.ixdalor.unity.core.UnityProxy";
   
   //Prefab
   public const string IXDALOR_ASSESTS_BASE = "Assets/Ixdalor/Resources/";
   public const string BRIDAFEN_APP_CONFIG = "Assets/Ixdalor/Resources/Settings/bridafen_app_config.xml";
   
   //setting in xml
   public const string ENABLE_DEBUG_LOG = "Settings/ENABLE_DEBUG_LOG";
  }
}
