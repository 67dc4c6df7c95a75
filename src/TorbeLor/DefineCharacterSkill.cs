/*
 * Builds the local passive and active skill tables. Each LocalDatas call allocates a fresh array
 * and fills the shared fields in one loop from the row index: id, rarity, unlock level, and
 * purchase count with its increment. It then assigns the ability or attack values of each row by
 * hand. These builders never set the level and awaken fields, so those stay 0.
 */
namespace TorbeLor
{

    [System.Serializable]
    public class dSkillPassive
    {
        public int id;
        public int rarity;
        public int openLv;
        public int maxLv;
        public int buyingCnt;
        public int buyingCntInc;
        public eEffectType abilityType;
        public long abilityValue;
        public long abilityValueInc;

        /// <summary>
        /// LocalDatas does not set this, so every built row starts at 0.
        /// </summary>
        public int level;

        /// <summary>
        /// Nine rows with id 1..9. Rarity (i/2)+1 gives 1,1,2,2,3,3,4,4,5 and openLv i*100 gives
        /// 0..800, so index 4 is id 5 with rarity 3 and openLv 400. Every row gets maxLv 100 and
        /// buyingCnt and buyingCntInc of 10.
        /// </summary>
        public static dSkillPassive[] LocalDatas()
        {
            dSkillPassive[] table = new dSkillPassive[9];

            for ( int i=0; i < table.Length; i++)
            {
                table[i] = new dSkillPassive();

                table[i].id = (i + 1);
                table[i].rarity = (i / 2) + 1;
                table[i].openLv = i * 100;
                table[i].maxLv = 100;
                table[i].buyingCnt = 10;
                table[i].buyingCntInc = 10;
            }

            // 캐릭터 기본 공격력 패시브
            table[0].abilityType = eEffectType.AtkBase;
            // In every passive row below, abilityValueInc equals abilityValue, so the step size
            // matches the starting amount.
            table[0].abilityValue = 10L;
            table[0].abilityValueInc = 10L;

            // 캐릭터 기본 체력 패시브
            table[1].abilityType = eEffectType.HpBase;
            table[1].abilityValue = 10L;
            table[1].abilityValueInc = 10L;
            
            // 캐릭터 기본 체력 패시브
            table[2].abilityType = eEffectType.HpBase;
            // A second HpBase row at half the first row's values: 5 instead of 10.
            table[2].abilityValue = 5L;
            table[2].abilityValueInc = 5L;

            // 최대 재화 관통 패시브
            table[3].abilityType = eEffectType.Pierce;
            table[3].abilityValue = 5L;
            table[3].abilityValueInc = 5L;

            // 골드 드랍 확률 증가 패시브
            table[4].abilityType = eEffectType.GoldDropRate;
            table[4].abilityValue = 10000L;
            table[4].abilityValueInc = 10000L;

            // 경험치 드랍 확률 증가 패시브
            table[5].abilityType = eEffectType.ExpDropRate;
            table[5].abilityValue = 10000L;
            table[5].abilityValueInc = 10000L;

            // 상자 드랍 확률 증가 패시브
            table[6].abilityType = eEffectType.ChestDropRate;
            table[6].abilityValue = 5000L;
            table[6].abilityValueInc = 5000L;
            
            // 몬스터 단일 기본 공격력 조절 패시브
            table[7].abilityType = eEffectType.EnemyAtk;
            table[7].abilityValue = 1L;
            table[7].abilityValueInc = 1L;

            // 몬스터 단일 체력체력 조절 패시브
            table[8].abilityType = eEffectType.EnemyHp;
            table[8].abilityValue = 1L;
            table[8].abilityValueInc = 1L;


            return table;
        }

    }


    /// <summary>
    /// Active skill row with a cooldown, an attack amount and debuff fields. LocalDatas sets none
    /// of the debuff fields, so every built row keeps the default debuffType, a value of 0 and a
    /// time of 0.
    /// </summary>
    [System.Serializable]
    public class dSkillActive
    {
        public int id;
        public int rarity;
        public int openLv;
        public int maxAwaken;
        public int buyingCnt;
        public int buyingCntInc;

        public int coolTime;
        public long atkValue;
        public long atkValueInc;

