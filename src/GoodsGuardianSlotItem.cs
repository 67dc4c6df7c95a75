/// <summary>
/// Counts PlusCount calls and stores an item id; BtnPress passes that id to GuardianMgr.DelExpGear.
/// </summary>
public class GoodsGuardianSlotItem : GoodsItem
{
    private int count = 0;
    private int itemId;
    
    public void PlusCount() {
        this.count++;
    }
    public void SetItemId(int id) {
        this.itemId = id;
    }

    public void BtnPress() {
        GuardianMgr.DelExpGear(itemId);
    }
}
