/*
 * Lists the background music tracks by id and resource path. LocalBgm builds nine entries whose
 * ids are the array index plus one, so id n sits at datas[n-1].
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class dBgm
    {
        public int id;
        public string path;

        public static dBgm[] LocalBgm()
        {
            dBgm[] datas = new dBgm[9];
            for (int i = 0; i < datas.Length; i++)
            {
                datas[i] = new dBgm();
                datas[i].id = i + 1;
            }

            datas[0].path = "intro";

            datas[1].path = "stage";
            datas[2].path = "gold";
            datas[3].path = "reinstone";

            datas[4].path = "pet";
            datas[5].path = "awakenstone";
            datas[6].path = "awaken";
            datas[7].path = "guardian";
            datas[8].path = "pvp";

            return datas;
        }
    }
}
