using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using TorbeLor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Skills and a summon through the game scene: a pvp where nobody walks (move 0), so only skills deal damage.
public class SkillJobTests : WorldTest
{
    /// <summary>
    /// Both sides start from this spec: no walking, no critical hits, and no skills unless a test
    /// changes its copy.
    /// </summary>
    const string Spec = "{\"_charAtk\":\"100\",\"_charHp\":\"3000\",\"criticalPower\":1500000,\"criticalRate\":0,\"move\":0,\"speed\":1000000,\"skillPreset\":[-1,-1,-1,-1]}";

    // the example's command reader (GameServer has a Program too)
    static readonly Func<string, bool> Execute = typeof(Scene).Assembly.GetType("Program").GetMethod("Execute").CreateDelegate<Func<string, bool>>();

    Transform trfBattle;
    /// <summary>
    /// xUnit makes a new instance for every test, so each test starts from Spec on both sides.
    /// </summary>
    string strMy = Spec, strEnemy = Spec;

    // a save holding the player's skill presets, as SkillMgr would have left it
    void StartPvp(params int[] ipreset)
    {
        cPlayData save = new cPlayData { server = SingleMgr.I_Server };
        // The whole of preset 0 is replaced, so callers pass four entries like the default.
        save.skillPresets[0] = ipreset;
        // Saved before the scene is built, so the scene starts with this preset.
        save.Save();
        Scene.Build(Path.Combine(AppContext.BaseDirectory, "GameScene.txt"));
        Execute("wait 1");
        Execute("click BattleMgr.PreparePvp " + strMy + " " + strEnemy);
        Execute("wait 1");
        Execute("click BattleMgr.SStartPvp");
        trfBattle = Scene.Roots.First(r => r.name == "BattleMgr").transform;
    }

    float MyHp => trfBattle.Find("Battle/Pvp/sldMyHp").GetComponent<Slider>().value;
    float EnemyHp => trfBattle.Find("Battle/Pvp/sldEnemyHp").GetComponent<Slider>().value;
    Transform SkillButton(int i) => trfBattle.Find("Battle/RB/skills").GetChild(i);

    // frames of 1/30 s; the cooldown texts of button 0 seen meanwhile go to texts
    readonly List<string> texts = new List<string>();

    void Play(float fseconds, Action perframe = null)
    {
        // 1.5 s rounds to 45 frames.
        for (int i = 0; i < Mathf.RoundToInt(fseconds * 30); i++)
        {
            PlayerLoop.Frame(1f / 30f);
            string strtxt = SkillButton(0).Find("txt").GetComponent<TextMeshProUGUI>().text;
            // Only changes are recorded, so texts reads as the sequence of countdowns shown.
            if (texts.LastOrDefault() != strtxt) texts.Add(strtxt);
            perframe?.Invoke();
        }
    }

    [Fact]
    public void SavedPresetOnButtonsSkillPlaysCoolsDownAndRepeatsOnAuto()
    {
        StartPvp(2, 7, -1, -1);
        Assert.True(SkillButton(0).Find("icon").GetComponent<Image>().enabled);
        Assert.True(SkillButton(1).Find("icon").GetComponent<Image>().enabled);
        Assert.True(SkillButton(2).Find("empty").gameObject.activeSelf);
        GameObject goshot = trfBattle.Find("Skills/s2").gameObject;

        // auto: the shot flies to the enemy, its bullet hits (3x atk, about 10%), the skill stops; the button counts 5 s down, then it plays again
        bool bplayed = false;
        Play(1.5f, () => bplayed |= goshot.activeSelf);
        Assert.True(bplayed);
        Assert.False(goshot.activeSelf);
        // With atk 100 and hp 3000, 3x atk is 300, which is 10% of the slider.
        float fhit = 1f - EnemyHp;
        Assert.InRange(fhit, 0.09f, 0.11f);
        Play(4.5f);
        Assert.Equal(new[] { "", "5", "4", "3", "2", "1", "5" }, texts);
        // The second cast deals the same hit as the first.
        Assert.Equal(1f - 2 * fhit, EnemyHp, 3);

        // auto off: the ready skill waits for its button
        Execute("click BattleMgr.ClickAuto");
        Play(6f);
        Assert.Equal(1f - 2 * fhit, EnemyHp, 3);
        Assert.Equal("", texts.Last());
        Assert.True(SkillButton(0).GetComponent<Button>().interactable);
        Execute("click BattleMgr.ClickSkill 0");
        Play(1f);
        Assert.Equal(1f - 3 * fhit, EnemyHp, 3);
    }

    [Fact]
    public void SummonSearchesMovesAttacksAndUnsummons()
    {
        // Only the player's side gets a critical rate, so only the summon's hits are critical.
        strMy = Spec.Replace("\"criticalRate\":0", "\"criticalRate\":1000000");
        StartPvp(9, -1, -1, -1);
        Transform trfsummon = trfBattle.Find("Skills/s9/summon");
        List<string> names = new List<string>();
        float fstartx = float.NaN, fmaxx = float.MinValue;
        List<float> hps = new List<float> { 1f };
        Play(6.5f, () =>
        {
            // hps[i] is the enemy hp after i hits, provided no two hits land in the same frame.
            if (EnemyHp != hps.Last()) hps.Add(EnemyHp);
            if (trfsummon.gameObject.activeInHierarchy == false) return;
            string stranim = trfsummon.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName;
            if (names.LastOrDefault() != stranim) names.Add(stranim);
            if (float.IsNaN(fstartx)) fstartx = trfsummon.position.x;
            fmaxx = Math.Max(fmaxx, trfsummon.position.x);
        });

        // from beside the player (x -10) to the enemy (x 10); its hits (5x atk, 5% skill damage from the ancient relic,
        // critical at 150%, the only damage here) alike; then gone
        Assert.Equal(new[] { "warp_in", "move", "attack" }, names.Take(3));
        Assert.Equal("warp_out", names.Last());
        Assert.True(fmaxx - fstartx > 8f);
        Assert.True(hps.Count > 2);
        // 100 atk x5 = 500, plus 5% = 525, x1.5 = 787.5, and 787.5 / 3000 = 0.2625.
        Assert.Equal(0.262f, 1f - hps[1], 3);
        for (int i = 1; i < hps.Count; i++)
            Assert.Equal(1f - i * (1f - hps[1]), hps[i], 3);
        Assert.False(trfsummon.gameObject.activeSelf);
    }

    [Fact]
    public void LightningStunsForTheSkillObjectsTime()
    {
        // the enemy's lightning box (skill 3, a stun of 1 s on its scene object): the player's summon waits it out
        strEnemy = Spec.Replace("[-1,-1,-1,-1]", "[3,-1,-1,-1]");
        StartPvp(-1, -1, -1, -1);
        GameObject gosummon = trfBattle.Find("Skills/s9/summon").gameObject;
        // Plays up to 90 frames (3 s) and stops on the frame the first lightning hit lands, so the
        // stun has just begun.
        for (int i = 0; MyHp == 1f && i < 90; i++) Play(1f / 30f);
        Assert.True(MyHp < 1f);
        Execute("click Char.AddSkillAvail 9");
        // The summon is still held at 0.9 s. By 1.5 s the 1 s stun is over and the summon appears.
        Play(0.9f);
        Assert.False(gosummon.activeInHierarchy);
        Play(0.6f);
        Assert.True(gosummon.activeInHierarchy);
    }
}
