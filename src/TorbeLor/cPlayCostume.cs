/*
 * Holds a character's costume choice and three color palettes, one row each for hair, top and eye.
 * The rows live in a jagged array, which Unity's serializer does not handle. OnBeforeSerialize
 * therefore copies each row and its open count into separate protected fields, and
 * OnAfterDeserialize reassembles them.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class cPlayCostume : ISerializationCallbackReceiver
    {
        public int outfitId;
        public int weaponId;

        public int hairColor;
        public int topColor;
        public int eyeColor;

        public int[][] paletteSlots;
        public int[] paletteOpens;
        [SerializeField] protected int[] hairPalette;
        [SerializeField] protected int hairSlot;

        [SerializeField] protected int[] topPalette;
        [SerializeField] protected int topSlot;

        [SerializeField] protected int[] eyePalette;
        [SerializeField] protected int eyeSlot;

        /// <summary>
        /// Each palette row has six entries, the first set to the matching default color (1, 2, 3),
        /// and each row starts with three entries counted as open.
        /// </summary>
        public cPlayCostume()
        {
            outfitId = 1;
            weaponId = 1;
            
            hairColor = 1;
            topColor = 2;
            eyeColor = 3;

            paletteSlots = new int[][] { new int[] { 1, 0, 0, 0, 0, 0 }, new int[] { 2, 0, 0, 0, 0, 0 }, new int[] { 3, 0, 0, 0, 0, 0 } };
            paletteOpens = new int[] { 3, 3, 3 };

        }

        /// <summary>
        /// Assumes paletteSlots and paletteOpens each have at least three entries; fewer throws an
        /// index error. The row arrays are shared by reference, not copied.
        /// </summary>
        public void OnBeforeSerialize()
        {
            hairPalette = paletteSlots[0];
            topPalette = paletteSlots[1];
            eyePalette = paletteSlots[2];

            hairSlot = paletteOpens[0];
            topSlot = paletteOpens[1];
            eyeSlot = paletteOpens[2];
        }

        public void OnAfterDeserialize()
        {
            // Rebuilding depends on hairPalette alone; when it is null, the current arrays, such
            // as the constructor defaults, are kept.
            if (hairPalette != null)
            { 
                paletteSlots = new int[3][];
                paletteSlots[0] = hairPalette;
                paletteSlots[1] = topPalette;
                paletteSlots[2] = eyePalette;
                hairPalette = null;
                topPalette = null;
                eyePalette = null;
                paletteOpens = new int[3];
                paletteOpens[0] = hairSlot;
                paletteOpens[1] = topSlot;
                paletteOpens[2] = eyeSlot;
            }
        }
    }

}
