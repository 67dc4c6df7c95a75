// Stand-in for UnityEngine.Rendering: the stencil compare function a material is given.
namespace UnityEngine.Rendering
{
    public enum CompareFunction { NotEqual = 6 }
}
