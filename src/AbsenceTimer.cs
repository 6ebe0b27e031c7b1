using System;
using UnityEngine;

/// <summary>
/// Works out how long the player was away: the time is kept when the game is paused or quit, and
/// at start or on resuming the whole seconds since then are raised through OnAbsenceTimerCalculated.
/// </summary>
public class AbsenceTimer : MonoBehaviour
{
    public delegate void AbsenceTimerAction(int Seconds);
    public static event AbsenceTimerAction OnAbsenceTimerCalculated;
    public void On_AbsenceTimerCalculated(int Seconds)
    {
        if (OnAbsenceTimerCalculated != null)
        {
            OnAbsenceTimerCalculated(Seconds);
        }
    }

    private void Start()
    {
        int Seconds = 0;
        long LastExitTicks;
        if (long.TryParse(PlayerPrefs.GetString(GameSettings.PlayerPrefs_LastExitTime, string.Empty), out LastExitTicks))
        {
            Seconds = Math.Max(0, (int)(DateTime.UtcNow - new DateTime(LastExitTicks, DateTimeKind.Utc)).TotalSeconds);
        }
        On_AbsenceTimerCalculated(Seconds);
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveExitTime();
        }
        else
        {
            Start();
        }
    }

    private void OnApplicationQuit()
    {
        SaveExitTime();
    }

    private void SaveExitTime()
    {
        PlayerPrefs.SetString(GameSettings.PlayerPrefs_LastExitTime, DateTime.UtcNow.Ticks.ToString());
    }
}
