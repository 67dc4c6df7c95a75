/*
 * Shared constants: scale vectors, UI colors and rarity tables that share one index.
 */
using UnityEngine;

public static class Global
{
    public static readonly Vector3 V3_1 = new Vector3(1f, 1f, 1f);
    /// <summary>
    /// x is negated to mirror a scale horizontally. oneRev holds the same value.
    /// </summary>
    public static readonly Vector3 V3_1XRev = new Vector3(-1f, 1f, 1f);
    public static readonly Vector3 oneRev = new Vector3(-1f, 1f, 1f);

    public static readonly Color CLR_White = new Color(1f, 1f, 1f);
    public static readonly Color CLR_TextYellow = new Color(1f, 0.8627451f, 0.2f);
    public static readonly Color CLR_BackCos = new Color(0.5019608f, 0.3921569f, 0.7058824f);
    public static readonly Color CLR_BackPetSpirit = new Color(0.2745098f, 0.5882353f, 0.6666667f);

    // index: rarity (0 = none, 1 D ~ 7 SR)
    public static readonly string[] STR_Rarity = new string[] { "", "D", "C", "B", "A", "S", "SS", "SR" };

    /// <summary>
    /// Uses the same index as STR_Rarity, with eight entries where 0 is "none". These are the
    /// brighter text colors.
    /// </summary>
    public static readonly Color[] CLR_RarityFront = new Color[]
    {
        new Color(1f, 1f, 1f),
        new Color(0.6666667f, 0.6666667f, 0.6666667f),
        new Color(0.3529412f, 0.8235294f, 0.3529412f),
        new Color(0.2745098f, 0.5490196f, 1f),
        new Color(1f, 0.3137255f, 0.3137255f),
        new Color(0.7058824f, 0.3921569f, 1f),
        new Color(1f, 0.8627451f, 0.2f),
        new Color(1f, 0.5490196f, 0.1568628f),
    };

    /// <summary>
    /// Uses the same eight-entry index as CLR_RarityFront, holding the darker background shade for
    /// each rarity.
    /// </summary>
    public static readonly Color[] CLR_RarityBack = new Color[]
    {
        new Color(0.3137255f, 0.3137255f, 0.3529412f),
        new Color(0.3921569f, 0.3921569f, 0.3921569f),
        new Color(0.1960784f, 0.4313726f, 0.1960784f),
        new Color(0.1568628f, 0.2745098f, 0.5490196f),
        new Color(0.5490196f, 0.1568628f, 0.1568628f),
        new Color(0.3921569f, 0.1960784f, 0.5490196f),
        new Color(0.5490196f, 0.4705882f, 0.1176471f),
        new Color(0.5490196f, 0.2745098f, 0.07843138f),
    };
}
