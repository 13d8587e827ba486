// Stand-in for Unity's VisualEffect: it stores its floats and plays nothing; not Unity itself.
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void Play() { }
        public void SetFloat(string name, float f) => floats[name] = f;
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0;
    }
}
