/*
 * Drives a color-test screen where sliders edit two hair colors and an eye color on a character
 * view. OpenColor hides the battle and main canvases and shows the test UI. The first open runs
 * Init, and later opens restore the last applied colors through ResetColor. Slider handlers copy
 * slider values into the working colors, show them as 0–255 text and push them to ivChar.
 * ApplyColor saves the working colors as the reset point, and the iLoading counter makes the
 * public entry points return early while another one is running.
 */
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ColorTestMgr : MonoBehaviour
{
    // 머리색: 보라 + 빨강
    
    private static readonly Color ClrBaseHair = new Color(165/255f, 150/255f, 215/255f);
    private static readonly Color ClrBaseHair2 = new Color(255/255f, 124/255f, 192/255f);
    private static readonly Color ClrBaseEye = new Color(255/255f, 131/255f, 206/255f);
    
    [Header("UI")]
    [SerializeField] private Canvas canvasBattle;
    [SerializeField] private Canvas canvasMain;
    [SerializeField] private GameObject goCanvasUI;
    [SerializeField] private TextMeshProUGUI txtT;
    [SerializeField] private IVCharUI ivChar;
    [SerializeField] private Slider sldHairR, sldHairG, sldHairB;
    [SerializeField] private Slider sldHair2R, sldHair2G, sldHair2B;
    [SerializeField] private Slider sldEyeR, sldEyeG, sldEyeB;
    [SerializeField] private TextMeshProUGUI txtHairR, txtHairG, txtHairB;
    [SerializeField] private TextMeshProUGUI txtHair2R, txtHair2G, txtHair2B;
    [SerializeField] private TextMeshProUGUI txtEyeR, txtEyeG, txtEyeB;
    
    /// <summary>
    /// Re-entry guard: public entry points return while it is above zero, and each raises it on
    /// entry and lowers it before leaving.
    /// </summary>
    private int iLoading = 0;

    /// <summary>
    /// Working colors, edited live by the sliders.
    /// </summary>
    private Color clrHair, clrHair2, clrEye;
    /// <summary>
    /// Last applied colors, the target of ResetColor and the state restored when the screen is
    /// reopened.
    /// </summary>
    private Color clrBefHair, clrBefHair2, clrBefEye;
    /// <summary>
    /// Stays true until the first OpenColor starts Init.
    /// </summary>
    private bool bInitNeed = true;
    
    private static string[] StrCostumes = new string[]
    {
        "skeleton",
        "skeleton22",
    };
    
    /// <summary>
    /// Waits one frame first, so the body runs after OpenColor has lowered iLoading again. Then it
    /// sets the base colors as both the working and the saved colors.
    /// </summary>
    private IEnumerator Init()
    {
        yield return null;

        // 초기화, 로직 재활용
        clrHair = ClrBaseHair;
        clrHair2 = ClrBaseHair2;
        clrEye = ClrBaseEye;
        
        clrBefHair = clrHair;
        clrBefHair2 = clrHair2;
        clrBefEye = clrEye;
        
        sldHairR.SetValueWithoutNotify(clrHair.r);
        sldHairG.SetValueWithoutNotify(clrHair.g);
        // R and G are set silently, while setting B through value fires the change event when it
        // differs, so a listener sees all three channels already set.
        sldHairB.value = clrHair.b;

        sldHair2R.SetValueWithoutNotify(clrHair2.r);
        sldHair2G.SetValueWithoutNotify(clrHair2.g);
        sldHair2B.value = clrHair2.b;
        
        sldEyeR.SetValueWithoutNotify(clrEye.r);
        sldEyeG.SetValueWithoutNotify(clrEye.g);
        sldEyeB.value = clrEye.b;;
        
        // ALoadClothComp receives the loaded texture and applies it as the costume.
        AddressableMgr.LoadClothSpine(1, ALoadClothComp);
    }

    public void OpenColor()
    {
        if (iLoading > 0)
            return;

        iLoading++;

        txtT.text = "Color Test";

        goCanvasUI.SetActive(true);
        canvasBattle.enabled = false;
        canvasMain.enabled = false;
        
        // 처음 로딩시만 색 초기화
        if (bInitNeed)
        {
            bInitNeed = false;
            StartCoroutine(Init());
        }
        else // 처음 초기화 하는게 아니면 최종화된 색으로 초기화
        {
            // ResetColor returns at once while iLoading is above zero, so the counter is lowered
            // around the call and raised again afterwards.
            iLoading--;
            ResetColor();
            iLoading++;
        }
        
        iLoading--;
    }
    
    public void CloseColor()
    {
        if (iLoading > 0)
            return;

        iLoading++;
        
        goCanvasUI.SetActive(false);
        canvasBattle.enabled = true;
        canvasMain.enabled = true;
        
        iLoading--;
    }
    
    // 슬라이더값 갱신시
    public void OnUpdateSliderHair()
    {
        clrHair.r = sldHairR.value;
        clrHair.g = sldHairG.value;
        clrHair.b = sldHairB.value;
        
        // Shows the 0–1 slider value as 0–255, rounding up: a value of 0.5 gives 127.5, shown as
        // 128.
        txtHairR.text = Mathf.CeilToInt(sldHairR.value * 255f).ToString();
        txtHairG.text = Mathf.CeilToInt(sldHairG.value * 255f).ToString();
        txtHairB.text = Mathf.CeilToInt(sldHairB.value * 255f).ToString();
        
        ivChar.SetHairColor(clrHair);
    }
    
    public void OnUpdateSliderHair2()
    {
        clrHair2.r = sldHair2R.value;
        clrHair2.g = sldHair2G.value;
        clrHair2.b = sldHair2B.value;
        
        txtHair2R.text = Mathf.CeilToInt(sldHair2R.value * 255f).ToString();
        txtHair2G.text = Mathf.CeilToInt(sldHair2G.value * 255f).ToString();
        txtHair2B.text = Mathf.CeilToInt(sldHair2B.value * 255f).ToString();
        
        ivChar.SetHair2Color(clrHair2);
    }
    
    public void OnUpdateSliderEye()
    {
        clrEye.r = sldEyeR.value;
        clrEye.g = sldEyeG.value;
        clrEye.b = sldEyeB.value;
        
        txtEyeR.text = Mathf.CeilToInt(sldEyeR.value * 255f).ToString();
        txtEyeG.text = Mathf.CeilToInt(sldEyeG.value * 255f).ToString();
        txtEyeB.text = Mathf.CeilToInt(sldEyeB.value * 255f).ToString();
        
        ivChar.SetEyeColor(clrEye);
    }
    
    public void ResetColor()
    {
        if (iLoading > 0)
            return;

        iLoading++;
        
        // Each value assignment can fire that slider's change event, so the views update as the
        // channels are restored.
        sldHairR.value = clrBefHair.r;
        sldHairG.value = clrBefHair.g;
        sldHairB.value = clrBefHair.b;

        sldHair2R.value = clrBefHair2.r;
        sldHair2G.value = clrBefHair2.g;
        sldHair2B.value = clrBefHair2.b;
        
        sldEyeR.value = clrBefEye.r;
        sldEyeG.value = clrBefEye.g;
        sldEyeB.value = clrBefEye.b;;
        
        iLoading--;
    }
    
    public void ApplyColor()
    {
        if (iLoading > 0)
            return;

        iLoading++;
        
        // Color is a struct, so these saved copies stay fixed while the sliders keep editing the
        // working colors.
        clrBefHair = clrHair;
        clrBefHair2 = clrHair2;
        clrBefEye = clrEye;
        
        iLoading--;
    }
    
    private void ALoadClothComp(Texture2D txtSkel)
    {
        ivChar.SetCostume(txtSkel);
        
    }
}
