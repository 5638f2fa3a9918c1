/*
 * Light and heavy vibration both call the same device vibration.
 */
using UnityEngine;

public class VibrationManager : Singleton<VibrationManager>
{
    public void LightVibration()
    {
        Handheld.Vibrate();
    }

    public void HeavyVibration()
    {
        Handheld.Vibrate();
    }
}
