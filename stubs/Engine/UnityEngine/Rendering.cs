// Stand-in for the engine's render pipeline API (UnityEngine.Rendering, .Universal): volumes and
// their override components hold values only.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public class VolumeParameter<T>
    {
        [SerializeField] protected T m_Value;
        public virtual T value { get => m_Value; set => m_Value = value; }
    }

    public class ClampedFloatParameter : VolumeParameter<float>
    {
        public float min, max;
        public ClampedFloatParameter(float value, float min, float max) { this.min = min; this.max = max; m_Value = value; }
        public override float value { get => m_Value; set => m_Value = Mathf.Clamp(value, min, max); }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new();

        /// <summary>
        /// overrides is ignored and a type that is already present is appended again, while Unity
        /// sets each parameter's override flag and throws when the type is already present.
        /// </summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            var c = CreateInstance<T>();
            components.Add(c);
            return c;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class Volume : Behaviour
    {
        [SerializeField] VolumeProfile m_Profile;
        public VolumeProfile profile { get => m_Profile ??= ScriptableObject.CreateInstance<VolumeProfile>(); set => m_Profile = value; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ChromaticAberration : VolumeComponent
    {
        public ClampedFloatParameter intensity = new(0, 0, 1);
    }
}
