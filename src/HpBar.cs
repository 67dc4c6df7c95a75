/*
 * A UI health bar that follows a world-space target. Init must run first to cache the cameras, the
 * root and the slider. SetTarget shows and places the bar, and LateUpdate re-places it after
 * movement. The bar hides itself when the target is deactivated.
 */
using UnityEngine;
using UnityEngine.UI;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class HpBar : MonoBehaviour
{
    private Camera camMain;
    private Camera camUI;
    private RectTransform trfRoot;
    private Transform trfSelf;
    private Slider sldHp;

    private Transform trfTarget;
    private Vector2 v2Add;

    public void Init(Camera cammain, Camera camui, RectTransform trfroot)
    {
        camMain = cammain;
        camUI = camui;
        trfRoot = trfroot;
        trfSelf = transform;
        sldHp = GetComponent<Slider>();
    }

    // follows the target, v2add above its feet
    public void SetTarget(Transform trftarget, Vector2 v2add)
    {
        trfTarget = trftarget;
        v2Add = v2add;
        gameObject.SetActive(true);
        Trace();
    }

    public void SetHp(float frate)
    {
        sldHp.value = frate;
    }

    public void Hide()
    {
        trfTarget = null;
        gameObject.SetActive(false);
    }

    private void Trace()
    {
        Vector3 v3pos = trfTarget.position;
        // The offset is added in world units before projection, and the target's z is kept.
        Vector2 v2screenPos = camMain.WorldToScreenPoint(new Vector3(v3pos.x + v2Add.x, v3pos.y + v2Add.y, v3pos.z));
        // Maps the screen point into trfRoot's local space through the UI camera.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(trfRoot, v2screenPos, camUI, out Vector2 v2local);
        trfSelf.localPosition = new Vector3(v2local.x, v2local.y, 0f);
    }

    private void LateUpdate()
    {
        // With no target, the bar keeps its last place.
        if (trfTarget == null)
            return;

        // activeSelf reads only the target's own flag, so a disabled parent does not hide the bar.
        if (trfTarget.gameObject.activeSelf == false)
        {
            Hide();
            return;
        }
        Trace();
    }
}
