/*
 * Serializable box data. LocalDatas builds 57 rows: box 1, whose rarity and grade stay 0, then two
 * sets of 28.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class dBox
    {
        public int id;
        public int rarity;
        public int grade;
        public string path;

        public static dBox[] LocalDatas()
        {
            // normal box 1, gear boxes 400~427, pet boxes 500~527
            dBox[] table = new dBox[1 + 28 + 28];

            table[0] = new dBox();
            table[0].id = 1;
            table[0].path = "box1";

            // Each i fills both sets, at indexes 1 + i and 29 + i. Rarity i/4+1 runs 1 to 7 and
            // grade i%4+1 runs 1 to 4, so i = 9 gives ids 409 and 509 at rarity 3, grade 2.
            for (int i = 0; i < 28; i++)
            {
                table[1 + i] = new dBox();
                table[1 + i].id = 400 + i;
                table[1 + i].rarity = (i / 4) + 1;
                table[1 + i].grade = (i % 4) + 1;
                table[1 + i].path = "box400";

                table[29 + i] = new dBox();
                table[29 + i].id = 500 + i;
                table[29 + i].rarity = (i / 4) + 1;
                table[29 + i].grade = (i % 4) + 1;
                table[29 + i].path = "box500";
            }

            return table;
        }
    }
}
