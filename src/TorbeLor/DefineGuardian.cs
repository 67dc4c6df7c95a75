/*
 * Defines guardian level tables and the player's guardian record. LocalDatas builds one guardian
 * type (1) with ten levels whose maxExp is 100 times the level, from 100 at level 1 to 1,000 at
 * level 10. The three ability ranges per level stay 0.
 */
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class dSysGuardian
    {
        public int guardianType;                // 수호신과 연결할 구분자 (예시 : 1(인간족 - 반간인, 인간자), 2(반신, 신족), 3()
        public dSysGuardianLevel[] levels;

        public static dSysGuardian[] LocalDatas()
        {
            dSysGuardian[] table = new dSysGuardian[1];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = new dSysGuardian();
                table[i].guardianType = i + 1;
                table[i].levels = new dSysGuardianLevel[10];
                for (int l = 0; l < table[i].levels.Length; l++)
                {
                    table[i].levels[l] = new dSysGuardianLevel();
                    // The inner index l gives lv l+1, so levels[4] is level 5 with maxExp 500.
                    table[i].levels[l].lv = l + 1;
                    table[i].levels[l].maxExp = 100 * (l + 1);
                }
            }
            return table;
        }
    }

    [System.Serializable]
    public class dSysGuardianLevel
    {
        public int lv;
        public int maxExp;

        public int abilityType1;
        public int abilityMinValue1;
        public int abilityMaxValue1;
        public int abilityType2;
        public int abilityMinValue2;
        public int abilityMaxValue2;
        public int abilityType3;
        public int abilityMinValue3;
        public int abilityMaxValue3;
    }

    [System.Serializable]
    public class cPlayGuardian
    {
        public int guardianType;                // 수호신과 연결할 구분자 (예시 : 1(인간족 - 반간인, 인간자), 2(반신, 신족), 3()
        public int lv;
        public int exp;
        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public int[] extras;

    }

}
