// Stand-in for UnityEditor: the menu command that stops play mode (PlayerLoop.IsPlaying, read by Application.isPlaying).
namespace UnityEditor
{
    public static class EditorApplication
    {
        public static bool ExecuteMenuItem(string menuItemPath)
        {
            if (menuItemPath != "Edit/Play")
                return false;
            UnityEngine.PlayerLoop.IsPlaying = false;
            return true;
        }
    }
}
