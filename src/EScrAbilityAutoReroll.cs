/*
 * List cell for one auto-reroll ability option. It shows the option's name and a checkbox whose
 * check mark and name colour follow the selection stored in EnhanceMgr. Toggling the box sends the
 * new value back to EnhanceMgr under the cell's itemID.
 */
using TMPro;
using TorbeLor;
using UnityEngine;
using UnityEngine.UI;

public class EScrAbilityAutoReroll : EScrCell
{
    Toggle tglSelect;

    TextMeshProUGUI txtCheck;
    TextMeshProUGUI txtName;

    eRarity rarity;

    public override void InitCell()
    {
        tglSelect = transform.Find("CheckBox").GetComponent<Toggle>();
        txtCheck = tglSelect.transform.Find("CheckV").GetComponent<TextMeshProUGUI>();
        txtName = transform.Find("txtAbility").GetComponent<TextMeshProUGUI>();
    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();
        SetData(itemID);
    }

    public override void SetData(int itemid)
    {
        itemID = itemid;

        txtName.text = FormatString.TextEffectTitle(EnhanceMgr.SGetEfcAddAutoType(itemid));

        //이상 현재 값
        SetSelected(EnhanceMgr.SGetEfcAddAutoSelect(itemid));
     }

    public void OffTextColor()
    {
        txtName.color = new Color(1f, 1f, 1f);
    }
    
    public void isOnFalse()
    {
        tglSelect.SetIsOnWithoutNotify(false);
    }
    
    public void SetText(string strtext)
    {
        txtName.text = strtext;
    }

    public bool IsSelected()
    {
        return tglSelect.isOn;        
    }

    /// <summary>
    /// The check mark, the yellow or white name colour and the toggle state are set together.
    /// SetIsOnWithoutNotify keeps a refresh from raising the toggle's value-changed event.
    /// </summary>
    public void SetSelected(bool bselect)
    {
        txtCheck.enabled = bselect;
        if (bselect)
            txtName.color = Global.CLR_TextYellow;
        else
            txtName.color = Global.CLR_White;

        tglSelect.SetIsOnWithoutNotify(bselect);
    }

    /// <summary>
    /// Unlike SetSelected, this assigns isOn directly, so the toggle's value-changed listeners run.
    /// </summary>
    public void SetToggle()
    {
        tglSelect.isOn = true;
    }

    public void ToggleSelect(bool bselect)
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        // Plays the press sound and stores the selection under this cell's itemID.
        EnhanceMgr.SToggleSelect(itemID, bselect);        
    }
}
