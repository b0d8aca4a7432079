// Stand-in for Unity's engine part: Camera (no rendering; Camera.main).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The first enabled camera on an active in-scene object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var cam in Host.Active<Camera>())
                    if (cam.enabled && cam.gameObject.tag == "MainCamera") return cam;
                return null;
            }
        }
    }
}
