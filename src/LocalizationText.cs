/*
 * Looks up display text by key in a tab-separated table loaded once from Resources. It returns the
 * current language column, falling back to the first column and then to the key itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalizationText
{
    private const string TableName = "localization";

    private static Dictionary<string, string[]> dicTexts = null;
    private static string[] strLangCodes = null;
    private static int iLang = 0;

    public static void SetLanguage(string strcode)
    {
        LoadTable();
        // An unknown code falls back to column 0.
        int idx = Array.IndexOf(strLangCodes, strcode);
        iLang = idx < 0 ? 0 : idx;
    }

    public static string GetText(string strkey)
    {
        LoadTable();
        string[] texts;
        if (strkey == null || !dicTexts.TryGetValue(strkey, out texts))
            return strkey;
        // For example, the header "key\tEN\tFR" gives the codes EN and FR. After
        // SetLanguage("FR"), the row "hi\tHello\t" yields "Hello" because its FR cell is empty. A
        // key with no text columns returns the key.
        if (iLang < texts.Length && !string.IsNullOrEmpty(texts[iLang]))
            return texts[iLang];
        if (texts.Length > 0 && !string.IsNullOrEmpty(texts[0]))
            return texts[0];
        return strkey;
    }

    private static void LoadTable()
    {
        if (dicTexts != null)
            return;

        // The dictionary is created before loading, so a missing table is warned about once and
        // never retried. Only EN then exists, and every key returns itself.
        dicTexts = new Dictionary<string, string[]>();
        strLangCodes = new string[] { "EN" };

        TextAsset asset = Resources.Load<TextAsset>(TableName);
        if (asset == null || string.IsNullOrEmpty(asset.text))
        {
            Debug.LogWarning("LocalizationText: no table " + TableName);
            return;
        }

        string[] lines = asset.text.Replace("\r", "").Split('\n');
        bool bHeader = true;
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Length == 0 || lines[i][0] == '#')
                continue;
            string[] cols = lines[i].Split('\t');
            // The first non-empty line that does not start with # is the header. Later rows map
            // column 0 to their cells, turn literal \n into newlines, and a repeated key
            // overwrites the earlier row.
            if (bHeader)
            {
                bHeader = false;
                strLangCodes = new string[cols.Length - 1];
                Array.Copy(cols, 1, strLangCodes, 0, strLangCodes.Length);
                continue;
            }
            string[] texts = new string[cols.Length - 1];
            for (int c = 1; c < cols.Length; c++)
                texts[c - 1] = cols[c].Replace("\\n", "\n");
            dicTexts[cols[0]] = texts;
        }
    }
}
