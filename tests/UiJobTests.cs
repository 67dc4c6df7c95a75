/*
 * Tests the game scene through its UI: each fact starts the game, then drives it by calling
 * managers, setting sliders or sending scripted input through Do, and reads back texts, sprites,
 * colors and positions from paths in the scene hierarchy. The helpers StartGame, Obj, Text,
 * Active, Shown and Do come from the SceneTest base. Positions and colors are compared through
 * ToString, so the assertions hold at the rounding that ToString prints and not at full float
 * precision.
 */
using System.Linq;
using TMPro;
using TorbeLor;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

// One test a feature for the views and controls of the game scene.
public class UiJobTests : SceneTest
{
    /// <summary>
    /// Parent of the GoodsItem children that the goods popup fills, one for each goods entry passed
    /// to SOpenPopupGoods.
    /// </summary>
    const string StrGoods = "GameUIMgr/Popup/popupGoods/goods";

    /// <summary>
    /// Compares the formatted strings, so two colors that differ only below the printed rounding
    /// still count as equal.
    /// </summary>
    static void AssertColor(Color clrexpected, Color clr)
    {
        Assert.Equal(clrexpected.ToString(), clr.ToString());
    }

    [Fact]
    public void SavedLanguageIsUsedAndTextsSwitch()
    {
        StartGame();
        Assert.Equal("Quest", Text("GameUIMgr/Main/bottom/btnQuest/txt"));
        // The first start stores English under the "language" key; -1 is only the fallback when
        // the key is absent.
        Assert.Equal((int)SystemLanguage.English, ES3.Load<int>("language", -1));

        // Saving Korean and starting again checks that startup reads the stored value, and
        // SetLanguage plus SReLocalize then checks a switch at run time.
        ES3.Save<int>("language", (int)SystemLanguage.Korean);
        PlayerLoop.Reset();
        StartGame();
        Assert.Equal("퀘스트", Text("GameUIMgr/Main/bottom/btnQuest/txt"));
        SingleMgr.SetLanguage(SystemLanguage.Japanese);
        QuestMgr.SReLocalize();
        Assert.Equal("クエスト", Text("GameUIMgr/Main/bottom/btnQuest/txt"));
    }

    [Fact]
    public void GoodsShowIconGradeStarsAndCount()
    {
        StartGame();
        // Each entry is built from three numbers; the expected values below show the third becomes
        // the count text, so 5, 1 and 2.
        GameUIMgr.SOpenPopupGoods(new[] { new nGoods(100, 11, 5), new nGoods(201, 9, 1), new nGoods(600, 405, 2) });
        GoodsItem[] items = Obj(StrGoods).GetComponentsInChildren<GoodsItem>();
        Assert.Equal(new[] { "5", "1", "2" }, items.Select(x => x.transform.Find("txtCount").GetComponent<TextMeshProUGUI>().text));
        // The first expected icon is taken from AddressableMgr itself, with ?. so a missing icon
        // is compared as a null name.
        Assert.Equal(new[] { AddressableMgr.GetIcon(100, 11)?.name, "wp3", "box400" }, items.Select(x => x.transform.Find("icon").GetComponent<Image>().sprite?.name));
        // Enabled star images per item, 0, 1 and 2, run alongside the rarity image being off only
        // for the first item.
        Assert.Equal(new[] { 0, 1, 2 }, items.Select(x => x.transform.Find("stars").GetComponentsInChildren<Image>().Count(s => s.enabled)));
        Assert.Equal(new[] { false, true, true }, items.Select(x => x.transform.Find("rarity").GetComponent<Image>().enabled));
        TextMeshProUGUI txtrarity = items[1].transform.Find("txtRarity").GetComponent<TextMeshProUGUI>();
        Assert.True(txtrarity.enabled);
        Assert.Equal("B", txtrarity.text);

        // a reward item shown for a color (no icon), then for a pet, shows the pet's icon
        GoodsItemRewardList reward = Object.Instantiate(items[0]).gameObject.AddComponent<GoodsItemRewardList>();
        reward.SetGoods(411, 1, 1);
        reward.SetGoods(241, 1, 1);
        Assert.True(reward.transform.Find("icon").GetComponent<Image>().enabled);

        // an item whose prefab has no rarity-letter image shows an empty pet slot and a skill, and toggles its content
        GoodsItem bare = Object.Instantiate(items[0]);
        // Removing imgRarity and waiting one short frame means the SetGoods calls below run on an
        // item without that child and must still work.
        Object.Destroy(bare.transform.Find("imgRarity").gameObject);
        Do("wait 0.034");
        bare.SetGoods(242, -1, 1);
        bare.SetGoods(251, 1, 1);
        bare.SetActiveContent(icon: false);
        Assert.False(bare.transform.Find("icon").GetComponent<Image>().enabled);
    }

