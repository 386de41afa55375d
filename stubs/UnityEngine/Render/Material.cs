// Stand-in for UnityEngine.Material: keeps the shader properties set on it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        public void SetVector(string name, Vector4 value) { m_Properties[name] = value; }
    }
}
