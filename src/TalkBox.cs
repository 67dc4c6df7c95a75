/*
 * Shows a speech bubble on the UI that follows a world target for 2.5 seconds. Init caches the
 * cameras, root and label, hides the bubble, and must run before ShowTalk. ShowTalk restarts the
 * timer and places the bubble at once. LateUpdate then re-places it each frame until the time runs
 * out.
 */
using UnityEngine;
using TMPro;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class TalkBox : MonoBehaviour
{
    private const float F_ShowTime = 2.5f;

    private Camera camMain;
    private Camera camUI;
    private RectTransform trfRoot;
    private Transform trfSelf;
    private TextMeshProUGUI txtTalk;

    private Transform trfTarget;
    private float fAddY;
    private float fTimeLeft;

    public void Init(Camera cammain, Camera camui, RectTransform trfroot)
    {
        camMain = cammain;
        camUI = camui;
        trfRoot = trfroot;
        trfSelf = transform;
        txtTalk = trfSelf.Find("txt").GetComponent<TextMeshProUGUI>();
        gameObject.SetActive(false);
    }

    // a line over the speaker for a while
    public void ShowTalk(string strtalk, Transform trftarget, float faddy)
    {
        txtTalk.text = strtalk;
        trfTarget = trftarget;
        fAddY = faddy;
        fTimeLeft = F_ShowTime;
        gameObject.SetActive(true);
        Trace();
    }

    private void Trace()
    {
        Vector3 v3pos = trfTarget.position;
        // The point fAddY above the target goes to screen space through the main camera, then into
        // trfRoot's local space through the UI camera.
        Vector2 v2screenPos = camMain.WorldToScreenPoint(new Vector3(v3pos.x, v3pos.y + fAddY, v3pos.z));
        RectTransformUtility.ScreenPointToLocalPointInRectangle(trfRoot, v2screenPos, camUI, out Vector2 v2local);
        trfSelf.localPosition = new Vector3(v2local.x, v2local.y, 0f);
    }

    private void LateUpdate()
    {
        fTimeLeft -= Time.deltaTime;
        if (fTimeLeft <= 0f)
        {
            gameObject.SetActive(false);
            return;
        }
        Trace();
    }
}