    [Fact]
    public void ListCellsAreFilledAndSelected()
    {
        StartGame();
        // Two of each of five boxes, added in an order that is not the order the icons come back
        // in.
        foreach (int ibox in new[] { 405, 401, 1, 402, 403 })
        {
            DataHandler.AddBox(ibox, 2);
        }
        SingleMgr.MoveContent(eEventMoveType.BagConsume);
        Do("wait 0.034");
        EScrConsume[] cells = Obj("BagMgr/UI/panels/consume/list/Container").GetComponentsInChildren<EScrConsume>();
        Assert.Equal(new[] { "Cell0000", "Cell0001" }, cells.Select(x => x.name));
        // Five goods split across two cells; box 1 comes first in the list although it was added
        // third.
        Assert.Equal(new[] { "box1", "box400", "box400", "box400", "box400" },
            cells.SelectMany(x => x.GetComponentsInChildren<GoodsItem>()).Select(x => x.transform.Find("icon").GetComponent<Image>().sprite.name));
        Assert.True(cells[1].transform.Find("badges/badge0").gameObject.activeSelf);
        Assert.False(cells[1].transform.Find("badges/badge1").gameObject.activeSelf);

        // Selecting slot 0 of the second cell moves the selection marker there and asks to use
        // goods 600/405; the dialog is then closed with No so the chat part starts with no popup
        // open.
        cells[1].OnBtnSelect(0);
        Assert.True(cells[1].transform.Find("select").gameObject.activeSelf);
        Assert.False(cells[0].transform.Find("select").gameObject.activeSelf);
        Assert.Equal("Use " + FormatString.GetGoodsName(600, 405) + "?", Text("GameUIMgr/Popup/popup2/txtMsg"));
        Do("click PopupSet.OnClickPopup2No");

        // chat: the system line offers nothing; another player's message offers to block them, which drops their
        // messages and lists them; unblock takes the row away
        ChatMgr.SReceiveChat("u-101", "Mira", "hello", 2, 57, 3);
        Do("wait 0.034", "click ChatMgr/UI/chat/Container/Cell0000.BtnSelf");
        Assert.False(Active("GameUIMgr/Popup/popup2"));
        Do("click ChatMgr/UI/chat/Container/Cell0001.BtnSelf");
        Assert.Equal("Block Mira?", Text("GameUIMgr/Popup/popup2/txtMsg"));
        // After Yes, only one chat row is left and Mira is listed in the block list; clicking that
        // row empties it.
        Do("click PopupSet.OnClickPopup2Yes", "wait 0.034");
        Assert.Single(Obj("ChatMgr/UI/chat/Container").GetComponentsInChildren<EScrChat>());
        Assert.Equal(new[] { "Mira" }, Obj("ChatMgr/UI/block/Container").GetComponentsInChildren<TMPro.TextMeshProUGUI>().Where(x => x.name == "txtName").Select(x => x.text));
        Do("click ChatMgr/UI/block/Container/Cell0000.BtnSelf", "wait 0.034");
        Assert.Empty(Obj("ChatMgr/UI/block/Container").GetComponentsInChildren<EScrChatBlock>());
    }

    [Fact]
    public void ColorTestSlidersTintTheCharacter()
    {
        StartGame();
        Do("click ColorTestMgr.OpenColor", "wait 0.1");
        Assert.True(Active("ColorTestMgr/UI"));
        Assert.False(Shown("BattleMgr/Battle"));
        Image imghair = Obj("ColorTestMgr/UI/char/hair").GetComponent<Image>();
        // Base hair color in 0–255 steps: 165, 150 and 215, each divided by 255.
        Color clrbase = new Color(165 / 255f, 150 / 255f, 215 / 255f);
        AssertColor(clrbase, imghair.color);

        Obj("ColorTestMgr/UI/sldHairR").GetComponent<Slider>().value = 1f;
        Obj("ColorTestMgr/UI/sldHair2B").GetComponent<Slider>().value = 0f;
        Obj("ColorTestMgr/UI/sldEyeG").GetComponent<Slider>().value = 0.5f;
        // A slider value of 1 shows as 255, so the label is the 0–1 value times 255.
        Assert.Equal("255", Text("ColorTestMgr/UI/sldHairR/txt"));
        Assert.Equal(1f, imghair.color.r);
        Assert.Equal(0f, Obj("ColorTestMgr/UI/char/hair2").GetComponent<Image>().color.b);
        Assert.Equal(0.5f, Obj("ColorTestMgr/UI/char/eye").GetComponent<Image>().color.g);
        Do("click ColorTestMgr.ResetColor");
        AssertColor(clrbase, imghair.color);

        // Only an applied color survives closing: after Apply and Close the slider is set to 0,
        // yet reopening shows red 1 on the hair.
        Obj("ColorTestMgr/UI/sldHairR").GetComponent<Slider>().value = 1f;
        Do("click ColorTestMgr.ApplyColor", "click ColorTestMgr.CloseColor");
        Assert.False(Active("ColorTestMgr/UI"));
        Assert.True(Shown("BattleMgr/Battle"));
        Assert.True(Shown("GameUIMgr/Main"));
        Obj("ColorTestMgr/UI/sldHairR").GetComponent<Slider>().value = 0f;
        Do("click ColorTestMgr.OpenColor");
        Assert.Equal(1f, imghair.color.r);
    }

