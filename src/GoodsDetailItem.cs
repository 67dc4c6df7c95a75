/*
 * Extends the goods item by looking up a level label and a badge object among its children in
 * Init.
 */
using TMPro;
using UnityEngine;

public class GoodsDetailItem : GoodsItem
{
    protected TextMeshProUGUI txtLv;
    protected GameObject goBadge;

    protected override void Init() {
        base.Init();
        this.txtLv = base.transform.Find("txtLv").GetComponent<TextMeshProUGUI>();
        this.goBadge = base.transform.Find("badge").gameObject;

    }
}
