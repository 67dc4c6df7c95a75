/*
 * Lists the item type codes as an enum nested in ItemTable, with explicit values grouped by
 * hundreds, such as 2xx for equipment and 3xx for enhance and awaken items.
 */
namespace DB
{
    public class ItemTable
    {
        public enum eType
        {
            CURRENCY = 100,
            WEAPON_PIECE = 201,
            EQUIP_CAPE = 211,
            EQUIP_HAT = 212,
            EQUIP_SHOES = 213,
            ACC_EAR = 221,
            ACC_NECK = 222,
            ACC_RING = 223,
            TREASURE = 231,
            ITEM_ENHANCE = 301,
            ITEM_AWAKEN = 302,
            ITEM_AWAKENPLUS = 303,
            ITEM_VIP_PT = 304,
            ITEM_CONSUMABLE = 350,
            COSTUME_CLOTH = 421,
            COSTUME_WEAPON = 422,
            BOX = 600,
        }
    }
}
