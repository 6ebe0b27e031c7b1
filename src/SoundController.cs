/*
 * Each method plays one sound effect through MasterAudio by a fixed name string, so those names
 * must match the sound groups set up in MasterAudio.
 */
using DarkTonic.MasterAudio;

/// <summary>
/// Plays the game's sound effects by name.
/// </summary>
public class SoundController : JaldeRexSingleton<SoundController>
{
    public void PlaySound_IndicatorGame_Red()
    {
        MasterAudio.PlaySound("IndicatorGame_Red");
    }

    public void PlaySound_IndicatorGame_Yellow()
    {
        MasterAudio.PlaySound("IndicatorGame_Yellow");
    }

    public void PlaySound_IndicatorGame_Green()
    {
        MasterAudio.PlaySound("IndicatorGame_Green");
    }

    public void PlaySound_Collect_MiscellaneousItem()
    {
        MasterAudio.PlaySound("Collect_MiscellaneousItem");
    }

    public void PlaySound_InvitationRewardRecived()
    {
        MasterAudio.PlaySound("InvitationRewardRecived");
    }
}
