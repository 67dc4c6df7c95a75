/*
 * Drives the mask enhancement window: it opens and closes the window alongside the rest of the
 * game UI, and it fills part icons, names, levels and effect values for one relic type. It also
 * posts enhance requests to the server and applies the returned relic and currency data. Static
 * wrappers reach the single live instance through curMgr, which Awake sets. Localize(false) caches
 * every UI reference that OpenTabMask reads, so it must run first, and MaskWindowOn enforces that
 * order. An enhance runs MaskEnhance, then TrySVMaskEnhance, then AMaskEnhancSucc or
 * AMaskEnhancFail, and a success redraws the tab and recomputes relic buffs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MaskMgr : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. SLocalize skips the call when it is null; the other static wrappers call
	/// through it directly.
	/// </summary>
	private static MaskMgr curMgr;
	[SerializeField] private TextMeshProUGUI txtMainT;

	[SerializeField] private Canvas canvasUI;
	[SerializeField] private Canvas leftWindow;

	/// <summary>
	/// Arrow tints applied by SetArrows: enableCol for links before the next part to enhance,
	/// disableCol for the rest.
	/// </summary>
	private Color disableCol = new Color(0.3568628f, 0.3568628f, 0.3568628f);
	private Color enableCol = new Color(0.3647059f, 0.8901961f, 0.9098039f);

	//tabWrapTop
	private TextMeshProUGUI txtT;
	private ButtonIV[] btnTabs;
	/// <summary>
	/// goTabLocks and goTabBadges match btnTabs by index.
	/// </summary>
	private GameObject[] goTabLocks;
	private GameObject[] goTabBadges;

	private TextMeshProUGUI LtxtT;

	private GameObject groupSubTab3;
	private ButtonIV[] btnSubTabs3;
	private TextMeshProUGUI[] txtSubTabs3;
	private GameObject[] SubTabsLocks;

	private GameObject effectLv;
	/// <summary>
	/// Image children of EffectLv in hierarchy order; OpenTabMask treats the last entry as the
	/// ancient part.
	/// </summary>
	private Image[] maskParts;

	private GameObject arrowEffect;
	private Image[] arrows;

	private TextMeshProUGUI[] txtPartName;
	private TextMeshProUGUI[] txtPartLv;
	/// <summary>
	/// Holds one entry fewer than maskParts, because the last part has no enhance_succ child and
	/// shows its result through ptcSucc or ptcFail instead.
	/// </summary>
	private ParticleSystem[] partSucc;
	private TextMeshProUGUI txtPercent;

	private ButtonIV btnEnhance;
	private TextMeshProUGUI txtEnhance;
	private TextMeshProUGUI txtEnhancePrice;

	private GameObject maxPanel;

	//OwnEffectPanel
	private GameObject effectSet;
	private GameObject[] maskEffect;
	private Image[] imgMaskParts;
    private TextMeshProUGUI[] maskLv;
	private TextMeshProUGUI[] maskName;
	private TextMeshProUGUI[] txtMaskEffect;
	private TextMeshProUGUI[] maskPrev;
	private GameObject[] maskArrow;
	private TextMeshProUGUI[] maskNext;

	[SerializeField] private ParticleSystem ptcSucc;
	[SerializeField] private ParticleSystem ptcFail;

	private bool bInitNeed = true;
	/// <summary>
	/// Starts at 1, so MaskWindowOn and MaskWindowOff return early until Start lowers it to 0. Each
	/// of them raises it while its body runs, so a nested call is ignored.
	/// </summary>
	private int iLoading = 1;
	private bool bReLocalize = true;

	/// <summary>
	/// The 1-based relic type shown, or -1 before the first OpenTabMask call. OpenTabMask(tab)
	/// stores tab + 1.
	/// </summary>
	private int relicTypeTab = -1;
	/// <summary>
	/// Sent to the server as isUpgrade. For the ancient part it is set again from the server reply.
	/// </summary>
	private bool upgradeSuccess;
	/// <summary>
	/// The request body of the enhance in flight. The failure path clears it.
	/// </summary>
	private TorbeLor.nMaskEnhancePost data;

	public static void SLocalize(bool bmain)
	{
		if (curMgr != null)
		{
			curMgr.Localize(bmain);
		}
	}

	/// <summary>
	/// With bmain true, only the main title is set. Otherwise every child reference used by
	/// OpenTabMask and SetArrows is looked up again and cached, and the static labels are filled.
	/// </summary>
	private void Localize(bool bmain)
	{
		if (bmain)
		{
			txtMainT.text = LocalizationText.GetText("mask_title");
			return;
		}
		// Every lookup is by child name. If a child is renamed in the prefab, Find returns null
		// and the next access throws.
		txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
		txtT.text = LocalizationText.GetText("mask_title");

		// Passing true includes inactive tab buttons, so hidden tabs still get lock and badge
		// slots.
		btnTabs = canvasUI.transform.Find("tabWrapTop").GetComponentsInChildren<ButtonIV>(true);
		goTabLocks = new GameObject[btnTabs.Length];
		goTabBadges = new GameObject[btnTabs.Length];
		for (int i = 0; i < btnTabs.Length; i++)
        {
			goTabLocks[i] = btnTabs[i].transform.Find("lock").gameObject;
			goTabBadges[i] = btnTabs[i].transform.Find("badge").gameObject;
        }

		btnTabs[0].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("mask_kind_1");

		LtxtT = leftWindow.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
		LtxtT.text = LocalizationText.GetText("mask_title_left");

		groupSubTab3 = leftWindow.transform.Find("groupSubTab3").gameObject;
		// Without includeInactive, only sub-tab buttons that are currently active are collected.
		btnSubTabs3 = groupSubTab3.transform.GetComponentsInChildren<ButtonIV>();
		txtSubTabs3 = new TextMeshProUGUI[btnSubTabs3.Length];
		SubTabsLocks = new GameObject[btnSubTabs3.Length];
		for (int i = 0; i < btnSubTabs3.Length; i++)
        {
			txtSubTabs3[i] = btnSubTabs3[i].transform.Find("txt").GetComponent<TextMeshProUGUI>();
			SubTabsLocks[i] = btnSubTabs3[i].transform.Find("lock").gameObject;
		}
		txtSubTabs3[0].text = LocalizationText.GetText("own_effect_title");

		effectLv = canvasUI.transform.Find("EffectLv").gameObject;
		maskParts = effectLv.transform.GetComponentsInChildren<Image>();

		arrowEffect = canvasUI.transform.Find("Arrows").gameObject;
		arrows = arrowEffect.transform.GetComponentsInChildren<Image>();

		txtPartName = new TextMeshProUGUI[maskParts.Length];
		txtPartLv = new TextMeshProUGUI[maskParts.Length];
		partSucc = new ParticleSystem[maskParts.Length - 1];
		for (int i = 0; i < maskParts.Length; i++)
		{
			txtPartName[i] = maskParts[i].transform.Find("txtPartName").GetComponent<TextMeshProUGUI>();
			txtPartLv[i] = maskParts[i].transform.Find("txtPartLv").GetComponent<TextMeshProUGUI>();
			// Skips the last part, the one with no enhance_succ child.
			if ((maskParts.Length - 1) != i)
			{
				partSucc[i] = maskParts[i].transform.Find("enhance_succ").GetComponent<ParticleSystem>();
			}
		}
		txtPercent = canvasUI.transform.Find("txtPercent").GetComponent<TextMeshProUGUI>();

		btnEnhance = canvasUI.transform.Find("btnEnhance").GetComponent<ButtonIV>();
		txtEnhance = btnEnhance.transform.Find("txt").GetComponent<TextMeshProUGUI>();
		txtEnhancePrice = btnEnhance.transform.Find("txtPrice").GetComponent<TextMeshProUGUI>();

		maxPanel = canvasUI.transform.Find("bgoCMax").gameObject;

		//OwnEffectPanel
		effectSet = leftWindow.transform.Find("OwnEffectSet").transform.Find("Content").gameObject;
		// A fixed five rows, taken as the first five children of Content, one per mask part.
		maskEffect = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			maskEffect[i] = effectSet.transform.GetChild(i).gameObject;
		}

		imgMaskParts = new Image[maskEffect.Length];
		maskLv = new TextMeshProUGUI[maskEffect.Length];
		maskName = new TextMeshProUGUI[maskEffect.Length];
		txtMaskEffect = new TextMeshProUGUI[maskEffect.Length];
		maskPrev = new TextMeshProUGUI[maskEffect.Length];
		maskArrow = new GameObject[maskEffect.Length];
		maskNext = new TextMeshProUGUI[maskEffect.Length];

		for (int i = 0; i < maskEffect.Length; i++)
		{
			imgMaskParts[i] = maskEffect[i].transform.Find("imgMaskParts").GetComponent<Image>();
			maskLv[i] = maskEffect[i].transform.Find("txtLv").GetComponent<TextMeshProUGUI>();
			maskName[i] = maskEffect[i].transform.Find("txtName").GetComponent<TextMeshProUGUI>();
			txtMaskEffect[i] = maskEffect[i].transform.Find("txtEffect").GetComponent<TextMeshProUGUI>();
			maskPrev[i] = maskEffect[i].transform.Find("txtPrev").GetComponent<TextMeshProUGUI>();
			maskArrow[i] = maskEffect[i].transform.Find("txtArrow").gameObject;
			maskNext[i] = maskEffect[i].transform.Find("txtNext").GetComponent<TextMeshProUGUI>();
		}
	}

	/// <summary>
	/// Refreshes the main title right away and sets bReLocalize, so the window labels are rebuilt
	/// on the next open.
	/// </summary>
	public static void SReLocalize()
	{
		curMgr.Localize(true);
		curMgr.bReLocalize = true;
	}

	void Awake()
	{
		curMgr = this;
	}

	void Start()
	{
		iLoading--;
		CalcRelicEnhance();
	}

	/// <summary>
	/// Runs only once, on the first open, and fills the cached references.
	/// </summary>
	void Init()
	{
		bInitNeed = false;
		Localize(false);
	}

	/// <summary>
	/// Loading relic buffs in Start before the window can open lets stats apply even if the window
	/// is never shown.
	/// </summary>
	public void MaskWindowOn()
	{
		if (iLoading > 0)
		{
			return;
		}
		iLoading++;

		if (bInitNeed) Init();
		if (bReLocalize) Localize(false);

		canvasUI.enabled = true;
		leftWindow.enabled = true;
		GameUIMgr.SRightWindowClose();
		GameUIMgr.SSetMainUiOn(false);
		BattleMgr.CloseFailScroll();
		GameUIMgr.SCloseMenu();
		// Only the last flag is true, which selects the left panel used by this window.
		GameUIMgr.SOpenLeftPanel(false, false, false, false, false, false, false, false, false, false, false, false, false, false, true);
		OpenTabMask(0);
		SoundMgr.PlaySfx(SoundName.BtnPress);
		iLoading--;
	}

	public static void SMaskWindowOff()
	{
		curMgr.MaskWindowOff();
	}

	public void MaskWindowOff()
	{
		if (iLoading > 0)
		{
			return;
		}
		iLoading++;
		curMgr.canvasUI.enabled = false;
		curMgr.leftWindow.enabled = false;
		GameUIMgr.SCloseLeftPanel();
		GameUIMgr.SSetMainUiOn(true);
		MissionMgr.SRefreshMission();
		SoundMgr.PlaySfx(SoundName.BtnPress);
		iLoading--;
	}

	/// <summary>
	/// Uses the five rows of maskEffect to index maskParts, txtPartName and the arrays read by
	/// SetArrows. The main view therefore needs at least five parts.
	/// </summary>
	public void OpenTabMask(int tab)
    {
		relicTypeTab = tab + 1;
        for (int i = 0; i < maskEffect.Length; i++)
        {
			// The last main-view part takes its icon from the separate id range 10000 + i. Its row
			// in the own-effect list uses the regular per-type id.
			if (i == (maskParts.Length - 1))
			{
				maskParts[i].sprite = AddressableMgr.GetRelicIcon(10000 + i);
				imgMaskParts[i].sprite = AddressableMgr.GetRelicIcon(i + ((relicTypeTab - 1) * 5));
			}
			else
			{
				maskParts[i].sprite = AddressableMgr.GetRelicIcon(i + ((relicTypeTab - 1) * 5));
				imgMaskParts[i].sprite = AddressableMgr.GetRelicIcon(i + ((relicTypeTab - 1) * 5));
			}
			// Part ids run i + (relicTypeTab - 1) * 5. For example, type 2 with part 3 gives id 8
			// for the icon and for the key mask_part_8.
			txtPartName[i].text = LocalizationText.GetText("mask_part_" + (i + ((relicTypeTab - 1) * 5)).ToString());
			maskName[i].text = LocalizationText.GetText("mask_part_" + (i + ((relicTypeTab - 1) * 5)).ToString());
			txtMaskEffect[i].text = FormatString.TextEffectTitle((TorbeLor.eEffectType)DataHandler.GetSysRelic(relicTypeTab)[i].abilityType);
		}
        // Index order matters: four assist levels, then the ancient level at index 4, matching the
        // five system relic entries.
        int[] lvs = new int[] {
            DataHandler.GetPlayRelic(relicTypeTab).assistLv1,
            DataHandler.GetPlayRelic(relicTypeTab).assistLv2,
            DataHandler.GetPlayRelic(relicTypeTab).assistLv3,
            DataHandler.GetPlayRelic(relicTypeTab).assistLv4,
            DataHandler.GetPlayRelic(relicTypeTab).ancientLv
        };
        for (int i = 0; i < maskEffect.Length; i++)
        {
            txtPartLv[i].text = "Lv. " + lvs[i];
            maskLv[i].text = "Lv. " + lvs[i];
			// The current value is abilityValue + abilityValueInc * (lv - 1). For example, with
			// value 10, increment 2 and level 4, the result is 16, and the next level shows 18.
			maskPrev[i].text = FormatString.TextIntPer0(DataHandler.GetSysRelic(relicTypeTab)[i].abilityValue + DataHandler.GetSysRelic(relicTypeTab)[i].abilityValueInc * (lvs[i] - 1));
			// At maxLv the next value and its arrow are hidden.
			if (lvs[i] < DataHandler.GetSysRelic(relicTypeTab)[i].maxLv)
            {
                maskNext[i].text = FormatString.TextIntPer0(DataHandler.GetSysRelic(relicTypeTab)[i].abilityValue + DataHandler.GetSysRelic(relicTypeTab)[i].abilityValueInc * lvs[i]);
                maskNext[i].gameObject.SetActive(true);
                maskArrow[i].SetActive(true);
            }
            else
            {
                maskNext[i].gameObject.SetActive(false);
                maskArrow[i].SetActive(false);
            }
        }
        txtEnhance.text = LocalizationText.GetText("mask_enhance");
        // nextRelic runs 1 to 5 and selects which part the enhance button upgrades, so its price
        // uses entry nextRelic - 1.
        int cond = DataHandler.GetSysRelic(relicTypeTab)[DataHandler.GetPlayRelic(relicTypeTab).nextRelic - 1].buyingCnt;
        int condInc = DataHandler.GetSysRelic(relicTypeTab)[DataHandler.GetPlayRelic(relicTypeTab).nextRelic - 1].buyingCntInc;
        int lv = lvs[DataHandler.GetPlayRelic(relicTypeTab).nextRelic - 1];
        // For example, with cond 100, condInc 20 and that part at level 3, the price is 160. The
        // button is enabled only while condMight covers it.
        txtEnhancePrice.text = FormatString.TextInt(cond + (condInc * lv));
        btnEnhance.interactable = DataHandler.Goods.condMight >= (cond + (condInc * lv));
        // Once the ancient part reaches maxLv, the max panel shows and enhancing stays disabled
        // regardless of currency.
        if (lvs[4] >= DataHandler.GetSysRelic(relicTypeTab)[4].maxLv)
        {
            maxPanel.SetActive(true);
            btnEnhance.interactable = false;
        }
        // The success-rate text appears only when the next part is the ancient one.
        if (DataHandler.GetPlayRelic(relicTypeTab).nextRelic == 5)
        {
            txtPercent.text = FormatString.StringFormat(LocalizationText.GetText("all_succrate"), FormatString.TextIntPer0(DataHandler.GetRelicEnhanceProp(lvs[4])));
            txtPercent.gameObject.SetActive(true);
        }
        else
        {
            txtPercent.gameObject.SetActive(false);
        }
        SetArrows(relicTypeTab);
    }

    public void SetArrows(int iRelicTypeTab)
    {
        // For example, with nextRelic 3 and five parts, arrows 0 and 1 get enableCol and arrows 2
        // and 3 get disableCol.
        for (int i = 1; i < maskParts.Length; i++)
        {
            if (i < DataHandler.GetPlayRelic(iRelicTypeTab).nextRelic)
                arrows[i - 1].color = enableCol;
            else
                arrows[i - 1].color = disableCol;
        }
    }

    public void MaskEnhance()
    {
        // Parts 1 to 4 always succeed locally, so their effect and sound play at once and the
        // request carries isUpgrade true.
        if (DataHandler.GetPlayRelic(relicTypeTab).nextRelic == 5)
        {
            upgradeSuccess = false;     // the server rolls the ancient part; AMaskEnhancSucc shows its result
        }
        else
        {
            partSucc[DataHandler.GetPlayRelic(relicTypeTab).nextRelic - 1].Play();
            SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
            upgradeSuccess = true;
        }
        SetArrows(relicTypeTab);
        TrySVMaskEnhance();
    }

    /// <summary>
    /// Clears relic stats and then adds each part's current value for every relic type, using the
    /// same value formula as OpenTabMask. It recalculates all stats once at the end.
    /// </summary>
    public void CalcRelicEnhance()
	{
		BuffMgr.Instance.RelicStatReset();
		for (int j = 0; j < DataHandler.GetSysRelics().Count; j++)
		{
			int[] lvs = new int[] {
				DataHandler.GetPlayRelic(j + 1).assistLv1,
				DataHandler.GetPlayRelic(j + 1).assistLv2,
				DataHandler.GetPlayRelic(j + 1).assistLv3,
				DataHandler.GetPlayRelic(j + 1).assistLv4,
				DataHandler.GetPlayRelic(j + 1).ancientLv
			};
			for (int i = 0; i < lvs.Length; i++)
			{
                int value = DataHandler.GetSysRelic(j + 1)[i].abilityValue + (DataHandler.GetSysRelic(j + 1)[i].abilityValueInc * (lvs[i] - 1));
                BuffMgr.Instance.ChangeRelicStat((TorbeLor.eEffectType)DataHandler.GetSysRelic(j + 1)[i].abilityType, value, false);
            }
		}
		BuffMgr.Instance.CalcAllStat();
	}

	public void TrySVMaskEnhance()
    {
        // CoverCamera.Hold is balanced by Release in both the success and the failure callback.
        data = new TorbeLor.nMaskEnhancePost();
        data.relicType = DataHandler.GetPlayRelic(relicTypeTab).relicType;
        data.isUpgrade = upgradeSuccess;
        CoverCamera.Hold();
        SvConnectManager.Instance.RequestSvPost(true, 0, IVServerFormat.UrlApi.GetUrl("relic/enhance"), typeof(TorbeLor.nMaskEnhanceReturn), AMaskEnhancSucc, AMaskEnhancFail, data);
    }
    /// <summary>
    /// Releases the cover and drops the request body; the shown relic data stays unchanged.
    /// </summary>
    void AMaskEnhancFail(IVServerFormat.SvError error, object request)
    {
        CoverCamera.Release();
        data = null;
        iLoading--;
    }
    /// <summary>
    /// A reply that is not an nMaskEnhanceReturn is sent to the failure path.
    /// </summary>
    void AMaskEnhancSucc(object result, object request)
    {
        TorbeLor.nMaskEnhanceReturn rtn = result as TorbeLor.nMaskEnhanceReturn;
        if (rtn == null) { AMaskEnhancFail(new IVServerFormat.SvError(IVServerFormat.eErrorCode.NULL_OR_EMPTY), request); return; }
        if (DataHandler.GetPlayRelic(relicTypeTab).nextRelic == 5)
        {
            // This comparison must run before SetPlayRelic overwrites the stored relic. After
            // that, the old ancient level is gone and the two values would always be equal.
            if (rtn.playRelic.ancientLv > DataHandler.GetPlayRelic(relicTypeTab).ancientLv)
            {
                upgradeSuccess = true;
                ptcSucc.Play();
                SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
            }
            else
            {
                upgradeSuccess = false;
                ptcFail.Play();
                SoundMgr.PlaySfx(SoundName.ReinforceFailed);
            }
        }
        DataHandler.SetGoods(rtn.playCurrency, true);
        DataHandler.SetPlayRelic(relicTypeTab, rtn.playRelic);
        // Passes relicTypeTab - 1 because OpenTabMask adds 1 again. CalcRelicEnhance then applies
        // the new levels to the buffs.
        OpenTabMask(relicTypeTab- 1);
        CalcRelicEnhance();
        rtn = null;
        CoverCamera.Release();
    }

    /// <summary>
    /// Opens the shared help popup with the upgrade help text.
    /// </summary>
    public void HelpMsg()
	{
		SoundMgr.PlaySfx(SoundName.BtnPress);
		GameUIMgr.SOpenHelp(LocalizationText.GetText("help_upgrade"));
	}
}
