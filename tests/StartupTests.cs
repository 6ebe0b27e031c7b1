/*
 * Starts a fresh scene and checks what a new game loads and what quitting records. The setup
 * callback of Scene.Start stores player prefs and subscribes to events before the scene runs.
 */
using I2.Loc;
using UnityEngine;
using Xunit;

public class StartupTests
{
    [Fact]
    public void NewGameLoadsCompanyRaisesLoadedAndRestoresSavedLanguage()
    {
        int loadedID = 0;
        Scene.Start(() =>
        {
            PlayerPrefs.SetString(GameSettings.PlayerPrefs_UserLanguage, "German");
            Company.OnCompanyDataLoaded += id => loadedID = id;
        });

        // The loaded event carries company id 1. The rest are new-game defaults: 5000 money, 50
        // energy, 20 diamonds, and park and ramp slots at type 1.
        Assert.Equal(1, loadedID);
        Assert.Equal(1, Scene.Company.CompanyDatabaseID);
        Assert.Equal(1, Scene.Company.Level);
        Assert.Equal(5000, Scene.Company.Money);
        Assert.Equal(50, Scene.Company.Energy);
        Assert.Equal(20, GameController.Instance.Diamonds);
        Assert.Equal("6", Scene.Value("SELECT RetailSpace AS v FROM VehicleShowroom WHERE CID=1"));
        Assert.Equal("1", Scene.Value("SELECT VehicleParkSlotTypeID AS v FROM VehicleParkSlots WHERE CID=1"));
        Assert.Equal("1", Scene.Value("SELECT VehicleRampSlotTypeID AS v FROM VehicleRampSlots WHERE CID=1"));
        Assert.Equal("German", LocalizationManager.CurrentLanguage);
    }

    [Fact]
    public void QuitRaisesPreparingExitAndAbsenceCountsTheSecondsAway()
    {
        int absence = -1;
        bool exiting = false;
        Scene.Start(() =>
        {
            // The last exit time is stored as UTC ticks from 120 seconds ago. The 120 to 122 range
            // below allows for the time spent starting the scene.
            PlayerPrefs.SetString(GameSettings.PlayerPrefs_LastExitTime, DateTime.UtcNow.AddSeconds(-120).Ticks.ToString());
            AbsenceTimer.OnAbsenceTimerCalculated += s => absence = s;
            GameController.OnPreparingExitGame += () => exiting = true;
            Scene.Build<AbsenceTimer>("AbsenceTimer", null);
        });
        Assert.InRange(absence, 120, 122);

        Engine.Quit();
        Assert.True(exiting);
        // Quit rewrites the exit time, so it must fall within five seconds before now.
        Assert.InRange(DateTime.UtcNow.Ticks - long.Parse(PlayerPrefs.GetString(GameSettings.PlayerPrefs_LastExitTime)), 0, TimeSpan.TicksPerSecond * 5);
    }
}