    [Fact]
    public void WrapperIsDraggedAndClamped()
    {
        StartGame();
        Transform trfwrapper = Obj("ObjectDrag/wrapper");
        // Pressing at 540,960 places the wrapper at once; moving 96 pixels right and 96 down then
        // shifts it by 0.5 on x and y.
        Do("mouse down 540 960");
        Assert.Equal(new Vector3(-1.5f, 16.2f, -1f).ToString(), trfwrapper.position.ToString());
        Do("mouse move 636 1056");
        Assert.Equal(new Vector3(-1f, 16.7f, -1f).ToString(), trfwrapper.position.ToString());
        // A move far outside the screen ends at the clamped corner, 2.1, 14.2 and z -0.023, and a
        // later click without a move leaves it there.
        Do("mouse move 2000 0", "mouse up 2000 0");
        Assert.Equal(new Vector3(2.1f, 14.2f, -0.023f).ToString(), trfwrapper.position.ToString());
        Do("mouse down 10 10", "mouse up 10 10");
        Assert.Equal(new Vector3(2.1f, 14.2f, -0.023f).ToString(), trfwrapper.position.ToString());

        // a touch cancelled while the button is still down puts the wrapper back and drags no more
        Do("mouse down 1060 576", "mouse move 900 700");
        // Cancelling mid-drag returns the wrapper to where it was before the press, and the later
        // move and release do not move it.
        Obj("ObjectDrag").GetComponent<ObjectDrag>().TouchCancel();
        Do("mouse move 800 800", "mouse up 800 800");
        Assert.Equal(new Vector3(2.1f, 14.2f, -0.023f).ToString(), trfwrapper.position.ToString());
    }

    [Fact]
    public void TracersFollowTheWrapper()
    {
        StartGame();
        Transform trfwrapper = Obj("ObjectDrag/wrapper"), trftrace = Obj("ObjectDrag/trace"), trfsmooth = Obj("ObjectDrag/traceSmooth");
        Vector3 v3from = trfsmooth.position;
        trfwrapper.position = new Vector3(1f, 15f, 0f);
        Do("wait 0.034");
        // After one short frame the plain tracer matches the wrapper exactly, while the smooth one
        // has covered an eighth of the gap: Lerp(a, b, 0.125) = a + (b − a) × 0.125.
        Assert.Equal(trfwrapper.position, trftrace.position);
        Assert.Equal(Vector3.Lerp(v3from, trfwrapper.position, 0.125f).ToString(), trfsmooth.position.ToString());
        // Two seconds is long enough for the smooth tracer to match at ToString rounding.
        Do("wait 2");
        Assert.Equal(trfwrapper.position.ToString(), trfsmooth.position.ToString());
    }

    [Fact]
    public void ButtonTintsItsSecondGraphicByState()
    {
        StartGame();
        Do("click GameUIMgr.OnClickMenu");
        ButtonIV btn = Obj("GameUIMgr/Main/menu/btnColor").GetComponent<ButtonIV>();
        TextMeshProUGUI txt = btn.transform.Find("txt").GetComponent<TextMeshProUGUI>();
        // The label follows the button state: 0.8 grey while pressed, white when released, 0.5
        // grey when not interactable.
        btn.OnPointerDown(null);
        AssertColor(new Color(0.8f, 0.8f, 0.8f), txt.color);
        btn.OnPointerUp(null);
        AssertColor(Color.white, txt.color);
        btn.interactable = false;
        AssertColor(new Color(0.5f, 0.5f, 0.5f), txt.color);
    }

    [Fact]
    public void CutoutMaskInvertsTheStencil()
    {
        StartGame();
        CutoutMaskUI cutout = Obj("GameUIMgr/Main/menu/cutout").GetComponent<CutoutMaskUI>();
        Material mat = cutout.materialForRendering;
        // NotEqual as the stencil test draws where the stencil differs from the reference, the
        // reverse of a normal mask; the rendering material is also a separate object from the
        // component's material.
        Assert.Equal((int)CompareFunction.NotEqual, mat.GetInt("_StencilComp"));
        Assert.NotSame(cutout.material, mat);
    }

    [Fact]
    public void ButtonsPlayThePressSound()
    {
        StartGame();
        // The source's child index is the enum value plus one, so if BtnPress were 0 it would be
        // child 1.
        AudioSource sfx = Obj("SoundMgr").GetChild(1 + (int)SoundName.BtnPress).GetComponent<AudioSource>();
        sfx.Stop();
        Do("click btnQuest.SFXBtnPress");
        Assert.True(sfx.isPlaying);

        SingleMgr.MoveContent(eEventMoveType.SettingSys);
        // After toggle 1 in the system settings, the same button press must leave the source
        // silent.
        Do("click SettingMgr.OnClickToggle 1");
        sfx.Stop();
        Do("click btnQuest.SFXBtnPress");
        Assert.False(sfx.isPlaying);
    }
}
