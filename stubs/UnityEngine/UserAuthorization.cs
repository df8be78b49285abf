// Stand-in for UnityEngine.UserAuthorization (the Unity engine is not available here): the kinds of device access that
// a permission check names.
namespace UnityEngine
{
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }
}
