// Stand-in for the Volume of Unity's render pipelines and URP's depth of field, so that Program's scripts run on
// .NET. It renders nothing: it only holds the values that the scripts set.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject { }

    public class FloatParameter
    {
        public float value;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            // OfType also matches subclasses of T, unlike Unity, which matches only the exact
            // type.
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class Volume : MonoBehaviour
    {
        public VolumeProfile profile;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class DepthOfField : VolumeComponent
    {
        public FloatParameter focusDistance = new FloatParameter();
    }
}
