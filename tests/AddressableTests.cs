/*
 * Checks the asset manager's icon lookup and its reference-counted loading of costume skeleton
 * data and weapon skins, stepping PlayerLoop frames until asynchronous loads deliver. The icon
 * test loads local data, starts the manager, waits for its pending load count to reach zero, then
 * plants named sprites in the goods icon cache so that lookups falling back to that cache give
 * known names. The costume test shows that requests for one id share a single load while it is in
 * flight, that each delivered request raises a count and each release lowers it, and that the
 * entry is dropped once the count reaches zero.
 */
using System;
using System.Collections.Generic;
using Spine;
using UnityEngine;
using Xunit;

public class AddressableTests : WorldTest
{
    /// <summary>
    /// Steps the loop in 0.1-second frames until the condition holds, giving up after 10 frames
    /// (one second of game time). It never fails by itself, so every caller asserts the outcome
    /// afterwards.
    /// </summary>
    static void FramesUntil(Func<bool> bdone)
    {
        for (int i = 0; i < 10 && !bdone(); i++)
            PlayerLoop.Frame(0.1f);
    }

    [Theory]
    [InlineData(100, 11, "g11")]
    [InlineData(201, 9, "wp3")]
    [InlineData(211, 5, "cape2")]
    [InlineData(212, 1, "hat1")]
    [InlineData(213, 1, "shoes1")]
    [InlineData(221, 1, "ear1")]
    [InlineData(222, 1, "neck1")]
    [InlineData(223, 1, "ring1")]
    [InlineData(231, 4, "trs4")]
    [InlineData(251, 5, "5")]
    [InlineData(252, 5, "1005")]
    [InlineData(421, 12, "c12")]
    [InlineData(422, 3, "w3")]
    [InlineData(411, 1, null)]
    [InlineData(241, 6, "6")]
    [InlineData(242, -1, "g1000242")]
    [InlineData(242, 6, "6")]
    [InlineData(600, 405, "box400")]
    [InlineData(600, -1, "g1000600")]
    [InlineData(800, 2, "2")]
    [InlineData(700, 1, "g1000700")]
    public void IconPerGoodsType(int itype, int icode, string strsprite)
    {
        // Local data and a finished manager start are needed before GetIcon can resolve anything.
        DataHandler.InitLocalData();
        AddressableMgr.Init(SingleMgr.I_Server);
        // Asserting right after the wait makes a load that did not settle within the 10 frames
        // fail here, not as a wrong icon name.
        FramesUntil(() => AddressableMgr.I_LoadingCnt <= 0);
        Assert.Equal(0, AddressableMgr.I_LoadingCnt);
        // The rows whose expected names start with "g" come from these planted sprites. For types
        // 242 and 600 with code -1, and for type 700, the expected key is 1000000 plus the type,
        // for example 242 giving g1000242.
        foreach (int key in new[] { 11, 1000242, 1000600, 1000700 })
        {
            // A 1x1 sprite with a centred pivot serves only as a named marker.
            Sprite spr = Sprite.Create(null, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            spr.name = "g" + key;
            // Writing straight into the cache's datas dictionary replaces any entry the manager
            // loaded for that key.
            AddressableMgr.goodsIcons.datas[key] = spr;
        }

        // The null-conditional lets a missing icon compare as null, which the row (411, 1, null)
        // expects.
        Assert.Equal(strsprite, AddressableMgr.GetIcon(itype, icode)?.name);
    }

    [Fact]
    public void CostumesLoadOnceCountedAndReleased()
    {
        List<string> cloths = new List<string>();
        AddressableMgr.LoadClothSpine(91, x => cloths.Add(x.name));
        AddressableMgr.LoadClothSpine(91, x => cloths.Add(x.name));
        // Both requests are still pending, so the count stays 0 until the load delivers.
        Assert.Equal("addr loading True, count 0, valid False", AddressableMgr.GetCosInfo(91));
        FramesUntil(() => cloths.Count == 2);
        Assert.Equal(new[] { "c91", "c91" }, cloths);
        // The shared load answered both requests, which raised the count to 2.
        Assert.Equal("addr loading False, count 2, valid True", AddressableMgr.GetCosInfo(91));

        AddressableMgr.LoadClothSpine(91, x => cloths.Add(x.name));
        // With the entry already loaded, the third request is answered at once, with no frame
        // stepped, and the count becomes 3.
        Assert.Equal(3, cloths.Count);
        AddressableMgr.ReleaseClothSpine(91);
        // Two releases take the count from 3 to 1, so the entry stays cached.
        AddressableMgr.ReleaseClothSpine(91);
        Assert.Equal("addr loading False, count 1, valid True", AddressableMgr.GetCosInfo(91));
        AddressableMgr.ReleaseClothSpine(91);
        // The third release reaches zero and removes the entry altogether.
        Assert.Equal("Not Contain", AddressableMgr.GetCosInfo(91));

        List<Skin> skins = new List<Skin>();
        AddressableMgr.LoadWeaponSpine(92, skins.Add);
        AddressableMgr.LoadWeaponSpine(92, skins.Add);
        FramesUntil(() => skins.Count == 2);
        Assert.Equal(2, skins.Count);
        Assert.NotNull(skins[0]);
        // Both pending requests receive the same Skin instance.
        Assert.Same(skins[0], skins[1]);

        AddressableMgr.ReleaseWeaponSpine(92);
        // After one release the count is 1, so this load is answered at once from the cache with
        // the same skin; the count is back to 2.
        AddressableMgr.LoadWeaponSpine(92, skins.Add);
        Assert.Same(skins[0], skins[2]);
        AddressableMgr.ReleaseWeaponSpine(92);
        AddressableMgr.ReleaseWeaponSpine(92);
        // Two releases brought the count to zero and dropped the entry, so this request is not
        // answered at once (the count stays 3). After frames it gets a skin that is not the
        // earlier instance.
        AddressableMgr.LoadWeaponSpine(92, skins.Add);
        Assert.Equal(3, skins.Count);
        FramesUntil(() => skins.Count == 4);
        Assert.NotSame(skins[0], skins[3]);
    }
}
