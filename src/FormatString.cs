/*
 * Turns game numbers, times, percentages, effect values, conditions and item codes into display
 * strings. It does this either by building text in two shared static StringBuilders or by filling
 * templates returned from LocalizationText.GetText. Percent inputs are integers scaled so that
 * 10000 means 1% (1000 means 1% for TextIntSmallPer3), and each TextIntPer* variant splits that
 * integer into whole and fractional digits. Large BigInteger amounts are shortened to a few digits
 * plus letter suffixes taken from alphabetList. Each builder method clears its builder first and
 * copies the text out before a nested helper reuses it, so these calls must never overlap, for
 * example from several threads. StringFormat is the central template filler and formats with the
 * invariant culture.
 */
using System.Numerics;
using DB;
using UnityEngine;
using System.Text;
using System;
using System.Collections.Generic;
using System.Globalization;

public static class FormatString
{
    #region CONSTANT CHAR
    public const char C_Sharp = '#';
    public const char C_Zero = '0';
    public const char C_Dot = '.';
    public const char C_Percent = '%';
    public const char C_BracketS = '(';
    public const char C_BracketE = ')';
    
    /// <summary>
    /// The char and string constants below are joined by the Combine* and Text* helpers, so
    /// changing one changes every string built from it.
    /// </summary>
    const string S_Empty = "";
    public const string S_Blank = " ";
    public const string S_BreakLine = "\n";
    public const string S_CommaSpace = ", ";
    public const string S_SlashSpace = " / ";
    public const string S_SplitDot = "・";
    public const string S_Ellipsis = @"...";
    public const string S_ArrowRight = " → ";
    public const string S_Hypen = @"-";
    public const string S_IncBlank = @"▲ ";
    public const string S_DecBlank = @"▼ ";
    public const string S_BlankRp = " RP";
    public const string S_Dollar = @"$ ";
    #endregion


    #region CONSTANT FORMAT
    //int
    const string F_Int = @"N0";
    const string F_Hex = @"X";
    const string F_Hex2 = @"X2";
    const string F_Int1 = @"D1";
    const string F_Int2 = @"D2";
    const string F_Int3 = @"D3";

    //float
    const string F_Float1 = @"N1";
    const string F_Float2 = @"N2";
    const string F_Float3 = @"N3";
    const string F_Float4 = @"N4";
    #endregion

    #region CONSTANT STRING

    // %
    const string IntPer1 = @"{0}.{1:0}%";
    const string IntPer2 = @"{0}.{1:00}%";
    const string IntPer0Comma = @"{0:#,0}%";
    /// <summary>
    /// The custom percent formats multiply the value by 100 before printing, so TextFloatPer*
    /// passes a fraction: 10000 / 1000000f = 0.01, which prints as "1%".
    /// </summary>
    const string FloatPer0 = @"{0:0%}";
    const string FloatPer1 = @"{0:0.0%}";
    const string FloatPer2 = @"{0:0.00%}";
    const string FloatPer3 = @"{0:0.000%}";

    // TIME
    const string TimeSec = @"s";
    /// <summary>
    /// "#,00" pads the hours to at least two digits and adds group separators once they pass three
    /// digits, so 5 hours prints "05" and 1234 hours prints "1,234".
    /// </summary>
    const string TimeBracket = @"({0:#,00}:{1:00}:{2:00})";
    const string TimeDHMS = @"time_dhms";
    const string TimeHMS = @"{0:#,00}:{1:00}:{2:00}";
    const string TimeHMS_Space = @"{0:#,00} : {1:00} : {2:00}";
    const string TimeMS = @"{0:#,0}:{1:00}";
    const string TimeM0S = @"{0:00}:{1:00}";

    // DATE
    const string UTCDateUntil = "~ yyyy-MM-dd HH:mm (UTC)";
    const string UTC9DateUntil = "~ yyyy-MM-dd HH:mm (UTC+9)";

    public const string DateTimeParse = "yyyy-MM-dd HH:mm:ss";
    public const string TimeParse = "HH:mm:ss";
    public const string DateTimeParse0 = "0000-00-00 00:00:00";

    // DATE TO STRING
    const string DtUtc9Line1 = @"yy-MM-dd (UTC+9)";
    /// <summary>
    /// The verbatim literal spans two source lines, so the formatted date carries a line break
    /// before the "(UTC+9)" label.
    /// </summary>
    const string DtUtc9Line2 = @"yy-MM-dd HH:mm
(UTC+9)";
    const string DtUtc9Clock1 = @"HH:mm (UTC+9)";
    
    /// <summary>
    /// These are lookup keys, not formats: each Text* method passes one to
    /// LocalizationText.GetText, and the returned template supplies the placeholders that
    /// StringFormat fills.
    /// </summary>
    const string DtLeftM = @"dtleft_m";
    const string DtLeftH = @"dtleft_h";
    const string DtLeftMNoLeft = @"dtleft_m_noleft";
    const string DtLeftHNoLeft = @"dtleft_h_noleft";
    const string DtLeftD = @"dtleft_d";
    const string DtLeftHMS = @"dtleft_hms";
    const string DtLeftDHMS = @"dtleft_dhms";

    // COUNT
    const string Level = @"Lv.{0}";
    const string LevelPerMax = @"Lv.{0} / {1}";
    const string LevelCon = @"Lv.{0:#,0} {1}";
    public const string LevelName = @"Lv.{0} {1}";
    const string LevelBracket = @"[Lv.{0}]";
    const string LevelBracketName = @"[Lv.{0}] {1}";
    const string LevelChage = @"Lv.{0:#,0} → {1:#,0}";
    const string ValueChange = @"{0} → {1}";

    const string XCount = @"x{0:#,0}";
    const string XCountBlank = @"x {0:#,0}";
    const string AddCount = @"+";
    const string AddIntPer0 = @"+{0}%";
    const string AddIntPer1 = @"+{0}.{1:0}%";
    const string AddIntPer2 = @"+{0}.{1:00}%";
    const string SubIntPer0 = @"-{0}%";
    const string SubIntPer1 = @"-{0}.{1:0}%";
    const string SubIntPer2 = @"-{0}.{1:00}%";
    const string MulIntPer0 = @"x{0}%";
    const string MulIntPer1 = @"x{0}.{1:0}%";
    const string MulIntPer2 = @"x{0}.{1:00}%";
    /// <summary>
    /// Rich-text markup that TextShopLimit substitutes for the count when it is zero, so the zero
    /// shows in red inside the localized limit template.
    /// </summary>
    const string ColorRed0 = @"<color=#FF7272>0</color>";
    const string CntPer = @"{0}/{1}";
    /// <summary>
    /// The Red variants wrap only the left number in a color tag. TextCntPerRed and
    /// TextCntPerRedBlank choose between these and the plain CntPer forms.
    /// </summary>
    const string CntPerRed = @"<color=#FF7272>{0}</color>/{1}";
    const string CntPerRedBlank = @"<color=#FF7272>{0}</color> / {1}";
    const string CntPerInt = @"{0:#,0}/{1:#,0}";
    const string CntPerIntBlank = @"{0:#,0} / {1:#,0}";
    const string CntPerBlank = @"{0} / {1}";
    const string CntPerBracket = @"({0}/{1})";
    const string CntAddBracket = @"{0:#,0} (+{1:#,0})";
    const string CntSubBracket = @"{0:#,0} ({1:#,0})";
    const string RankAddBracket = @"all_rankadd";
    const string RankSubBracket = @"all_ranksub";
    
    /// <summary>
    /// The dollar and euro formats keep two decimals while the won and yen formats print whole
    /// amounts, each with group separators.
    /// </summary>
    public const string CashDLR = "＄ {0:#,0.00}";
    public const string CashEUR = "€ {0:#,0.00}";
    public const string CashWON = "￦ {0:#,0}";
    public const string CashYEN = "￥ {0:#,0}";

    // STAGE
    public const string AreaStageNoWave = @"{0:#,0}-{1}";
    
    // EFFECT
    const string EffectTtle = @"efc";
    const string DebuffTitle = @"debuff";
    
    /// <summary>
    /// Prefix for condition keys, joined with the condition's integer value in TextCondition and
    /// with condition plus value for the Etc case.
    /// </summary>
    const string CondDesc = @"cond";
    
    public const string SkillActiveDesc = @"activedesc";
    
    // CHAT COLOR
    const string ChatWhite = "#EDEDEDFF";
    /// <summary>
    /// Chat colors are RGBA hex strings; GetChatColor returns ChatPurple for every argument.
    /// </summary>
    const string ChatGreen = "#A5E95BFF";
    const string ChatBlue = "#4F9CD5FF";
    const string ChatPurple = "#B0A0FFFF";
    const string ChatYellow = "#FFF284FF";
    const string ChatViolet = "#D259E6FF";
    const string ChatRed = "#D74C4CFF";
    
