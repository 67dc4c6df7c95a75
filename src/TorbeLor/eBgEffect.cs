/*
 * Lists background effect kinds: None as 0 and two bubble variants.
 */
namespace TorbeLor
{
    public enum eBgEffect
    {
        None = 0,
        BubbleBlue = 1,
        BubbleWhite = 2,
    }
}
