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
    public void PaymentsAreRefusedWhenShortAndSavedWhenMade()
    {
        Scene.Start();

        Assert.False(Scene.Company.RemoveMoney(5000.01, "too much"));
        Assert.False(GameController.Instance.ReduceDiamond(21, "too many"));
        Assert.True(Scene.Company.RemoveMoney(1000, "test"));
        Assert.True(GameController.Instance.ReduceDiamond(5, "test"));

        Assert.Equal("4000", Scene.Value("SELECT Money AS v FROM Company WHERE CID=1"));
        Assert.Equal("15", Scene.Value("SELECT Diamonds AS v FROM Player"));
    }

    [Fact]
    public void QuitRaisesPreparingExitAndAbsenceCountsTheSecondsAway()
    {
        int absence = -1;
        bool exiting = false;
        Scene.Start(() =>
        {
            PlayerPrefs.SetString(GameSettings.PlayerPrefs_LastExitTime, DateTime.UtcNow.AddSeconds(-120).Ticks.ToString());
            AbsenceTimer.OnAbsenceTimerCalculated += s => absence = s;
            GameController.OnPreparingExitGame += () => exiting = true;
            Scene.Build<AbsenceTimer>("AbsenceTimer", null);
        });
        Assert.InRange(absence, 120, 122);

        Engine.Quit();
        Assert.True(exiting);
        Assert.InRange(DateTime.UtcNow.Ticks - long.Parse(PlayerPrefs.GetString(GameSettings.PlayerPrefs_LastExitTime)), 0, TimeSpan.TicksPerSecond * 5);
    }

    [Fact]
    public void StockStopsAtCapacityUnlessAnExchangeIsAccepted()
    {
        Scene.Start();
        int changed = 0;
        Company.OnMiscellaneousItemCountChange += (id, count) => changed = count;

        Assert.True(Scene.Company.InsertMiscellaneousItem(1, GameSettings.MiscellaneousItemShopCapacity - 1, false));
        Assert.True(Scene.Company.InsertMiscellaneousItem(1, 1, false));
        Assert.False(Scene.Company.InsertMiscellaneousItem(2, 1, false));
        Assert.True(Scene.Company.InsertMiscellaneousItem(2, 3, true));

        Assert.Equal(3, changed);
        Assert.Equal(GameSettings.MiscellaneousItemShopCapacity.ToString(), Scene.Value("SELECT ItemCount AS v FROM MiscellaneousItems WHERE ItemID=1"));
        Assert.Equal("3", Scene.Value("SELECT ItemCount AS v FROM MiscellaneousItems WHERE ItemID=2"));
    }
}
