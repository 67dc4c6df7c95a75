// Stand-in for UnityEngine.Rendering.Universal (URP): Light2D, a light in the scene with its state, nothing lit.
namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1f;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
    }
}
