/*
 * Builds the 20-entry color table and restores colors loaded as 0–255 integer triples. LocalDatas
 * converts each RGB triple to Unity's 0–1 range by dividing by 255f, with alpha 1.
 * OnAfterDeserialize does the same for a loaded color array and then drops the array.
 * OnBeforeSerialize does nothing, so realColor is never written back into the integer form.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace TorbeLor
{
    [System.Serializable]
    public class dColor : ISerializationCallbackReceiver
    {
        public int id;
        public Color realColor;

        [SerializeField]
        protected int[] color;

        public static dColor[] LocalDatas()
        {
            dColor[] table = new dColor[20];

            for ( int i=0; i < table.Length; i++)
            {
                table[i] = new dColor();
                table[i].id = (i + 1);
            }

            // id 1 보라
            table[0].realColor = new Color(165f/255f,150f/255f,215f/255f, 1);

            // id 2 핑
            table[1].realColor = new Color(255 / 255f, 124 / 255f, 192 / 255f, 1);

            // id 3 분홍
            table[2].realColor = new Color(255f / 255f, 131f / 255f, 206f / 255f, 1);

            // id 4 연빨강
            table[3].realColor = new Color(255 / 255f, 143 / 255f, 143/ 255f, 1);

            // id 5 연노랑
            table[4].realColor = new Color(229/255f, 219/255f, 119/ 255f, 1);

            // id 6 연파랑
            table[5].realColor = new Color(179/ 255f, 225/ 255f, 1, 1);

            // id 7 파랑핑크
            table[6].realColor = new Color(155 / 255f, 151 / 255f, 1, 1);

            // id 8 연녹색
            table[7].realColor = new Color(185 / 255f, 231 / 255f, 127/ 255f, 1);

            // id 9 연핑크
            table[8].realColor = new Color(1, 148 / 255f, 215 / 255f, 1);

            // id 10 초록
            table[9].realColor = new Color(155 / 255f, 225/ 255f, 197 / 255f, 1);

            // id 11 회
            table[10].realColor = new Color(127/ 255f, 127 / 255f, 127 / 255f, 1);

            // id 12 적갈
            table[11].realColor = new Color(157 / 255f, 137 / 255f, 117 / 255f, 1);

            // id 13 다크자주
            table[12].realColor = new Color(75 / 255f, 59 / 255f, 59 / 255f, 1);

            // id 14 금택그레이
            table[13].realColor = new Color(31/ 255f, 31 / 255f, 31 / 255f, 1);

            // id 15 연보라
            table[14].realColor = new Color(194 / 255f, 194 / 255f, 204 / 255f, 1);

            // id 16 연갈
            table[15].realColor = new Color(155 / 255f, 141 / 255f, 121 / 255f, 1);

            // id 17 파랑
            table[16].realColor = new Color(41/255f, 41/255f, 100/255f, 1);

            // id 18 초록
            table[17].realColor = new Color(41 / 255f, 91/ 255f, 41 / 255f, 1);

            // id 19 하늘색
            table[18].realColor = new Color(105 / 255f, 152 / 255f, 1, 1);

            // id 20 연주황
            table[19].realColor = new Color(208 / 255f, 149 / 255f, 117/ 255f, 1);


            return table;
        }
        #region ISerializationCallbackReceiver implementation
        /// <summary>
        /// Left empty, so the color array is only read on load and never filled from realColor.
        /// </summary>
        public void OnBeforeSerialize()
        {
            
        }

        public void OnAfterDeserialize()
        {
            // Without a color array, realColor keeps whatever value it already has.
            if (color != null)
            {
                // Needs at least three entries; any fourth value is ignored and alpha is always 1.
                // For {255, 124, 192} this gives about (1, 0.486, 0.753, 1).
                realColor = new Color(color[0] / 255f, color[1] / 255f, color[2] / 255f, 1);

                this.color = null;
            }
        }
        #endregion
    }

}
