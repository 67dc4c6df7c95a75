/*
 * Declares one property type, DIAMOND, numbered 100.
 */
namespace TorbeLor
{
    public enum ePropertyType
    {
        DIAMOND = 100,
    }
}
