/*
 * Loads this game's Addressables content at startup and hands out icon sprites, costume textures
 * and Spine weapon skins. Init downloads twelve labels; the BASE label's completion starts twelve
 * atlas and icon-table loads. Each completion lowers I_LoadingCnt, and every icon getter returns
 * null until that count reaches zero. Cloth textures and weapon sprites are loaded on demand and
 * shared through per-key reference counts. Callers that ask while a load is running are queued and
 * served when it completes. Releases that drop a count to zero free the handle and count toward a
 * periodic Resources.UnloadUnusedAssets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TorbeLor;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.U2D;

using Spine;
using Spine.Unity;
using Spine.Unity.AttachmentTools;



/// <summary>
/// Every member is static, so the loaded handles, atlases and reference counts are shared by the
/// whole game.
/// </summary>
public class AddressableMgr
{
    /// <summary>
    /// Guards Init so that repeated calls do not attach a second set of completion handlers.
    /// </summary>
    private static bool bInit = false;
    /// <summary>
    /// Starts at 24 because Init starts 12 label downloads and ADownBaseComp starts 12 asset loads,
    /// and each of the 24 completions subtracts one. Zero means every atlas field has been
    /// assigned.
    /// </summary>
    public static int I_LoadingCnt { get; private set; } = 24;
    public static string AssetUrl { get; private set; }

    /// <summary>
    /// Only the first call has any effect. iserver 0 and 1 select their own branch, and any other
    /// value takes the last branch.
    /// </summary>
    public static void Init(int iserver) {
        if (bInit)
            return;
        bInit = true;
        
        if(iserver == 0) {
            //live
            AssetUrl = "https://assets.example/test";
        }
        else if(iserver == 1) {
            //dev
            AssetUrl = "https://assets.example/test";
        }
        else {
            //local
            AssetUrl = "https://assets.example/test";
        }

        // BASE gets its own handler because the icon atlases are loaded only after this download
        // completes.
        Addressables.DownloadDependenciesAsync("BASE").Completed += ADownBaseComp;

        // These eleven labels are only downloaded into the cache here. Their completion just
        // releases the handle and lowers the loading count.
        Addressables.DownloadDependenciesAsync("BG").Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("BGM").Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("CLOTH").Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("EFFECT").Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("EVENT").Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("IMG").Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("AREA").Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("MON").Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("PET").Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("SPINE").Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("WEAPON").Completed += ADownEtcComp;
    }

    /// <summary>
    /// Checks whether an Addressables key can be located, without loading it.
    /// </summary>
    public static bool AssetExists(object key) {
        // In play mode, the first locator that can resolve the key answers true.
        if (Application.isPlaying) {
            foreach (IResourceLocator item in Addressables.ResourceLocators) {
                if (item.Locate(key, null, out _)) {
                    return true;
                }
            }
            return false;
        }
        // In the editor outside play mode, the key is cast to string and treated as a path under
        // the Assets folder (Application.dataPath), so it must be a string there.
        if (Application.isEditor && !Application.isPlaying) {
            string fullPath = Path.Combine(Application.dataPath, (string)key);
            return File.Exists(fullPath);
        }
        return false;
    }

    /// <summary>
    /// Runs once BASE has downloaded. It chains the atlas loads, whose handlers store each result
    /// and its handle.
    /// </summary>
    private static void ADownBaseComp(AsyncOperationHandle obj) {

        Addressables.LoadAssetAsync<SpriteAtlas>("atlasBagIcon").Completed += AInitBagIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasCosIcon").Completed += AInitCosIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasEnhanceIcon").Completed += AInitEnhanceIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasPetIcon").Completed += AInitPetIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasPlayerIcon").Completed += AInitPlayerIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasWeaponIcon").Completed += AInitWeaponIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasSkillIcon").Completed += AInitSkillIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasGradeIcon").Completed += AInitGradeIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasGradeLatterIcon").Completed += AInitGradeLatterIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasRelicIcon").Completed += AInitRelicIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasDungeonPanel").Completed += AInitDungeonPanel;

        // The goods icons come from a StoIntSpr asset, an int-keyed sprite table, rather than a
        // SpriteAtlas.
        Addressables.LoadAssetAsync<StoIntSpr>("goodsicon").Completed += AInitGoodsIcon;

        // Releasing the download handle does not affect the twelve load handles started just
        // above, which are kept in the handle fields.
        Addressables.Release(obj);
        I_LoadingCnt--;
    }
    /// <summary>
    /// Handles completion for every label except BASE.
    /// </summary>
    private static void ADownEtcComp(AsyncOperationHandle obj) {
        Addressables.Release(obj);
        I_LoadingCnt--;
    }


    /// <summary>
    /// Maps an item type and code to its icon, looking up the gear rarity itself for equipment
    /// types.
    /// </summary>
    public static Sprite GetIcon(int itype, int icode) {
        int irarity = 0;
        switch(itype) {
            case 100:
                return GetGoodsIcon(icode);
            //ITEM 2XX
            case 201:
                // For gear the sprite name is a fixed prefix plus rarity. For example, a type 201
                // item with rarity 3 resolves to "wp3" in the bag atlas.
                irarity = DataHandler.GetGearEquipRarity(itype, icode);
                return GetBagIcon(PBagWeapon + irarity.ToString());
            case 211:
                irarity = DataHandler.GetGearEquipRarity(itype, icode);
                return GetBagIcon(PBagCape + irarity.ToString());
            case 212:
                irarity = DataHandler.GetGearEquipRarity(itype, icode);
                return GetBagIcon(PBagHat + irarity.ToString());
            case 213:
                irarity = DataHandler.GetGearEquipRarity(itype, icode);
                return GetBagIcon(PBagShoes + irarity.ToString());
            case 221:
                irarity = DataHandler.GetGearEquipRarity(itype, icode);
                return GetBagIcon(PBagEar + irarity.ToString());
            case 222:
                irarity = DataHandler.GetGearEquipRarity(itype, icode);
                return GetBagIcon(PBagNeck + irarity.ToString());
            case 223:
                irarity = DataHandler.GetGearEquipRarity(itype, icode);
                return GetBagIcon(PBagRing + irarity.ToString());
            // Treasure icons use the item code instead of rarity, so code 7 becomes "trs7".
            case 231:
                return GetBagIcon(PBagTreasure + icode.ToString());
            //SKILL
            case 251:
                return GetSkillActiveIcon(icode);
            case 252:
                return GetSkillPassiveIcon(icode);
            //COS 4XX
            case 421:
                return GetCosClothIcon(icode);
            case 422:
                return GetCosWeaponIcon(icode);
            case 411:
            case 412:
            case 413:
                return null;
            case 241:
                return GetPetIcon(icode);
            //RANDOM
            case 242:
                // A negative code stands for a random reward. It falls back to a goods icon keyed
                // 1000000 plus the type, so type 242 uses key 1000242.
                if(icode<0)
                    return GetGoodsIcon(1000000+itype);
                return GetPetIcon(icode);
            case 600:
                if (icode < 0)
                    return GetGoodsIcon(1000000 + itype);
                // For box items, the sprite name comes from the path of the DataHandler box entry.
                return GetBagIcon(DataHandler.GetBox(icode).path);
            // Type 800 exists only in this overload. In the rarity overload below, 800 falls to
            // the default and yields GetGoodsIcon(1000800).
            case 800:
                return GetPlayerIcon(icode);

            default:
                return GetGoodsIcon(1000000+itype);
        }
    }
    /// <summary>
    /// Same mapping as GetIcon(itype, icode), except that gear rarity comes from the caller instead
    /// of DataHandler.
    /// </summary>
    public static Sprite GetIcon(int itype, int icode, int irarity) {
        switch (itype) {
            case 100:
                return GetGoodsIcon(icode);
            //ITEM 2XX
            case 201:
                return GetBagIcon(PBagWeapon + irarity.ToString());
            case 211:
                return GetBagIcon(PBagCape + irarity.ToString());
            case 212:
                return GetBagIcon(PBagHat + irarity.ToString());
            case 213:
                return GetBagIcon(PBagShoes + irarity.ToString());
            case 221:
                return GetBagIcon(PBagEar + irarity.ToString());
            case 222:
                return GetBagIcon(PBagNeck + irarity.ToString());
            case 223:
                return GetBagIcon(PBagRing + irarity.ToString());
            case 231:
                return GetBagIcon(PBagTreasure + icode.ToString());
            //SKILL
            case 251:
                return GetSkillActiveIcon(icode);
            case 252:
                return GetSkillPassiveIcon(icode);
            //COS 4XX
            case 421:
                return GetCosClothIcon(icode);
            case 422:
                return GetCosWeaponIcon(icode);
            case 411:
            case 412:
            case 413:
                return null;
            case 241:
                return GetPetIcon(icode);
            //RANDOM
            case 242:
                if (icode < 0)
                    return GetGoodsIcon(1000000 + itype);
                return GetPetIcon(icode);
            case 600:
                if (icode < 0)
                    return GetGoodsIcon(1000000 + itype);
                return GetBagIcon(DataHandler.GetBox(icode).path);

            default:
                return GetGoodsIcon(1000000 + itype);
        }
    }

    /// <summary>
    /// Address prefixes that LoadClothSpine and LoadWeaponSpine put before the relative paths from
    /// DataHandler.
    /// </summary>
    private const string PathCosCloth = "coscloth/";
    private const string PathCosWeapon = "cosweapon/";
    /// <summary>
    /// The format strings use {0} twice. For example, formatting PathMon with "x" gives
    /// "mon/x/x_SkeletonData.asset".
    /// </summary>
    public const string PathMon = "mon/{0}/{0}_SkeletonData.asset";
    public const string PathBg = "bg/{0}";
    public const string PathBgEffect = "bgefc/{0}";
    public const string PathBgm = "bgm/{0}";
    public const string PathBgmClip = "bgm/ac{0}.wav";
    public const string PathPet = "pet/{0}/{0}_SkeletonData.asset";
    public const string PathGuardian = "spine/Guardian/{0}/{0}_SkeletonData.asset";



    #region ICON



    /// <summary>
    /// Each handle is stored by its init callback next to the loaded result. Each handle field
    /// stays default until that callback runs.
    /// </summary>
    public static AsyncOperationHandle<StoIntSpr> handleGoodsIcons = default;
    public static AsyncOperationHandle<SpriteAtlas> handleBagIcons = default;
    public static AsyncOperationHandle<SpriteAtlas> handlePetIcons = default;
    public static AsyncOperationHandle<SpriteAtlas> handleGradeIcons = default;
    public static AsyncOperationHandle<SpriteAtlas> handleGradeLatterIcons = default;
    public static AsyncOperationHandle<SpriteAtlas> handleCosIcons = default;
    public static AsyncOperationHandle<SpriteAtlas> handleEnhanceIcons = default;
    public static AsyncOperationHandle<SpriteAtlas> handleSkillIcons = default;
    public static AsyncOperationHandle<SpriteAtlas> handleWeaponIcons = default;
    public static AsyncOperationHandle<SpriteAtlas> handlePlayerIcons = default;

    /// <summary>
    /// Sprite-name prefixes in the bag atlas. Gear adds rarity and treasure adds the item code.
    /// </summary>
    private const string PBagWeapon = "wp";
    private const string PBagCape = "cape";
    private const string PBagHat = "hat";
    private const string PBagShoes = "shoes";
    private const string PBagEar = "ear";
    private const string PBagNeck = "neck";
    private const string PBagRing = "ring";
    private const string PBagTreasure = "trs";

    /// <summary>
    /// The cos atlas names cloth sprites "c" plus the key and weapon sprites "w" plus the key, so
    /// cloth 12 is "c12".
    /// </summary>
    public const string PCosCloth = "c";
    public const string PCosClothBase = "c1";
    public const string PCosWeapon = "w";
    public const string PCosWeaponBase = "w2";

    public const string PPetInS = "in_s";
    public const string PPetInL = "in_l";
    public const string PPetOutlineS = "outline_s";
    public const string PPetOutlineL = "outline_l";

    /// <summary>
    /// Each asset field below stays null until its load completes. The getters' I_LoadingCnt check
    /// is what prevents reading them before then.
    /// </summary>
    public static StoIntSpr goodsIcons = null;

    public static SpriteAtlas bagIcons = null;
    public static SpriteAtlas petIcons = null;
    public static SpriteAtlas GradeIcons = null;
    public static SpriteAtlas GradeLatterIcons = null;
    public static SpriteAtlas cosIcons = null;
    public static SpriteAtlas enhanceIcons = null;
    public static SpriteAtlas skillIcons = null;
    public static SpriteAtlas weaponIcons = null;
    public static SpriteAtlas playerIcons = null;


    /// <summary>
    /// Each AInit handler stores the result and its handle, then lowers the loading count by one.
    /// </summary>
    private static void AInitGoodsIcon(AsyncOperationHandle<StoIntSpr> obj) {
        goodsIcons = obj.Result;
        handleGoodsIcons = obj;
        I_LoadingCnt--;
    }
    /// <summary>
    /// Returns null while assets are still loading, for negative keys, and for keys missing from
    /// the table's datas map.
    /// </summary>
    public static Sprite GetGoodsIcon(int key) {
        if (I_LoadingCnt > 0)
            return null;
        if (key < 0)
            return null;
        if (goodsIcons.datas.ContainsKey(key))
            return goodsIcons.datas[key];
        return null;
    }

    private static void AInitBagIcon(AsyncOperationHandle<SpriteAtlas> obj) {
        bagIcons = obj.Result;
        handleBagIcons = obj;
        I_LoadingCnt--;
    }
    /// <summary>
    /// The bag atlas lookup is by sprite name. Callers build the name from a prefix plus a rarity
    /// or code.
    /// </summary>
    public static Sprite GetBagIcon(string strpath) {
        if (I_LoadingCnt > 0)
            return null;
        return bagIcons.GetSprite(strpath);
    }

    private static void AInitPetIcon(AsyncOperationHandle<SpriteAtlas> obj) {
        petIcons = obj.Result;
        handlePetIcons = obj;
        I_LoadingCnt--;
    }
    /// <summary>
    /// Pet sprites are named by the decimal pet key.
    /// </summary>
    public static Sprite GetPetIcon(int key) {
        if (I_LoadingCnt > 0)
            return null;
        return petIcons.GetSprite(key.ToString());
    }

    private static void AInitGradeIcon(AsyncOperationHandle<SpriteAtlas> obj) {
        GradeIcons = obj.Result;
        handleGradeIcons = obj;
        I_LoadingCnt--;
    }
    /// <summary>
    /// The grade atlas is also keyed by the number written as text.
    /// </summary>
    public static Sprite GetGradeIcon(int key) {
        if (I_LoadingCnt > 0)
            return null;
        return GradeIcons.GetSprite(key.ToString());
    }
    private static void AInitGradeLatterIcon(AsyncOperationHandle<SpriteAtlas> obj) {
        GradeLatterIcons = obj.Result;
        handleGradeLatterIcons = obj;
        I_LoadingCnt--;
    }
    public static Sprite GetGradeLatterIcon(int key) {
        if (I_LoadingCnt > 0)
            return null;
        return GradeLatterIcons.GetSprite(key.ToString());
    }

    private static void AInitCosIcon(AsyncOperationHandle<SpriteAtlas> obj) {
        cosIcons = obj.Result;
        handleCosIcons = obj;
        I_LoadingCnt--;
    }
    /// <summary>
    /// The cloth and weapon costume icons share one atlas and differ only by their name prefix.
    /// </summary>
    public static Sprite GetCosClothIcon(int key) {
        if (I_LoadingCnt > 0)
            return null;
        return cosIcons.GetSprite(PCosCloth + key.ToString());
    }
    public static Sprite GetCosWeaponIcon(int key) {
        if (I_LoadingCnt > 0)
            return null;
        return cosIcons.GetSprite(PCosWeapon + key.ToString());
    }

    private static void AInitEnhanceIcon(AsyncOperationHandle<SpriteAtlas> obj) {
        enhanceIcons = obj.Result;
        handleEnhanceIcons = obj;
        I_LoadingCnt--;
    }
    public static Sprite GetEnhanceIcon(int key) {
        if (I_LoadingCnt > 0)
            return null;
        return enhanceIcons.GetSprite(key.ToString());
    }

    private static void AInitSkillIcon(AsyncOperationHandle<SpriteAtlas> obj) {
        skillIcons = obj.Result;
        handleSkillIcons = obj;
        I_LoadingCnt--;
    }
    /// <summary>
    /// Active skill icons use the plain key, and the related getters below offset the key within
    /// the same atlas.
    /// </summary>
    public static Sprite GetSkillActiveIcon(int key) {
        if (I_LoadingCnt > 0)
            return null;
        return skillIcons.GetSprite(key.ToString());
    }
    /// <summary>
    /// Passive icons sit 1000 above the active ones, so passive skill 5 looks up "1005".
    /// </summary>
    public static Sprite GetSkillPassiveIcon(int key) {
        if (I_LoadingCnt > 0)
            return null;
        key += 1000;
        return skillIcons.GetSprite(key.ToString());
    }
    /// <summary>
    /// The small active variant sits 500 above, so skill 5 looks up "505".
    /// </summary>
    public static Sprite GetSkillActiveIconS(int key) {
        if (I_LoadingCnt > 0)
            return null;
        key += 500;
        return skillIcons.GetSprite(key.ToString());
    }



    private static void AInitWeaponIcon(AsyncOperationHandle<SpriteAtlas> obj) {
        weaponIcons = obj.Result;
        handleWeaponIcons = obj;
        I_LoadingCnt--;
    }
    public static Sprite GetWeaponIcon(int key) {
        if (I_LoadingCnt > 0)
            return null;
        return weaponIcons.GetSprite(key.ToString());
    }

    private static void AInitPlayerIcon(AsyncOperationHandle<SpriteAtlas> obj) {
        playerIcons = obj.Result;
        handlePlayerIcons = obj;
        I_LoadingCnt--;
    }
    public static Sprite GetPlayerIcon(int key) {
        if (I_LoadingCnt > 0)
            return null;
        return playerIcons.GetSprite(key.ToString());
    }


    #endregion

    #region COSTUME



    /// <summary>
    /// Names of the Spine skin, slot and attachment that InitWeaponSkin takes as the template for
    /// weapon skins.
    /// </summary>
    private const string SkinName = "default";
    private const string SlotNameWeapon = "weapon";
    private const string AtchNameWeapon = "weapon";

    /// <summary>
    /// Cloth textures by costume key. Each entry holds the load handle, a loading flag and the
    /// number of current holders.
    /// </summary>
    private static Dictionary<int, jAddrCnt<Texture2D>> dicClothSpine = new Dictionary<int, jAddrCnt<Texture2D>>();
    /// <summary>
    /// Callbacks waiting for a cloth load that has not finished, paired with their key. Several
    /// keys can wait in this list at once.
    /// </summary>
    private static List<KeyValuePair<int, System.Action<Texture2D>>> clothSpineCompList = new List<KeyValuePair<int, System.Action<Texture2D>>>();

    /// <summary>
    /// Template material, attachment and slot index set by InitWeaponSkin. CreateWeaponSkin needs
    /// them, so InitWeaponSkin must run before any weapon load completes.
    /// </summary>
    private static Material matWeaponBase = null;
    private static Attachment atchWeaponBase = null;
    private static int iSlotIndexWeapon = 0;
    /// <summary>
    /// Reference-counted weapon sprite loads, keyed like the cloth dictionary.
    /// </summary>
    private static Dictionary<int, jAddrCnt<Sprite>> dicWeaponSpine = new Dictionary<int, jAddrCnt<Sprite>>();
    /// <summary>
    /// Kept in step with dicWeaponSpine: entries are added and removed together, and each holds the
    /// Skin built from the loaded sprite.
    /// </summary>
    private static Dictionary<int, Skin> dicWeaponSkin = new Dictionary<int, Skin>();
    private static List<KeyValuePair<int, System.Action<Skin>>> weaponSpineCompList = new List<KeyValuePair<int, System.Action<Skin>>>();


    /// <summary>
    /// Builds a debug string for one cloth entry, showing its loading flag, holder count and handle
    /// validity.
    /// </summary>
    public static string GetCosInfo(int key) {
        if (key < 0)
            return "null";
        if (!dicClothSpine.ContainsKey(key))
            return "Not Contain";
        return "addr loading "+ dicClothSpine[key].isLoading.ToString() + ", count "+ dicClothSpine[key].loadCnt.ToString() + ", valid "+ dicClothSpine[key].handle.IsValid().ToString();
    }
    /// <summary>
    /// Hands the cloth texture to actioncomp, starting a load only on the first request for the
    /// key.
    /// </summary>
    public static void LoadClothSpine(int key, Action<Texture2D> actioncomp) {
        if (key < 0)
            return;
        // An entry in its loading state gets the callback queued. An already loaded entry gains a
        // holder and is called back at once.
        if (dicClothSpine.ContainsKey(key)) {
            if (dicClothSpine[key].isLoading) {
                clothSpineCompList.Add(new KeyValuePair<int, System.Action<Texture2D>>(key, actioncomp));
            }
            else {
                dicClothSpine[key].loadCnt++;
                actioncomp(dicClothSpine[key].handle.Result);
            }
            return;
        }

        // The entry is added before the async load so that requests made before completion take
        // the queued branch instead of loading again.
        dicClothSpine.Add(key, new jAddrCnt<Texture2D>());
        clothSpineCompList.Add(new KeyValuePair<int, System.Action<Texture2D>>(key, actioncomp));
        // The lambda captures key so the shared completion handler knows which entry the handle
        // belongs to.
        Addressables.LoadAssetAsync<Texture2D>(PathCosCloth+DataHandler.GetCosClothPath(key)).Completed += x => ALoadClothComp(key, x);
    }
    /// <summary>
    /// Calls back synchronously only when the texture is already loaded. Otherwise it does nothing,
    /// and it never changes the holder count.
    /// </summary>
    public static void LoadClothSpineSoon(int key, Action<Texture2D> actioncomp) {
        if (key < 0)
            return;

        if (!dicClothSpine.ContainsKey(key))
            return;
        if (dicClothSpine[key].isLoading)
            return;
        actioncomp(dicClothSpine[key].handle.Result);
    }
    /// <summary>
    /// Adds a holder to an existing entry without a callback. It has no effect for unknown keys.
    /// </summary>
    public static void LoadClothAdd(int key) {
        if (dicClothSpine.ContainsKey(key)) {
            dicClothSpine[key].loadCnt++;
        }
    }
    /// <summary>
    /// Completes a cloth load. If the entry was already released and removed, the handler does
    /// nothing.
    /// </summary>
    private static void ALoadClothComp(int key, AsyncOperationHandle<Texture2D> obj) {
        if (dicClothSpine.ContainsKey(key)) {
            dicClothSpine[key].handle = obj;
            dicClothSpine[key].isLoading = false;

            //ActionComplete
            for (int i = clothSpineCompList.Count - 1; i >= 0; i--) {
                // The backward scan lets RemoveAt run without skipping unvisited items. Each
                // queued caller adds one holder, so three waiting requests add three.
                if (clothSpineCompList[i].Key == key) {
                    dicClothSpine[key].loadCnt++;
                    clothSpineCompList[i].Value.Invoke(obj.Result);
                    clothSpineCompList.RemoveAt(i);
                }
            }
            // A failed (null) load, or an entry whose releases during loading outweigh the queued
            // requests, is freed immediately.
            if (obj.Result == null || dicClothSpine[key].loadCnt <= 0) {
                Addressables.Release(obj);
                dicClothSpine.Remove(key);
            }
        }
    }
    /// <summary>
    /// Drops one holder. The handle is freed and the entry removed once the count is zero or below.
    /// </summary>
    public static void ReleaseClothSpine(int key) {
        if (dicClothSpine.ContainsKey(key)) {
            dicClothSpine[key].loadCnt--;
            // While loading, only the count is lowered. ALoadClothComp later adds the queued
            // holders and frees the entry if the net count is still zero or below.
            if(dicClothSpine[key].isLoading)
                return;
            if (dicClothSpine[key].loadCnt <= 0) {
                if(dicClothSpine[key].handle.IsValid())
                    Addressables.Release(dicClothSpine[key].handle);
                dicClothSpine.Remove(key);

                // Each cloth or weapon release that frees an entry counts toward the periodic
                // unload.
                SAddUnload();
            }
        }
    }





    /// <summary>
    /// Captures the template weapon attachment from the given skeleton's "default" skin and
    /// "weapon" slot, plus the material for remapped clones.
    /// </summary>
    public static void InitWeaponSkin(Skeleton skeleton, Material mat) {
        matWeaponBase = mat;
        Skin skin = skeleton.Data.FindSkin(SkinName);
        iSlotIndexWeapon = skeleton.Data.FindSlot(SlotNameWeapon).Index;
        atchWeaponBase = skin.GetAttachment(iSlotIndexWeapon, AtchNameWeapon);
    }
    /// <summary>
    /// Provides a weapon Skin for the costume key, using the same load, queue and count scheme as
    /// LoadClothSpine.
    /// </summary>
    public static void LoadWeaponSpine(int key, Action<Skin> actioncomp) {
        if (key < 0)
            return;
        if (dicWeaponSpine.ContainsKey(key)) {
            if (dicWeaponSpine[key].isLoading) {
                weaponSpineCompList.Add(new KeyValuePair<int, System.Action<Skin>>(key, actioncomp));
            }
            else {
                dicWeaponSpine[key].loadCnt++;
                // A loaded entry already has its Skin built, so the callback gets the stored
                // instance.
                actioncomp(dicWeaponSkin[key]);
            }
            return;
        }

        // Both dictionaries get their entry up front, with a null skin until ALoadWeaponComp
        // builds it.
        dicWeaponSpine.Add(key, new jAddrCnt<Sprite>());
        dicWeaponSkin.Add(key, null);
        weaponSpineCompList.Add(new KeyValuePair<int, System.Action<Skin>>(key, actioncomp));
        // Only the sprite is loaded here. The Skin is made from it on completion.
        Addressables.LoadAssetAsync<Sprite>(PathCosWeapon + DataHandler.GetCosWeaponPath(key)).Completed += x => ALoadWeaponComp(key, x);
    }
    public static void LoadWeaponAdd(int key) {
        if (dicWeaponSpine.ContainsKey(key)) {
            dicWeaponSpine[key].loadCnt++;
        }
    }
    /// <summary>
    /// Builds the Skin once, gives the same instance to every queued callback, and then applies the
    /// same release rule as cloth.
    /// </summary>
    private static void ALoadWeaponComp(int key, AsyncOperationHandle<Sprite> obj) {
        if (dicWeaponSpine.ContainsKey(key)) {
            // A null sprite leaves the skin null, and the check below then removes the entry.
            dicWeaponSkin[key] = obj.Result == null ? null : CreateWeaponSkin(obj.Result);
            dicWeaponSpine[key].handle = obj;
            dicWeaponSpine[key].isLoading = false;

            //ActionComplete
            for (int i = weaponSpineCompList.Count - 1; i >= 0; i--) {
                // Iterates backwards so RemoveAt does not shift the entries still to be checked,
                // and each served callback adds one holder.
                if (weaponSpineCompList[i].Key == key) {
                    dicWeaponSpine[key].loadCnt++;
                    weaponSpineCompList[i].Value.Invoke(dicWeaponSkin[key]);
                    weaponSpineCompList.RemoveAt(i);
                }
            }
            // Both dictionaries drop the key here, so later requests start a fresh load.
            if (obj.Result == null || dicWeaponSpine[key].loadCnt <= 0) {
                Addressables.Release(obj);
                dicWeaponSkin.Remove(key);
                dicWeaponSpine.Remove(key);
            }
        }
    }
    /// <summary>
    /// Mirrors ReleaseClothSpine, and also removes the built Skin and logs the new count.
    /// </summary>
    public static void ReleaseWeaponSpine(int key) {
        if (dicWeaponSpine.ContainsKey(key)) {
            dicWeaponSpine[key].loadCnt--;
            // The warning prints the holder count right after the decrement.
            Debug.LogWarning("ADDR ReleaseWeaponSpine [" + key.ToString() + "] " + dicWeaponSpine[key].loadCnt.ToString());
            if (dicWeaponSpine[key].isLoading)
                return;
            // Skin and handle go together, so a later request must reload and rebuild both.
            if (dicWeaponSpine[key].loadCnt <= 0) {
                dicWeaponSkin.Remove(key);
                if(dicWeaponSpine[key].handle.IsValid())
                    Addressables.Release(dicWeaponSpine[key].handle);
                dicWeaponSpine.Remove(key);

                SAddUnload();
            }
        }
    }
    /// <summary>
    /// Makes a new one-attachment skin for the weapon slot, using the given sprite.
    /// </summary>
    private static Skin CreateWeaponSkin(Sprite sprwp) {
        Skin customSkin = new Skin("customskin");
        // Spine's GetRemappedClone copies the template attachment and points it at the sprite and
        // the template material.
        var atchClone = Spine.Unity.AttachmentTools.AttachmentCloneExtensions.GetRemappedClone(atchWeaponBase, sprwp, matWeaponBase);
        
        // If no clone comes back, the template attachment is used so the slot still shows the
        // default weapon.
        if (atchClone != null)
            customSkin.SetAttachment(iSlotIndexWeapon, AtchNameWeapon, atchClone);
        else
            customSkin.SetAttachment(iSlotIndexWeapon, AtchNameWeapon, atchWeaponBase);


        // Clears the Spine AtlasUtilities cache after each skin is built.
        AtlasUtilities.ClearCache();
        return customSkin;
    }


    #endregion











    #region RELIC



    /// <summary>
    /// The relic atlas is loaded in ADownBaseComp like the other icon atlases and counts toward
    /// I_LoadingCnt.
    /// </summary>
    public static SpriteAtlas RelicIcons = null;
    public static AsyncOperationHandle<SpriteAtlas> handleRelicIcons = default;

    /// <summary>
    /// Stores the relic atlas and its handle, then lowers the loading count.
    /// </summary>
    private static void AInitRelicIcon(AsyncOperationHandle<SpriteAtlas> obj) {
        RelicIcons = obj.Result;
        handleRelicIcons = obj;
        I_LoadingCnt--;
    }
    public static Sprite GetRelicIcon(int key) {
        if (I_LoadingCnt > 0)
            return null;
        return RelicIcons.GetSprite(key.ToString());
    }



    #endregion

    #region DUNGEON



    /// <summary>
    /// The dungeon panel sprites live in an atlas, keyed by the panel number written as text.
    /// </summary>
    public static SpriteAtlas DungeonPanel = null;
    public static AsyncOperationHandle<SpriteAtlas> handleDungeonPanel = default;

    private static void AInitDungeonPanel(AsyncOperationHandle<SpriteAtlas> obj) {
        DungeonPanel = obj.Result;
        handleDungeonPanel = obj;
        I_LoadingCnt--;
    }
    public static Sprite GetDungeonPanel(int key) {
        if (I_LoadingCnt > 0)
            return null;
        return DungeonPanel.GetSprite(key.ToString());
    }



    #endregion

    #region UNLOAD

    /// <summary>
    /// Number of freeing releases between automatic unloads.
    /// </summary>
    private const int I_UnloadMax = 30;
    private static int I_UnloadCount = 0;
    /// <summary>
    /// Calls Resources.UnloadUnusedAssets on every 30th call. For example, the 30th release resets
    /// the counter to 0 and unloads.
    /// </summary>
    public static void SAddUnload() {
        I_UnloadCount++;
        if(I_UnloadCount >= I_UnloadMax) {
            I_UnloadCount = 0;
            // Resources.UnloadUnusedAssets runs asynchronously, and here its returned operation is
            // not awaited.
            Resources.UnloadUnusedAssets();
        }
    }
    /// <summary>
    /// Unloads now and restarts the count, so the next automatic unload comes 30 releases later.
    /// </summary>
    public static void SForceUnload() {
        I_UnloadCount = 0;
        Resources.UnloadUnusedAssets();
    }

    #endregion
}