    #endregion


    #region VARIABLE STRINGBUIlDER
    /// <summary>
    /// Shared scratch builder that is reused by most Text* and Combine* methods. Its contents are
    /// valid only until the next call, so callers must keep the returned string rather than a
    /// reference to the builder.
    /// </summary>
    static StringBuilder sb = new StringBuilder(256);
    /// <summary>
    /// Second shared builder, used by StringFormat, the time helpers and the localization-key
    /// builders. Because it is separate from sb, a method can build a key here while a helper it
    /// calls fills sb.
    /// </summary>
    static StringBuilder sbformat = new StringBuilder(256);
    /// <summary>
    /// Suffix letters for the shortened big-number formats. The unit count indexes this array
    /// modulo its 26 entries, so unit 0 gives "A" and unit 1 gives "B".
    /// </summary>
    static readonly string[] alphabetList = new string[]
    {
        "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M",
        "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"
    };
    #endregion

    
    #region FUNCTION
    /// <summary>
    /// Invariant culture passed to AppendFormat in StringFormat and TextShopLimit, so those
    /// templates use "." for decimals and "," for grouping whatever the device locale. The plain
    /// ToString calls elsewhere do not use it.
    /// </summary>
    static readonly IFormatProvider provider = CultureInfo.InvariantCulture;
    /// <summary>
    /// Null or empty text logs nothing. Text shorter than 512 characters goes out as one warning.
    /// Longer text is logged as 500-character chunks, so 1200 characters become three entries of
    /// 500, 500 and 200.
    /// </summary>
    public static void PrintLog(string strtext)
    {
        if (string.IsNullOrEmpty(strtext))
        {
            return;
        }
        
        if (strtext.Length < 512)
        {
            Debug.LogWarning(strtext);
            return;
        }

        sb.Length = 0;
        sb.Append(strtext);

        // The text is copied into sb so that each pass can take the first 500 characters and then
        // remove them. The loop leaves at most 500 characters for the last log call.
        while (sb.Length > 500)
        {
            Debug.Log(sb.ToString(0, 500));
            sb.Remove(0, 500);
        }
        Debug.Log(sb.ToString());
    }

    /// <summary>
    /// Central template filler used by most methods below. It clears sbformat, formats with the
    /// invariant provider, and returns a fresh string, so a template returned by GetText can be
    /// filled safely even when the arguments were built with sb.
    /// </summary>
    public static string StringFormat(string format, params object[] args)
    {
        sbformat.Length = 0;
        sbformat.AppendFormat(provider, format, args);
        
        return sbformat.ToString();
    }

    /// <summary>
    /// The stage code packs the area in the hundreds and the stage in the last two digits: 1203
    /// gives area 12 and stage 3, which fill the two slots of the localized "msg_stageopen"
    /// template.
    /// </summary>
    public static string TextOpenStageClear(int iopenstage)
    {
        int iarea = iopenstage / 100;
        int istage = iopenstage % 100;

        sbformat.Length = 0;
        sbformat.AppendFormat(LocalizationText.GetText("msg_stageopen"), iarea.ToString(), istage.ToString());

        return sbformat.ToString();
    }

    /// <summary>
    /// Maps an item type to a key prefix. With the default key of -1 the bare prefix is returned;
    /// otherwise the prefix joined with the key is localized, so a cape type with key 5 looks up
    /// "cape5". Types not listed leave the prefix empty, so the key digits alone become the lookup
    /// key.
    /// </summary>
    public static string GetRewardType(int rewardType, int key = -1)
    {
        string desc = "";
        switch ((ItemTable.eType)rewardType)
        {
            case ItemTable.eType.CURRENCY:
                desc = "currency";
                break;
            case ItemTable.eType.WEAPON_PIECE:
                desc = "wp";
                break;
            case ItemTable.eType.EQUIP_CAPE:
                desc = "cape";
                break;
            case ItemTable.eType.EQUIP_HAT:
                desc = "hat";
                break;
            case ItemTable.eType.EQUIP_SHOES:
                desc = "shoes";
                break;
            case ItemTable.eType.ACC_EAR:
                desc = "ear";
                break;
            case ItemTable.eType.ACC_NECK:
                desc = "neck";
                break;
            case ItemTable.eType.ACC_RING:
                desc = "ring";
                break;
            case ItemTable.eType.TREASURE:
                desc = "treasure";
                break;
            case ItemTable.eType.ITEM_CONSUMABLE:
            // All five item subtypes share the "item" prefix, so they are told apart only by the
            // key.
            case ItemTable.eType.ITEM_ENHANCE:
            case ItemTable.eType.ITEM_AWAKEN:
            case ItemTable.eType.ITEM_AWAKENPLUS:
            case ItemTable.eType.ITEM_VIP_PT:
                desc = "item";
                break;
            case ItemTable.eType.COSTUME_CLOTH:
                desc = "coscloth";
                break;
            case ItemTable.eType.COSTUME_WEAPON:
                desc = "cosweapon";
                break;
            case ItemTable.eType.BOX:
                desc = "box";
                break;
        }

        if (key < 0) return desc;
        desc = LocalizationText.GetText(CombineAllString(desc, key.ToString()));
        return desc;
    }

    /// <summary>
    /// Accepts a name only if every character falls in one of the listed ranges: Latin letters,
    /// digits, the listed Cyrillic, Latin-1, Hangul, kana and CJK blocks. Any other character
    /// returns false at once. An empty string returns true because the loop never runs, and a null
    /// name throws on the Length read.
    /// </summary>
    public static bool IsAvailName(string strname)
    {
        int isize = strname.Length;

        for (int i = 0; i < isize; i++)
        {
            int ch = strname[i];
            // For a surrogate pair, the two UTF-16 units are combined into one code point and i is
            // advanced past the low unit. This lets the supplementary CJK ranges below, which lie
            // above 0xFFFF, be matched.
            if (char.IsSurrogatePair(strname, i)) ch = char.ConvertToUtf32(strname[i], strname[++i]);

            // ENG
            if (ch >= 'A' && ch <= 'Z')
            {
                continue;
            }

            if (ch >= 'a' && ch <= 'z')
            {
                continue;
            }

            // INT
            if (ch >= '0' && ch <= '9')
            {
                continue;
            }

            // CYRILLIC
            if (ch >= 0x0410 && ch <= 0x044F)
            {
                continue;
            }

            // GERMAN
            if (ch >= 0x00C4 && ch <= 0x00F1)
            {
                continue;
            }

            // KO 한글 0xAC00 - 0xD7A3
            if (ch >= 0xAC00 && ch <= 0xD7A3)
            {
                continue;
            }

            // JA 日本語ひらがな・カタカナ 0x3040 - 0x30FF
            if (ch >= 0x3040 && ch <= 0x30FF)
            {
                continue;
            }

            // CJK 일본어 자모.                  참고: 일본어는 자모가 곧 글자이므로 결합해주지 않아도 완성된글자가 출력됨.
            if (ch >= 0x31F0 && ch <= 0x31FF)
            {
                continue;
            }

            // 漢字 0x4E00 - 0x9FBF
            if (ch >= 0x4E00 && ch <= 0x9FBF)
            {
                continue;
            }

            // KanjiEx 漢字 0x3400 - 0x4DBF
            if (ch >= 0x3400 && ch <= 0x4DBF)
            {
                continue;
            }

            // CJK 한자 호환용 0xF900 - 0xFAFF
            if (ch >= 0xF900 && ch <= 0xFAFF)
            {
                continue;
            }

            // CJK 유니폼 확장 B 0x20000 - 0x2A6DF -> KanjiEx 2
            if (ch >= 0x20000 && ch <= 0x2A6DF)
            {
                continue;
            }

            // CJK 유니폼 확장 C 0x2A700 - 0x2B73F -> KanjiEx 3
            if (ch >= 0x2A700 && ch <= 0x2B73F)
            {
                continue;
            }

            // CJK 유니폼 확장 D 0x2B740 - 0x2B81F -> KanjiEx 4
            if (ch >= 0x2B740 && ch <= 0x2B81F)
            {
                continue;
            }

            // CJK 유니폼 호환용 한자 0x2F800 - 0x2FA1F -> KanjiEx 7
            if (ch >= 0x2F800 && ch <= 0x2FA1F)
            {
                continue;
            }

            return false;
        }

        return true;
    }

