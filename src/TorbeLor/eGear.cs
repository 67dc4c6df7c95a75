/*
 * Ranks gear grades from 1 to 8; each name carries its number and a colour.
 */
namespace TorbeLor
{
    public enum eGear
    {
        g01Gray = 1,
        g02Green = 2,
        g03Blue = 3,
        g04Red = 4,
        g05Purple = 5,
        g06Yellow = 6,
        g07Orange = 7,
        g08Rainbow = 8,
    }
}
