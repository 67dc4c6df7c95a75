/*
 * Sets the costume texture and the hair, second hair and eye colors on UI character parts.
 * SetCostume changes the assigned material itself, so anything using that material shows the
 * change.
 */
using UnityEngine;
using UnityEngine.UI;

public class IVCharUI : MonoBehaviour
{
    [SerializeField] private Material matCloth;
    [SerializeField] private Image imgHair;
    [SerializeField] private Image imgHair2;
    [SerializeField] private Image imgEye;

    public void SetCostume(Texture2D tx2dcloth)
    {
        matCloth.mainTexture = tx2dcloth;
    }

    public void SetHairColor(Color clr)
    {
        imgHair.color = clr;
    }

    public void SetHair2Color(Color clr)
    {
        imgHair2.color = clr;
    }

    public void SetEyeColor(Color clr)
    {
        imgEye.color = clr;
    }
}