    /// Negative number
    static string BigIntString1M(BigInteger val)
    {
        if (val > -1000)
            return val.ToString(F_Int);

        int iunitpos = 0;
        int iunitcount = 0;
        while (val <= -10000)
        {
            val /= 10;
            ++iunitpos;
        }

        // Every three divisions make one unit letter, and the leftover divisions (0 to 2) choose
        // where the decimal point goes.
        iunitcount = iunitpos / 3;
        iunitpos %= 3;

        // val is now between -9999 and -1000, so the cast to int is exact. The divisor 10^(3 -
        // position) keeps one to three digits before the point.
        float fstage = (int) val / Mathf.Pow(10, 3 - iunitpos);

        sb.Length = 0;
        sb.Append(fstage.ToString(F_Float1));

        // Appends one letter per pass, subtracting 26 each time. A count of 1 appends "B"; a count
        // of 27 appends "B" and then "B" again; a count of 26 appends "A" twice.
        while (iunitcount >= 0)
        {
            var index = iunitcount % alphabetList.Length;
            iunitcount -= alphabetList.Length;
            sb.Append(alphabetList[index]);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Shortens a value to about four significant digits plus letters. Below 1000 it prints a plain
    /// grouped integer. Otherwise val is divided by 10 until it is below 10000. For 1234567 there
    /// are three divisions to 1234, so count is 1 and position 0, and 1.234 formats with one
    /// decimal as "1.2B". Any value from 1000 to 9999 needs no division and gets the "A" suffix,
    /// for example "5.0A" for 5000.
    /// </summary>
    public static string BigIntString1(BigInteger val)
    {
        if (val < 0)
        {
            return BigIntString1M(val);
        }
        if (val < 1000)
        {
            return val.ToString(F_Int);
        }

        int iunitpos = 0;
        int iunitcount = 0;
        while (val >= 10000)
        {
            val /= 10;
            ++iunitpos;
        }

        iunitcount = iunitpos / 3;
        iunitpos %= 3;

        // The remaining four digits are scaled by the position: after 4 divisions (count 1,
        // position 1), 1234 / 100 gives 12.34, which prints as "12.3B".
        float fstage = (int) val / Mathf.Pow(10, 3 - iunitpos);

        sb.Length = 0;
        sb.Append(fstage.ToString(F_Float1));

        while (iunitcount >= 0)
        {
            var index = iunitcount % alphabetList.Length;
            iunitcount -= alphabetList.Length;
            sb.Append(alphabetList[index]);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Same shortening as BigIntString1, but with four-digit units and up to five significant
    /// digits. Values below 10000, negatives included, print as plain integers. For 123456 there is
    /// one division to 12345, so count is 0 and position 1, and 12345 / 1000 = 12.345 prints with
    /// three decimals as "12.345A".
    /// </summary>
    public static string BigIntString2(BigInteger val)
    {
        if (val < 10000)
        {
            return val.ToString(F_Int);
        }

        int iunitpos = 0;
        int iunitcount = 0;
        while (val >= 100000)
        {
            val /= 10;
            ++iunitpos;
        }

        iunitcount = iunitpos / 4;
        iunitpos %= 4;

        float fstage = (int) val / Mathf.Pow(10, 4 - iunitpos);

        sb.Length = 0;
        // The number of decimals shrinks as the position grows, so the digit count stays constant:
        // position 0 gives x.xxxx and position 3 gives xxxx.x.
        if (iunitpos == 0)
        {
            sb.Append(fstage.ToString(F_Float4));
        }
        else if (iunitpos == 1)
        {
            sb.Append(fstage.ToString(F_Float3));
        }
        else if (iunitpos == 2)
        {
            sb.Append(fstage.ToString(F_Float2));
        }
        else
        {
            sb.Append(fstage.ToString(F_Float1));
        }

        while (iunitcount >= 0)
        {
            var index = iunitcount % alphabetList.Length;
            iunitcount -= alphabetList.Length;
            sb.Append(alphabetList[index]);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Three-digit units like BigIntString1, but with more decimals when fewer digits lead: 1234
    /// prints as "1.234A", 12345 becomes 1234 / 100 and prints as "12.34A", and 123456 prints as
    /// "123.4A". Values below 1000, negatives included, print as plain integers.
    /// </summary>
    public static string BigIntString3(BigInteger val)
    {
        if (val < 1000)
        {
            return val.ToString(F_Int);
        }

        int iunitpos = 0;
        int iunitcount = 0;
        while (val >= 10000)
        {
            val /= 10;
            ++iunitpos;
        }

        iunitcount = iunitpos / 3;
        iunitpos %= 3;

        float fstage = (int) val / Mathf.Pow(10, 3 - iunitpos);

        sb.Length = 0;
        if (iunitpos == 0)
        {
            sb.Append(fstage.ToString(F_Float3));
        }
        else if (iunitpos == 1)
        {
            sb.Append(fstage.ToString(F_Float2));
        }
        else
        {
            sb.Append(fstage.ToString(F_Float1));
        }

        while (iunitcount >= 0)
        {
            var index = iunitcount % alphabetList.Length;
            iunitcount -= alphabetList.Length;
            sb.Append(alphabetList[index]);
        }

        return sb.ToString();
    }

    /// <summary>
    /// The N0 format adds group separators and no decimals, using the current culture because no
    /// provider is passed.
    /// </summary>
    public static string TextInt(int ivalue)
    {
        return ivalue.ToString(F_Int);
    }

    public static string TextInt(long ivalue)
    {
        return ivalue.ToString(F_Int);
    }

    public static string TextInt(BigInteger ivalue)
    {
        return ivalue.ToString(F_Int);
    }

    /// <summary>
    /// D2 pads to at least two digits: 5 gives "05" and 123 stays "123".
    /// </summary>
    public static string TextInt2(int ivalue)
    {
        return ivalue.ToString(F_Int2);
    }

    public static string TextHex(int ivalue)
    {
        return ivalue.ToString(F_Hex);
    }

    public static string TextHex2(int ivalue)
    {
        return ivalue.ToString(F_Hex2);
    }

    /// <summary>
    /// Prints a percent stored as 10000 = 1% and drops trailing zero decimals. 12345 gives "1" and
    /// then the digits 2, 3, 4 and 5, so "1.2345%". 15000 stops after one decimal as "1.5%". 10500
    /// gives "1.05%", because the zero tenths digit is still printed when later digits remain.
    /// </summary>
    public static string TextIntPer(int iper)
    {
        sb.Length = 0;
        sb.Append((iper / 10000).ToString());
        iper %= 10000;

        // Each early return stops once the remainder is zero, so an exact whole percent such as
        // 30000 prints "3%" with no point.
        if (iper == 0)
        {
            sb.Append('%');
            return sb.ToString();
        }

        sb.Append('.');
        sb.Append((iper / 1000).ToString());
        iper %= 1000;

        if (iper == 0)
        {
            sb.Append('%');
            return sb.ToString();
        }

        sb.Append((iper / 100).ToString());
        iper %= 100;

        if (iper == 0)
        {
            sb.Append('%');
            return sb.ToString();
        }

        sb.Append((iper / 10).ToString());
        iper %= 10;

        if (iper == 0)
        {
            sb.Append('%');
            return sb.ToString();
        }

        sb.Append(iper.ToString());
        sb.Append('%');

        return sb.ToString();
    }

    /// <summary>
    /// Keeps only the whole percent and truncates the rest: 19999 gives "1%".
    /// </summary>
    public static string TextIntPer0(int iper)
    {
        sb.Length = 0;
        sb.Append((iper / 10000).ToString());
        sb.Append('%');

        return sb.ToString();
    }

    public static string TextIntPer0(long iper)
    {
        sb.Length = 0;
        sb.Append((iper / 10000).ToString());
        sb.Append('%');

        return sb.ToString();
    }

    /// <summary>
    /// Whole-percent form with group separators, so 123450000 gives "12,345%".
    /// </summary>
    public static string TextIntPer0Comma(long iper)
    {
        sb.Length = 0;
        sb.Append((iper / 10000).ToString(F_Int));
        sb.Append('%');

        return sb.ToString();
    }

    public static string TextIntPer0CommaBi(BigInteger iper)
    {
        sb.Length = 0;
        sb.Append((iper / 10000).ToString(F_Int));
        sb.Append('%');

        return sb.ToString();
    }

    /// <summary>
    /// One decimal, truncated: 123456 gives whole part 12, and the remainder 3456 / 1000 = 3 gives
    /// "12.3%". D1 prints a zero digit when the remainder is below 1000.
    /// </summary>
    public static string TextIntPer1(long iper)
    {
        sb.Length = 0;
        sb.Append((iper / 10000).ToString());
        sb.Append('.');
        sb.Append((iper % 10000 / 1000).ToString(F_Int1));
        sb.Append('%');

        return sb.ToString();
    }

    /// <summary>
    /// Two decimals, truncated: the remainder 3456 / 100 = 34 gives "12.34%", and D2 turns a
    /// remainder of 500 into "05".
    /// </summary>
    public static string TextIntPer2(long iper)
    {
        sb.Length = 0;
        sb.Append((iper / 10000).ToString());
        sb.Append('.');
        sb.Append((iper % 10000 / 100).ToString(F_Int2));
        sb.Append('%');

        return sb.ToString();
    }

    /// <summary>
    /// Three decimals on the 10000 scale: 123456 gives "12.345%", with D3 padding so that 50
    /// becomes "005".
    /// </summary>
    public static string TextIntPer3(long iper)
    {
        sb.Length = 0;
        sb.Append((iper / 10000).ToString());
        sb.Append('.');
        sb.Append((iper % 10000 / 10).ToString(F_Int3));
        sb.Append('%');

        return sb.ToString();
    }

    /// <summary>
    /// Uses a 1000 = 1% scale instead: 12345 gives "12.345%" and 1005 gives "1.005%".
    /// </summary>
    public static string TextIntSmallPer3(long iper)
    {
        sb.Length = 0;
        sb.Append((iper / 1000).ToString());
        sb.Append('.');
        sb.Append((iper % 1000).ToString(F_Int3));
        sb.Append('%');

        return sb.ToString();
    }

    /// <summary>
    /// Same digit trimming as TextIntPer, wrapped in parentheses on every exit path, so 15000 gives
    /// "(1.5%)".
    /// </summary>
    public static string TextIntPerBracket(int iper)
    {
        sb.Length = 0;

        sb.Append('(');
        sb.Append((iper / 10000).ToString());
        iper %= 10000;

        if (iper == 0)
        {
            sb.Append('%');
            sb.Append(')');
            return sb.ToString();
        }

        sb.Append('.');
        sb.Append((iper / 1000).ToString());
        iper %= 1000;

        if (iper == 0)
        {
            sb.Append('%');
            sb.Append(')');
            return sb.ToString();
        }

        sb.Append((iper / 100).ToString());
        iper %= 100;

        if (iper == 0)
        {
            sb.Append('%');
            sb.Append(')');
            return sb.ToString();
        }

        sb.Append((iper / 10).ToString());
        iper %= 10;

        if (iper == 0)
        {
            sb.Append('%');
            sb.Append(')');
            return sb.ToString();
        }

        sb.Append(iper.ToString());
        sb.Append('%');
        sb.Append(')');

        return sb.ToString();
    }

    /// <summary>
    /// Divides by one million so that the percent format's ×100 turns the 10000 = 1% scale into
    /// percent: 15000 becomes 0.015 and prints "2%" with no decimals, "1.5%" with one. Unlike
    /// TextIntPer*, these round instead of truncate.
    /// </summary>
    public static string TextFloatPer0(int iper)
    {
        return StringFormat(FloatPer0, (iper / 1000000f));
    }

    public static string TextFloatPer1(int iper)
    {
        return StringFormat(FloatPer1, (iper / 1000000f));
    }

    public static string TextFloatPer2(int iper)
    {
        return StringFormat(FloatPer2, (iper / 1000000f));
    }

    public static string TextFloatPer3(int iper)
    {
        return StringFormat(FloatPer3, (iper / 1000000f));
    }

    /// <summary>
    /// The long overloads convert to float before dividing, so very large values keep only float
    /// precision.
    /// </summary>
    public static string TextFloatPer0(long iper)
    {
        return StringFormat(FloatPer0, (iper / 1000000f));
    }

    public static string TextFloatPer1(long iper)
    {
        return StringFormat(FloatPer1, (iper / 1000000f));
    }

    public static string TextFloatPer2(long iper)
    {
        return StringFormat(FloatPer2, (iper / 1000000f));
    }

    public static string TextFloatPer3(long iper)
    {
        return StringFormat(FloatPer3, (iper / 1000000f));
    }

    /// <summary>
    /// Adds a plus sign in front of the number as given, so a negative value gives "+-5".
    /// </summary>
    public static string TextAddInt(int ivalue)
    {
        sb.Length = 0;
        sb.Append(AddCount);
        sb.Append(ivalue.ToString());

        return sb.ToString();
    }

    public static string TextCntPer(string strleft, string strright)
    {
        return StringFormat(CntPer, strleft, strright);
    }

    public static string TextCntPerBlank(string strleft, string strright)
    {
        return StringFormat(CntPerBlank, strleft, strright);
    }

    /// <summary>
    /// A negative current count shows a red "-". A count below the target shows in red. A count at
    /// or above the target prints plainly, so (3, 5) gives a red 3 over 5 and (5, 5) gives "5/5".
    /// </summary>
    public static string TextCntPerRed(int ileft, int iright)
    {
        if (ileft < 0)
        {
            return StringFormat(CntPerRed, "-", iright.ToString());
        }

        if (ileft < iright)
        {
            return StringFormat(CntPerRed, ileft.ToString(), iright.ToString());
        }

        return StringFormat(CntPer, ileft.ToString(), iright.ToString());
    }

    /// <summary>
    /// Same rules as TextCntPerRed, but with spaces around the slash.
    /// </summary>
    public static string TextCntPerRedBlank(int ileft, int iright)
    {
        if (ileft < 0)
        {
            return StringFormat(CntPerRedBlank, "-", iright.ToString());
        }

        if (ileft < iright)
        {
            return StringFormat(CntPerRedBlank, ileft.ToString(), iright.ToString());
        }

        return StringFormat(CntPerBlank, ileft.ToString(), iright.ToString());
    }

    public static string TextLv(int ilv)
    {
        return StringFormat(Level, ilv.ToString());
    }

    public static string TextLvPerMax(int ilv, int imaxlv)
    {
        return StringFormat(LevelPerMax, ilv.ToString(), imaxlv.ToString());
    }

    public static string TextLvName(int ilv, string strname)
    {
        return StringFormat(LevelName, ilv.ToString(), strname);
    }

    /// <summary>
    /// Ranks of zero or below fill the localized rank template with "-" instead of a number.
    /// </summary>
    public static string TextRank(int irank)
    {
        if (irank <= 0)
        {
            return StringFormat(LocalizationText.GetText(@"all_rankvalue"), "-");
        }

        return StringFormat(LocalizationText.GetText(@"all_rankvalue"), irank);
    }

    /// <summary>
    /// Zero gives a hyphen. A positive change is shown with the down-arrow prefix, and a negative
    /// change is negated and shown with the up-arrow prefix, so -3 gives "▲ 3" and 4 gives "▼ 4".
    /// </summary>
    public static string TextRankChange(int irankchange)
    {
        if (irankchange == 0)
        {
            return FormatString.S_Hypen;
        }

        if (irankchange > 0)
        {
            return CombineAllString(S_DecBlank, irankchange.ToString());
        }

        irankchange *= -1;
        return CombineAllString(S_IncBlank, irankchange.ToString());
    }

    public static string TextRp(int irp)
    {
        return CombineAllString(irp.ToString(), S_BlankRp);
    }

    public static string TextTimeSec(int isec)
    {
        sbformat.Length = 0;
        sbformat.Append(isec.ToString());
        sbformat.Append(TimeSec);

        return sbformat.ToString();
    }

    /// <summary>
    /// The float is printed with the default ToString, which uses the current culture's decimal
    /// separator, followed by "s".
    /// </summary>
    public static string TextTimeSec(float fsec)
    {
        sbformat.Length = 0;
        sbformat.Append(fsec.ToString());
        sbformat.Append(TimeSec);

        return sbformat.ToString();
    }

    /// <summary>
    /// Splits seconds into hours, minutes and seconds: 3725 gives 1 h, then 125 s left, then 2 min
    /// and 5 s, so "01:02:05". Hours are not capped, so 90000 gives "25:00:00".
    /// </summary>
    public static string TextTime(int isec)
    {
        int ih = isec / 3600;
        isec -= ih * 3600;
        int im = isec / 60;
        isec -= im * 60;

        sbformat.Length = 0;
        sbformat.AppendFormat(TimeHMS, ih, im, isec);
        return sbformat.ToString();
    }

    public static string TextTimeSpace(int isec)
    {
        int ih = isec / 3600;
        isec -= ih * 3600;
        int im = isec / 60;
        isec -= im * 60;

        sbformat.Length = 0;
        sbformat.AppendFormat(TimeHMS_Space, ih, im, isec);
        return sbformat.ToString();
    }

    /// <summary>
    /// The time is converted by TimeUtils.ToLocalTime and formatted with a fixed "(UTC+9)" label in
    /// the pattern; the label text does not depend on the conversion.
    /// </summary>
    public static string TextDateTimeUtc9Clock1(DateTime utctime)
    {
        return TimeUtils.ToLocalTime(utctime).ToString(DtUtc9Clock1);
    }

    public static string TextDateTimeUtc9Line1(DateTime utctime)
    {
        return TimeUtils.ToLocalTime(utctime).ToString(DtUtc9Line1);
    }

    public static string TextDateTimeUtc9Line2(DateTime utctime)
    {
        return TimeUtils.ToLocalTime(utctime).ToString(DtUtc9Line2);
    }

    /// <summary>
    /// Same thresholds as TextLeftTimeDH, using the "noleft" templates and with no no-limit case. A
    /// past or current time gives a hyphen, and anything up to one minute shows as 1 minute.
    /// </summary>
    public static string TextLeftTimeDH_NoLeft(DateTime utctime)
    {
        if (utctime <= TimeUtils.Now())
        {
            return FormatString.S_Hypen;
        }

        var span = (utctime - TimeUtils.Now());
        if (span.TotalMinutes <= 1.0)
        {
            return StringFormat(LocalizationText.GetText(DtLeftMNoLeft), "1");
        }
        else if (span.TotalHours < 1.0)
        {
            // Minutes here is the minutes component of the span, which equals the whole minutes
            // left because the span is under an hour.
            return StringFormat(LocalizationText.GetText(DtLeftMNoLeft), (span.Minutes).ToString());
        }
        else if (span.TotalDays < 1.0)
        {
            return StringFormat(LocalizationText.GetText(DtLeftHNoLeft), span.Hours.ToString(), span.Minutes.ToString());
        }
        else
        {
            // Whole days come from TotalDays and hours from the component, so 2 days 3 h 40 min
            // gives ("2", "3").
            return StringFormat(LocalizationText.GetText(DtLeftD), ((int) span.TotalDays).ToString(), span.Hours.ToString());
        }
    }
    /// <summary>
    /// Picks the coarsest fitting form: up to 1 minute shows "1" minute, under an hour shows
    /// minutes, under a day shows hours and minutes, more than 5000 days shows the localized
    /// no-limit text, and anything else shows days and hours.
    /// </summary>
    public static string TextLeftTimeDH(DateTime utctime)
    {
        if (utctime <= TimeUtils.Now())
        {
            return FormatString.S_Hypen;
        }

        var span = (utctime - TimeUtils.Now());
        if (span.TotalMinutes <= 1.0)
        {
            return StringFormat(LocalizationText.GetText(DtLeftM), "1");
        }
        else if (span.TotalHours < 1.0)
        {
            return StringFormat(LocalizationText.GetText(DtLeftM), (span.Minutes).ToString());
        }
        else if (span.TotalDays < 1.0)
        {
            return StringFormat(LocalizationText.GetText(DtLeftH), span.Hours.ToString(), span.Minutes.ToString());
        }
        else if(span.TotalDays > 5000.0){
            return StringFormat(LocalizationText.GetText("event_time_no_limit"));    
        }else
        {
            return StringFormat(LocalizationText.GetText(DtLeftD), ((int) span.TotalDays).ToString(), span.Hours.ToString());
        }
    }

    /// <summary>
    /// Under a day, hours, minutes and seconds are passed as integers. At a day or more, whole days
    /// are added in front, so 1 day 2:03:04 fills the template with ("1", 2, 3, 4).
    /// </summary>
    public static string TextLeftTimeDHMS(DateTime utctime)
    {
        if (utctime <= TimeUtils.Now())
        {
            return FormatString.S_Hypen;
        }

        var span = (utctime - TimeUtils.Now());
        if (span.TotalDays < 1.0)
        {
            return StringFormat(LocalizationText.GetText(DtLeftHMS), span.Hours, span.Minutes, span.Seconds);
        }
        else
        {
            return StringFormat(LocalizationText.GetText(DtLeftDHMS), ((int) span.TotalDays).ToString(), span.Hours, span.Minutes, span.Seconds);
        }
    }

    /// <summary>
    /// The price is in hundredths: 1999 gives "$ 19.99" and 5 gives "$ 0.05", because D2 pads the
    /// cents.
    /// </summary>
    public static string TextPriceCash(int price)
    {
        sb.Length = 0;
        sb.Append(S_Dollar);
        sb.Append((price / 100).ToString());
        sb.Append('.');
        sb.Append((price % 100).ToString(F_Int2));

        return sb.ToString();
    }

    /// <summary>
    /// Daily refresh with value 30 uses one fixed localized text. Any other case looks up
    /// "shoplimit" plus the refresh type number and fills the count and limit, with a zero count
    /// replaced by red 0 markup.
    /// </summary>
    public static string TextShopLimit(TorbeLor.eRefreshType refreshtype, int refreshvalue, int icount, int ilimit)
    {
        sbformat.Length = 0;

        if (refreshtype == TorbeLor.eRefreshType.Daily && refreshvalue == 30)
        {
            sbformat.Append(LocalizationText.GetText("shoplimit30"));
        }
        else
        {
            if (icount == 0)
            {
                sbformat.AppendFormat(provider, LocalizationText.GetText(CombineAllString("shoplimit", ((int) refreshtype).ToString())), ColorRed0, ilimit.ToString());
            }
            else
            {
                sbformat.AppendFormat(provider, LocalizationText.GetText(CombineAllString("shoplimit", ((int) refreshtype).ToString())), icount.ToString(), ilimit.ToString());
            }
        }

        return sbformat.ToString();
    }

    /// <summary>
    /// The title key is "efc" plus the enum's integer value, built in sbformat and then localized.
    /// </summary>
    public static string TextEffectTitle(TorbeLor.eEffectType efctype)
    {
        sbformat.Length = 0;
        sbformat.Append(EffectTtle);
        sbformat.Append(((int) efctype).ToString());

        return LocalizationText.GetText(sbformat.ToString());
    }

    /// <summary>
    /// The float is truncated toward zero to a long first, so 1234.9 is treated as 1234. Each
    /// effect group then picks a percent precision on the 10000 = 1% scale. Enum values 51 to 54
    /// that have no case use one decimal, and everything else prints as a grouped integer.
    /// </summary>
    public static string TextEffectValue(TorbeLor.eEffectType efctype, float fvalue)
    {
        long ivalue = (long) fvalue;

        switch (efctype)
        {
            case TorbeLor.eEffectType.None:
                return ""; // no data

            case TorbeLor.eEffectType.SkillDamage:
            case TorbeLor.eEffectType.SkillCool:
            case TorbeLor.eEffectType.HealPerSec:
            case TorbeLor.eEffectType.PetBuff:
            case TorbeLor.eEffectType.GearBuff:
            case TorbeLor.eEffectType.AtkAble:
            case TorbeLor.eEffectType.HpAble:
            case TorbeLor.eEffectType.AtkWill:
            case TorbeLor.eEffectType.HpWill:
            case TorbeLor.eEffectType.AtkBuff:
            case TorbeLor.eEffectType.HpBuff:
                return TextIntPer0(ivalue);

            case TorbeLor.eEffectType.PetBoxDropRate:
            case TorbeLor.eEffectType.GoldDropRate:
            case TorbeLor.eEffectType.ExpDropRate:
            case TorbeLor.eEffectType.ChestDropRate:
            case TorbeLor.eEffectType.Mov:
            case TorbeLor.eEffectType.Spd:
                return TextIntPer1(ivalue);

            case TorbeLor.eEffectType.Damage:
            case TorbeLor.eEffectType.AtkBase:
            case TorbeLor.eEffectType.HpBase:
                return TextInt(ivalue);

            case TorbeLor.eEffectType.CrtRate:
                return TextIntPer2(ivalue);
        }

        if ((int) efctype >= 51 && (int) efctype <= 54)
        {
            return TextIntPer1(ivalue);
        }

        return TextInt(ivalue);
    }

    /// <summary>
    /// Same grouping as the float overload, except that the base attack and HP effects depend on
    /// the flags. When bper is false they print as plain integers. With bint set, they print as a
    /// whole percent when bownEffect is also set, and otherwise with three decimals on the 10000
    /// scale (12345 gives "1.234%"). Without bint they use the 1000 scale (12345 gives "12.345%").
    /// </summary>
    public static string TextEffectValue
    (TorbeLor.eEffectType efctype, long value, bool bint = false, bool bper = true, bool bownEffect = false)
    {
        switch (efctype)
        {
            case TorbeLor.eEffectType.None:
                return ""; // no data

            case TorbeLor.eEffectType.SkillDamage:
            case TorbeLor.eEffectType.SkillCool:
            case TorbeLor.eEffectType.HealPerSec:
            case TorbeLor.eEffectType.PetBuff:
            case TorbeLor.eEffectType.GearBuff:
            case TorbeLor.eEffectType.AtkAble:
            case TorbeLor.eEffectType.HpAble:
            case TorbeLor.eEffectType.AtkWill:
            case TorbeLor.eEffectType.HpWill:
            case TorbeLor.eEffectType.AtkBuff:
            case TorbeLor.eEffectType.HpBuff:
                return TextIntPer0(value);
            case TorbeLor.eEffectType.PetBoxDropRate:
            case TorbeLor.eEffectType.GoldDropRate:
            case TorbeLor.eEffectType.ExpDropRate:
            case TorbeLor.eEffectType.ChestDropRate:
            case TorbeLor.eEffectType.Mov:
            case TorbeLor.eEffectType.Spd:
                return TextIntPer1(value);

            case TorbeLor.eEffectType.Damage:
                return TextInt(value);
            case TorbeLor.eEffectType.CrtRate:
                return TextIntPer2(value);
            case TorbeLor.eEffectType.AtkBase:
            case TorbeLor.eEffectType.HpBase:
                if (bper == false)
                {
                    return TextInt(value);
                }
        
                if (bint)
                {
            
                    if (bownEffect)
                    {
                        return TextIntPer0(value);
                    }
                
                    return TextIntPer3(value);
                }
                else
                {
                    return TextIntSmallPer3(value);
                }
        }

        if ((int) efctype >= 51 && (int) efctype <= 54)
        {
            return TextIntPer1(value);
        }

        return TextInt(value);
    }

    /// <summary>
    /// Returns the localized effect title, a space, then the value. This method has its own value
    /// rules: the boosted group uses grouped whole percents, and the base attack and HP effects use
    /// one decimal, unlike TextEffectValue.
    /// </summary>
    public static string TextEffectTitleValue(TorbeLor.eEffectType efctype, long value)
    {
        if (efctype == TorbeLor.eEffectType.None)
        {
            return "";
        }

        sbformat.Length = 0;
        sbformat.Append(EffectTtle);
        sbformat.Append(((int) efctype).ToString());
        // The title is copied out to a string before the value helpers run, because sbformat is
        // cleared again below to join title and value.
        string strtitle = LocalizationText.GetText(sbformat.ToString());

        string strvalue = null;

        switch (efctype)
        {
            case TorbeLor.eEffectType.SkillDamage:
            case TorbeLor.eEffectType.SkillCool:
            case TorbeLor.eEffectType.HealPerSec:
            case TorbeLor.eEffectType.PetBuff:
            case TorbeLor.eEffectType.GearBuff:
            case TorbeLor.eEffectType.AtkAble:
            case TorbeLor.eEffectType.HpAble:
            case TorbeLor.eEffectType.AtkWill:
            case TorbeLor.eEffectType.HpWill:
            case TorbeLor.eEffectType.AtkBuff:
            case TorbeLor.eEffectType.HpBuff:
                strvalue = TextIntPer0Comma(value);
                break;
            case TorbeLor.eEffectType.PetBoxDropRate:
            case TorbeLor.eEffectType.GoldDropRate:
            case TorbeLor.eEffectType.ExpDropRate:
            case TorbeLor.eEffectType.ChestDropRate:
            case TorbeLor.eEffectType.AtkBase:
            case TorbeLor.eEffectType.HpBase:
            case TorbeLor.eEffectType.Mov:
            case TorbeLor.eEffectType.Spd:
                strvalue = TextIntPer1(value);
                break;

            case TorbeLor.eEffectType.Damage:
                strvalue = TextInt(value);
                break;

            case TorbeLor.eEffectType.CrtRate:
                strvalue = TextIntPer2(value);
                break;

            default:
                if ((int) efctype >= 51 && (int) efctype <= 54)
                {
                    strvalue = TextIntPer1(value);
                }
                else
                {
                    strvalue = TextInt(value);
                }
                break;
        }

        sbformat.Length = 0;
        sbformat.Append(strtitle);
        sbformat.Append(" ");
        sbformat.Append(strvalue);

        return sbformat.ToString();
    }

    /// <summary>
    /// A missing first effect gives the localized "own_effect_none" text. A missing second effect
    /// returns the first line alone. Otherwise both title/value texts are joined by a newline.
    /// </summary>
    public static string TextEffectTitleValuesBreakline
        (TorbeLor.eEffectType efctype1, long value1, TorbeLor.eEffectType efctype2, long value2)
    {
        if (efctype1 == TorbeLor.eEffectType.None)
        {
            return LocalizationText.GetText("own_effect_none");
        }

        string strtxt1 = TextEffectTitleValue(efctype1, value1);

        if (efctype2 == TorbeLor.eEffectType.None)
        {
            return strtxt1;
        }

        string strtxt2 = TextEffectTitleValue(efctype2, value2);

        sb.Length = 0;
        sb.Append(strtxt1);
        sb.Append(S_BreakLine);
        sb.Append(strtxt2);

        return sb.ToString();
    }

    /// <summary>
    /// Same rules as TextEffectTitleValuesBreakline, but the two texts are joined by ", ".
    /// </summary>
    public static string TextEffectTitleValuesComma
        (TorbeLor.eEffectType efctype1, long value1, TorbeLor.eEffectType efctype2, long value2)
    {
        if (efctype1 == TorbeLor.eEffectType.None)
        {
            return LocalizationText.GetText("own_effect_none");
        }

        string strtxt1 = TextEffectTitleValue(efctype1, value1);

        if (efctype2 == TorbeLor.eEffectType.None)
        {
            return strtxt1;
        }

        string strtxt2 = TextEffectTitleValue(efctype2, value2);

        sb.Length = 0;
        sb.Append(strtxt1);
        sb.Append(S_CommaSpace);
        sb.Append(strtxt2);

        return sb.ToString();
    }

    /// <summary>
    /// The localization key is "debuff" plus the debuff's integer value.
    /// </summary>
    public static string TextDebuffTitle(TorbeLor.eSkillDebuff debufftype)
    {
        sbformat.Length = 0;
        sbformat.Append(DebuffTitle);
        sbformat.Append(((int) debufftype).ToString());

        return LocalizationText.GetText(sbformat.ToString());
    }

    /// <summary>
    /// Movement-slow and damage-per-second values use the trimmed percent form. Push distance is
    /// divided by 10000 with integer division, so 25000 shows as "2". Stun shows the time argument
    /// in seconds. Other debuffs print the raw value.
    /// </summary>
    public static string TextDebuffValue(TorbeLor.eSkillDebuff debufftype, int value, float time)
    {
        switch (debufftype)
        {
            case TorbeLor.eSkillDebuff.None:
                return "";
            case TorbeLor.eSkillDebuff.DecMove:
            case TorbeLor.eSkillDebuff.DamageSec: // %, /sec
                return FormatString.TextIntPer(value);

            case TorbeLor.eSkillDebuff.Push: // total dist
                return FormatString.TextInt(value / 10000);

            case TorbeLor.eSkillDebuff.Stun: // /sec
                return FormatString.TextTimeSec(time);
        }

        return FormatString.TextInt(value);
    }

    /// <summary>
    /// Localizes the template "cond" plus the condition number, then fills it. Stage conditions
    /// split the value as area*100+stage (1203 gives 12 and 3). Costume, costume-set, icon and
    /// title conditions insert a localized name for the value. Etc ignores the template and looks
    /// up "cond" plus condition-number-plus-value. All others insert the grouped value.
    /// </summary>
    public static string TextCondition(TorbeLor.eCondition condition, int value)
    {
        if (condition == TorbeLor.eCondition.None)
        {
            return "";
        }

        sbformat.Length = 0;
        sbformat.Append(CondDesc);
        sbformat.Append(((int) condition).ToString());

        string resultStr = LocalizationText.GetText(sbformat.ToString());

        switch (condition)
        {
            case TorbeLor.eCondition.StageClear:
            case TorbeLor.eCondition.DgStagePet:
                return StringFormat(resultStr, (value / 100).ToString(), (value % 100).ToString());

            case TorbeLor.eCondition.CosHave:
                string costumeStr = LocalizationText.GetText(CombineAllString("coscloth", value.ToString()));
                return StringFormat(resultStr, costumeStr);

            case TorbeLor.eCondition.CosSetHave:
                string costumeSetStr = LocalizationText.GetText(CombineAllString("cosclothset", value.ToString()));
                return StringFormat(resultStr, costumeSetStr);

            case TorbeLor.eCondition.EquipIcon:
                string iconStr = LocalizationText.GetText(CombineAllString("profile_icon_name", value.ToString()));
                return StringFormat(resultStr, iconStr);

            case TorbeLor.eCondition.EquipTitle:
                string titleStr = LocalizationText.GetText(CombineAllString("profile_title_name", value.ToString()));
                return StringFormat(resultStr, titleStr);

            case TorbeLor.eCondition.Etc:
                return LocalizationText.GetText(CombineAllString(CondDesc, ((int)condition + value).ToString()));
        }

        return StringFormat(resultStr, TextInt(value));
    }

    /// <summary>
    /// Short value text for a condition. StageClear splits area*100+stage into "12-3". DgStagePet
    /// uses ten stages per area instead: 23 gives area ceil(2.3) = 3 and stage 23 - 20 = 3, so
    /// "3-3", and 20 gives "2-10".
    /// </summary>
    public static string TextConditionValue(TorbeLor.eCondition condition, int value)
    {
        if (condition == TorbeLor.eCondition.None)
        {
            return "";
        }

        switch (condition)
        {
            case TorbeLor.eCondition.StageClear:
                // The arguments are strings, so the "#,0" part of AreaStageNoWave has no effect
                // and the numbers appear as given.
                return StringFormat(AreaStageNoWave, (value / 100).ToString(), (value % 100).ToString());

            case TorbeLor.eCondition.DgStagePet:
                float iarea = Mathf.Ceil(value / 10f);
                return StringFormat(AreaStageNoWave, iarea.ToString(), (value - (iarea - 1) * 10).ToString());

            case TorbeLor.eCondition.Etc:
                return LocalizationText.GetText(CombineAllString(CondDesc, ((int)condition + value).ToString()));

        }

        return TextInt(value);
    }

    /// <summary>
    /// Every condition in the list below is treated as done or not done and shows "1 / 1" or "0 /
    /// 1" from DataHandler.isClearAchievements. Any other condition shows its current value capped
    /// at condValue, so progress 12 toward 10 shows "10 / 10".
    /// </summary>
    public static string TextConditionRate(TorbeLor.nAchivement achive)
    {
        if (achive.condition == TorbeLor.eCondition.None)
        {
            return "";
        }

        switch (achive.condition)
        {
            case TorbeLor.eCondition.StageClear:
            case TorbeLor.eCondition.SkillEquip:
            case TorbeLor.eCondition.CosHave:
            case TorbeLor.eCondition.CosSetHave:
            case TorbeLor.eCondition.EquipHaveAll:
            case TorbeLor.eCondition.EquipHaveWeaponAll:
            case TorbeLor.eCondition.EquipHaveWeaponD:
            case TorbeLor.eCondition.EquipHaveWeaponC:
            case TorbeLor.eCondition.EquipHaveWeaponB:
            case TorbeLor.eCondition.EquipHaveWeaponA:
            case TorbeLor.eCondition.EquipHaveWeaponS:
            case TorbeLor.eCondition.EquipHaveWeaponSS:
            case TorbeLor.eCondition.EquipHaveWeaponSR:
            case TorbeLor.eCondition.EquipHaveArmorAll:
            case TorbeLor.eCondition.EquipHaveArmorD:
            case TorbeLor.eCondition.EquipHaveArmorC:
            case TorbeLor.eCondition.EquipHaveArmorB:
            case TorbeLor.eCondition.EquipHaveArmorA:
            case TorbeLor.eCondition.EquipHaveArmorS:
            case TorbeLor.eCondition.EquipHaveArmorSS:
            case TorbeLor.eCondition.EquipHaveArmorSR:
            case TorbeLor.eCondition.EquipHaveAccAll:
            case TorbeLor.eCondition.EquipHaveAccD:
            case TorbeLor.eCondition.EquipHaveAccC:
            case TorbeLor.eCondition.EquipHaveAccB:
            case TorbeLor.eCondition.EquipHaveAccA:
            case TorbeLor.eCondition.EquipHaveAccS:
            case TorbeLor.eCondition.EquipHaveAccSS:
            case TorbeLor.eCondition.EquipHaveAccSR:
            case TorbeLor.eCondition.EquipHaveWeaponNOne:
            case TorbeLor.eCondition.EquipHaveWeaponROne:
            case TorbeLor.eCondition.EquipHaveWeaponEOne:
            case TorbeLor.eCondition.EquipHaveWeaponUOne:
            case TorbeLor.eCondition.EquipHaveWeaponHOne:
            case TorbeLor.eCondition.EquipHaveWeaponLOne:
            case TorbeLor.eCondition.EquipHaveWeaponMOne:
            case TorbeLor.eCondition.EquipHaveEarNOne:
            case TorbeLor.eCondition.EquipHaveEarROne:
            case TorbeLor.eCondition.EquipHaveEarEOne:
            case TorbeLor.eCondition.EquipHaveEarUOne:
            case TorbeLor.eCondition.EquipHaveEarHOne:
            case TorbeLor.eCondition.EquipHaveEarLOne:
            case TorbeLor.eCondition.EquipHaveEarMOne:
            case TorbeLor.eCondition.DgStageGold:
            case TorbeLor.eCondition.DgStageEnhance:
            case TorbeLor.eCondition.DgStageAwaken:
            case TorbeLor.eCondition.DgStagePet:
            case TorbeLor.eCondition.EquipWeapon:
            case TorbeLor.eCondition.EquipArmorCape:
            case TorbeLor.eCondition.EquipArmorHat:
            case TorbeLor.eCondition.EquipArmorShoes:
            case TorbeLor.eCondition.EquipAccEar:
            case TorbeLor.eCondition.EquipAccNeck:
            case TorbeLor.eCondition.EquipAccRing:
            case TorbeLor.eCondition.PetHave:
            case TorbeLor.eCondition.EquipIcon:
            case TorbeLor.eCondition.EquipTitle:
            case TorbeLor.eCondition.AutoBattle:
            case TorbeLor.eCondition.ActivateADbuff:
            case TorbeLor.eCondition.ActivateADbuffAtk:
            case TorbeLor.eCondition.ActivateADbuffExp:
            case TorbeLor.eCondition.ActivateADbuffGold:
                return TextCntPerBlank(DataHandler.isClearAchievements(achive, 0) >= 1 ? 1.ToString() : 0.ToString(), 1.ToString());
        }
        return TextCntPerBlank(DataHandler.GetAchievementValue(achive) > achive.condValue ? achive.condValue.ToString() : DataHandler.GetAchievementValue(achive).ToString(), achive.condValue.ToString());
    }

    public static string GetChatColor(int iplayertitle)
    {
        return ChatPurple;
    }

    /// <summary>
    /// The username goes through FilterSpChar and is paired with the localized title, or the
    /// empty-title text when the title is -1. The whole formatted message is cut to 50 UTF-16
    /// characters with "..." appended.
    /// </summary>
    public static string GetChatMessageSmall(int iplayertitle, string username, string strmsg)
    {
        username = ChatFilter.BanWordFilter.FilterSpChar(username);
        string title = iplayertitle != -1 ? LocalizationText.GetText("profile_title_name" + iplayertitle) : LocalizationText.GetText("profile_empty_title");
        return CutEllipsis(StringFormat(LocalizationText.GetText("chat_msgmain"), strmsg, username, title), 50);

    }

    /// <summary>
    /// The same username and title handling as GetChatMessageSmall, with the chat color passed as
    /// the third template argument.
    /// </summary>
    public static string GetChatName(int irank, int iplayertitle, string username)
    {
        username = ChatFilter.BanWordFilter.FilterSpChar(username);
        string title = iplayertitle != -1 ? LocalizationText.GetText("profile_title_name" + iplayertitle) : LocalizationText.GetText("profile_empty_title");

        return StringFormat(LocalizationText.GetText("chat_name"), username, title, GetChatColor(iplayertitle));
    }

    /// <summary>
    /// Uses whole-number division at each step, so 1500 bytes shows "1KB", anything under 1024
    /// bytes shows "0KB", and 5000000 bytes (4882 KB) shows "4MB".
    /// </summary>
    public static string FileSize(long size)
    {
        sb.Length = 0;

        long tempkb = size / 1024;
        if (tempkb < 1024)
        {
            sb.Append(tempkb);
            sb.Append("KB");
            return sb.ToString();
        }

        long tempmb = tempkb / 1024;
        if (tempmb < 1024)
        {
            sb.Append(tempmb);
            sb.Append("MB");
            return sb.ToString();
        }

        long tempgb = tempmb / 1024;
        sb.Append(tempgb);
        sb.Append("GB");

        return sb.ToString();
    }

    /// <summary>
    /// Keeps one decimal above the byte level: 1536 gives "1.5KB". Sizes under 1024 print as
    /// grouped bytes.
    /// </summary>
    public static string FileSizeF1(long size)
    {
        if (size < 1024)
        {
            return StringFormat("{0:#,0}bytes", size);
        }

        float tempkb = size / 1024.0f;
        if (tempkb < 1024)
        {
            return StringFormat("{0:#,0.0}KB", tempkb);
        }

        float tempmb = tempkb / 1024;
        if (tempmb < 1024)
        {
            return StringFormat("{0:#,0.0}MB", tempmb);
        }

        float tempgb = tempmb / 1024;
        return StringFormat("{0:#,0.0}GB", tempgb);
    }

    /// <summary>
    /// Maps a goods type code to a localization prefix joined with the code, for example type 211
    /// with code 5 gives "cape5". Item types 301 to 305 and 350 key on the type rather than the
    /// code. Types 411 to 413 return a "#RRGGBB" color string instead of a name, and unknown types
    /// return "".
    /// </summary>
    public static string GetGoodsName(int itype, int icode)
    {
        switch (itype)
        {
            case 3:
                return LocalizationText.GetText("adremove");

            case 100:
                return LocalizationText.GetText(CombineAllString("currency", icode.ToString()));

            case 201:
                return LocalizationText.GetText(CombineAllString("wp", icode.ToString()));

            case 211:
                return LocalizationText.GetText(CombineAllString("cape", icode.ToString()));

            case 212:
                return LocalizationText.GetText(CombineAllString("hat", icode.ToString()));

            case 213:
                return LocalizationText.GetText(CombineAllString("shoes", icode.ToString()));

            case 221:
                return LocalizationText.GetText(CombineAllString("ear", icode.ToString()));

            case 222:
                return LocalizationText.GetText(CombineAllString("neck", icode.ToString()));

            case 223:
                return LocalizationText.GetText(CombineAllString("ring", icode.ToString()));

            case 231:
                return LocalizationText.GetText(CombineAllString("treasure", icode.ToString()));

            case 241:
                return LocalizationText.GetText(CombineAllString("pet", icode.ToString()));

            case 242:
                return LocalizationText.GetText(CombineAllString("petspirit", icode.ToString()));

            case 251:
                return LocalizationText.GetText(CombineAllString("active", icode.ToString()));

            case 252:
                return LocalizationText.GetText(CombineAllString("passive", icode.ToString()));

            case 301:
            case 302:
            case 303:
            case 304:
            case 305:
            case 350:
                return LocalizationText.GetText(CombineAllString("item", itype.ToString()));

            case 421:
                return LocalizationText.GetText(CombineAllString("coscloth", icode.ToString()));

            case 422:
                return LocalizationText.GetText(CombineAllString("cosweapon", icode.ToString()));

            case 411:
            case 412:
            case 413:
                return TextColorCode(DataHandler.GetColor(icode));

            case 500:
                return LocalizationText.GetText(CombineAllString("pass", icode.ToString()));

            case 600:
                return LocalizationText.GetText(CombineAllString("box", icode.ToString()));

            case 800:
                return LocalizationText.GetText(CombineAllString("profile_icon_name", icode.ToString()));

            case 801:
                return LocalizationText.GetText(CombineAllString("profile_title_name", icode.ToString()));
        }

        return "";
    }

    public static string GetGoodsDesc(int itype, int icode)
    {
        switch (itype)
        {
            case 242:
                return LocalizationText.GetText(CombineAllString("petspiritdesc", icode.ToString()));

            case 500:
                return LocalizationText.GetText(CombineAllString("passdesc", icode.ToString()));

            case 600:
                // Box descriptions are shared per group, so the code is first collapsed by
                // GetBoxNum: code 405 looks up "boxdesc401".
                return LocalizationText.GetText(CombineAllString("boxdesc", GetBoxNum(icode).ToString()));
        }

        return "";
    }

    /// <summary>
    /// Collapses box codes to the code that holds the shared text. Codes below 100 map to 1, and
    /// 100 to 199 map to 100. In the 400 and 500 ranges each run of four codes maps to one code:
    /// 400 to 403 give 400, 404 to 407 give 401, and so on up to 527. Any other code, such as 300,
    /// is returned unchanged.
    /// </summary>
    public static int GetBoxNum(int icode)
    {
        // 상자들
        if (icode < 100)
        {
            return 1;
        }

        if (icode >= 100 && icode < 200)
        {
            return 100;
        }

        // 장비 상자

        if (icode >= 400 && icode <= 403)
        {
            return 400;
        }

        if (icode >= 404 && icode <= 407)
        {
            return 401;
        }

        if (icode >= 408 && icode <= 411)
        {
            return 402;
        }

        if (icode >= 412 && icode <= 415)
        {
            return 403;
        }

        if (icode >= 416 && icode <= 419)
        {
            return 404;
        }

        if (icode >= 420 && icode <= 423)
        {
            return 405;
        }

        if (icode >= 424 && icode <= 427)
        {
            return 406;
        }

        // 펫 상자

        if (icode >= 500 && icode <= 503)
        {
            return 500;
        }

        if (icode >= 504 && icode <= 507)
        {
            return 501;
        }

        if (icode >= 508 && icode <= 511)
        {
            return 502;
        }

        if (icode >= 512 && icode <= 515)
        {
            return 503;
        }

        if (icode >= 516 && icode <= 519)
        {
            return 504;
        }

        if (icode >= 520 && icode <= 523)
        {
            return 505;
        }

        if (icode >= 524 && icode <= 527)
        {
            return 506;
        }

        return icode;
    }

    public static string GetSetName(int itype, int icode)
    {
        switch (itype)
        {
            case 421:
                return LocalizationText.GetText(CombineAllString("cosclothset", icode.ToString()));

            case 422:
                return LocalizationText.GetText(CombineAllString("cosweaponset", icode.ToString()));
        }

        return "";
    }

    /// <summary>
    /// Each channel is scaled to 0–255 and rounded up before two-digit hex: r = 0.5 gives 127.5,
    /// ceil 128, hex "80". Alpha is dropped, so the result is always "#RRGGBB".
    /// </summary>
    public static string TextColorCode(Color color)
    {
        return StringFormat("#{0}{1}{2}", TextHex2(Mathf.CeilToInt(color.r * 255)), TextHex2(Mathf.CeilToInt(color.g * 255)), TextHex2(Mathf.CeilToInt(color.b * 255)));
    }

    /// <summary>
    /// The newline is added only when the first string is non-empty, so ("", "b") gives "b" and
    /// ("a", "b") gives "a\nb".
    /// </summary>
    public static string CombineStringWithBreakLine(string str1, string str2)
    {
        sb.Length = 0;
        sb.Append(str1);
        if (sb.Length > 0)
        {
            sb.Append(S_BreakLine);
        }

        sb.Append(str2);

        return sb.ToString();
    }

    /// <summary>
    /// Appends the given number of '0' characters, so ("12", 3) gives "12000". A negative count
    /// makes the string constructor throw.
    /// </summary>
    public static string CombineStringNumeric(string strnum, int iaddzero)
    {
        sb.Length = 0;
        sb.Append(strnum);
        sb.Append(new string(C_Zero, iaddzero));

        return sb.ToString();
    }

    /// <summary>
    /// Concatenates in order and skips null entries, so ("a", null, "b") gives "ab". Many key
    /// builders above rely on this and then call LocalizationText.GetText on the result.
    /// </summary>
    public static string CombineAllString(params string[] strs)
    {
        sb.Length = 0;
        for (int i = 0; i < strs.Length; i++)
        {
            if (strs[i] != null) { sb.Append(strs[i]); }
        }

        return sb.ToString();
    }

    public static string CombineAll(params object[] objs)
    {
        sb.Length = 0;
        for (int i = 0; i < objs.Length; i++)
        {
            if (objs[i] != null) { sb.Append(objs[i]); }
        }

        return sb.ToString();
    }

    /// <summary>
    /// The '#' separator goes before every element after the first, even a null one, so (1, null,
    /// 2) gives "1##2".
    /// </summary>
    public static string CombineAllWithSharp(params object[] objs)
    {
        sb.Length = 0;
        for (int i = 0; i < objs.Length; ++i)
        {
            if (i > 0) sb.Append(C_Sharp);
            if (objs[i] != null) sb.Append(objs[i]);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Text at or below the limit is returned unchanged. Longer text keeps its first count
    /// characters plus "...", so ("abcdef", 3) gives "abc...", which is three characters longer
    /// than the limit.
    /// </summary>
    public static string CutEllipsis(string str, int count)
    {
        if (str.Length <= count)
        {
            return str;
        }

        sb.Length = 0;
        sb.Append(str);
        sb.Remove(count, str.Length - count);
        sb.Append(S_Ellipsis);

        return sb.ToString();
    }

    #endregion
}