        public eSkillDebuff debuffType;
        public int debuffValue;
        public int debuffValueInc;
        public float debuffTime;

        public int level;
        public int awaken;

        public static dSkillActive[] LocalDatas()
        {
            // Eighteen rows with id 1..18. Rarity (i/3)+1 gives 1..6 in groups of three and openLv
            // i*10 gives 0..170, so index 11 has rarity 4 and openLv 110. Every row has maxAwaken
            // 1 and buyingCnt and buyingCntInc of 10.
            dSkillActive[] table = new dSkillActive[18];

            for (int i = 0; i < table.Length; i++)
            {
                table[i] = new dSkillActive();

                table[i].id = (i + 1);
                table[i].rarity = (i / 3) + 1;
                table[i].openLv = i * 10;

                table[i].maxAwaken = 1;

                table[i].buyingCnt = 10;
                table[i].buyingCntInc = 10;
            }

            // 패턴 획일화 ( 캐릭터 변경에 대한 분위기를 가질수 있도록 Data 제작함.
            // 3초에 300만, 많이 사용할수있는 패턴은 약하게 , 적게 사용할수 있는 패턴은 강력하게
            // 1
            // 캐릭터 0~9
            // 화풍
            table[0].coolTime = 7;
            // In all 18 rows atkValueInc is exactly 1% of atkValue: 5,000,000 pairs with 50,000
            // and 400,000 with 4,000.
            table[0].atkValue = 5000000L;
            table[0].atkValueInc = 50000L;

            // 바위
            table[1].coolTime = 5;
            table[1].atkValue = 3000000L;
            table[1].atkValueInc = 30000L;

            // 번개
            table[2].coolTime = 5;
            table[2].atkValue = 3000000L;
            table[2].atkValueInc = 30000L;

            // 번개2
            table[3].coolTime = 8;
            table[3].atkValue = 800000L;
            table[3].atkValueInc = 8000L;

            // 돌풍
            table[4].coolTime = 15;
            table[4].atkValue = 1000000L;
            table[4].atkValueInc = 10000L;

            // 눈꽃 30%
            table[5].coolTime = 16;
            table[5].atkValue = 2000000L;
            table[5].atkValueInc = 20000L;

            // 회복
            table[6].coolTime = 8;
            table[6].atkValue = 800000L;
            table[6].atkValueInc = 8000L;
                          
            // 화풍 
            table[7].coolTime = 5;
            table[7].atkValue = 3000000L;
            table[7].atkValueInc = 30000L;

            // 기특기
            table[8].coolTime = 7;
            table[8].atkValue = 5000000L;
            table[8].atkValueInc = 50000L;

            // 부식
            table[9].coolTime = 8;
            table[9].atkValue = 800000L;
            table[9].atkValueInc = 8000L;

            // 반사 50% 
            table[10].coolTime = 9;
            table[10].atkValue = 400000L;
            table[10].atkValueInc = 4000L;


            // 2
            // 캐릭터 10~19 : 난이도 상
            // 화풍
            table[11].coolTime = 5;
            // Rows 1, 2, 7, 11 and 14 all use coolTime 5 with 3,000,000 and 30,000. Rows 0, 8, 12
            // and 13 all use coolTime 7 with 5,000,000 and 50,000.
            table[11].atkValue = 3000000L;
            table[11].atkValueInc = 30000L;

            // 기특기
            table[12].coolTime = 7;
            table[12].atkValue = 5000000L;
            table[12].atkValueInc = 50000L;

            // 눈꽃 50% 
            table[13].coolTime = 7;
            table[13].atkValue = 5000000L;
            table[13].atkValueInc = 50000L;


            // 화풍
            table[14].coolTime = 5;
            table[14].atkValue = 3000000L;
            table[14].atkValueInc = 30000L;

            // 번개 30%
            table[15].coolTime = 16;
            table[15].atkValue = 2000000L;
            table[15].atkValueInc = 20000L;

            // 돌풍 60%
            table[16].coolTime = 15;
            table[16].atkValue = 1000000L;
            table[16].atkValueInc = 10000L;

            // 번개 40%
            table[17].coolTime = 16;
            table[17].atkValue = 2000000L;
            table[17].atkValueInc = 20000L;


            return table;
        }

    }
}
