/*
 * Declares a single achievement condition value, COMP, numbered 1.
 */
namespace TorbeLor
{
    public enum eAchvCond
    {
        COMP = 1,
    }
}
