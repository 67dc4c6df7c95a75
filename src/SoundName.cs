/// <summary>
/// Names the sound effects passed to SoundMgr.PlaySfx, with none as 0.
/// </summary>
public enum SoundName
{
    none = 0,
    BtnPress,
    GetGoods,
    ReinforceFailed,
    ReinforceSuccess,
}
