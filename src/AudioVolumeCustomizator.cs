using UnityEngine;

/// <summary>
/// Keeps the volume and mute of its object's AudioSource at the sound settings of the current
/// profile, or of the default one while none is current. Checked every frame, so a source added
/// after this component and a change made in the options window are both picked up.
/// </summary>
public class AudioVolumeCustomizator : MonoBehaviour
{
    private void Update()
    {
        AudioSource source = GetComponent<AudioSource>();
        if (source == null)
        {
            return;
        }
        Profile profile = ProfileSystem.GetInstance().GetCurrentOrDefaultProfile();
        source.volume = profile.SoundValue;
        source.mute = profile.IsMuteSound;
    }
}
