/*
 * Declares one gold type value, g00_Access, numbered 0.
 */
namespace TorbeLor
{
    public enum eGoldType
    {
        g00_Access = 0,
    }
}
