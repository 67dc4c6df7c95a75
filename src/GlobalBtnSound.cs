/*
 * Plays the button-press sound effect through SoundMgr, passing none for the two other sound
 * arguments.
 */
using UnityEngine; 

public class GlobalBtnSound : MonoBehaviour
{
    public void SFXBtnPress()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
    }
} 
