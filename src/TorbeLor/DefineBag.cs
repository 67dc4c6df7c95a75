using System;
using UnityEngine;

namespace TorbeLor
{
    // bag/use: request nIdCnt (sid = box id, cnt = boxes used)
    [System.Serializable]
    public class BagUseReturn
    {
        public cGoodsData playCurrency;
        public nIdCnt playBox;              // the box and its count left
        public nGoods[] rewards;            // what the boxes gave, already in playCurrency
    }
}
