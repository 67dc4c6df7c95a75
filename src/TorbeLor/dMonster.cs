/*
 * Lists monster types by id, resource path and speed. LocalDatas builds nine entries, ids 1 to 9,
 * in pairs that share a speed: 1–2 at 2, 3–4 at 4, 5–6 at 6, 7–8 at 3, and 9 alone at 7. group is
 * never set and stays 0. These are the ids that dArea and dDungeonInfo put in their monster pools.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class dMonster
    {
        public int id;
        public string path;
        public int speed;
        public int group;

        public static dMonster[] LocalDatas()
        {
            dMonster[] datas = new dMonster[9];
            for (int i = 0; i < datas.Length; i++)
            {
                datas[i] = new dMonster();
                datas[i].id = i + 1;
            }

            datas[0].path = "starfish";
            datas[0].speed = 2;
            datas[1].path = "starfish2";
            datas[1].speed = 2;
            datas[2].path = "hermitcrab";
            datas[2].speed = 4;
            datas[3].path = "hermitcrab2";
            datas[3].speed = 4;
            datas[4].path = "sunfish";
            datas[4].speed = 6;
            datas[5].path = "sunfish2";
            datas[5].speed = 6;
            datas[6].path = "coralking";
            datas[6].speed = 3;
            datas[7].path = "coralking2";
            datas[7].speed = 3;
            datas[8].path = "shark";
            datas[8].speed = 7;

            return datas;
        }
    }
}
