// Stands in for Unity's UnityEngine.VR and UnityEngine.SocialPlatforms: the engine can't be had here.
// The files only import these namespaces; each holds the one type that names it.
namespace UnityEngine.VR
{
    public static class VRSettings
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
    }
}
