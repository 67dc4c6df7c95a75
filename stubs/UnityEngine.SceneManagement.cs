// Stand-in for UnityEngine.SceneManagement: nothing of it is called; the class lets `using UnityEngine.SceneManagement;` resolve.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
