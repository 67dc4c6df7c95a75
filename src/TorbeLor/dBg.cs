/*
 * Defines the background table that dArea.bgId points into. LocalBg builds two entries, ids 1 and
 * 2, each with a resource path, two four-value light arrays and a bubble effect.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace TorbeLor
{
    [System.Serializable]
    public class dBg
    {
        public int id;
        public string path;

        /// <summary>
        /// Four integer components per light; both entries use 255 for the last one.
        /// </summary>
        public int[] globalLight;
        public int[] charLight;
        public eBgEffect bgEffect;

        public static dBg[] LocalBg()
        {
            dBg[] datas = new dBg[2];
            for (int i = 0; i < datas.Length; i++)
            {
                datas[i] = new dBg();
                datas[i].id = i + 1;
            }
            datas[0].path = "bg_1area";
            datas[0].globalLight = new int[] { 107, 141, 173, 255};
            datas[0].charLight = new int[] { 116, 156, 159, 255 };
            datas[0].bgEffect = eBgEffect.BubbleWhite;

            datas[1].path = "bg_2area";
            datas[1].globalLight = new int[] { 106, 99, 144, 255 };
            datas[1].charLight = new int[] { 118, 203, 214, 255 };
            datas[1].bgEffect = eBgEffect.BubbleBlue;

            return datas;
        }
    }
}
