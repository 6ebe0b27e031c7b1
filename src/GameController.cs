/*
 * Holds the static data, the selected company and the player's diamonds for the rest of the game.
 * Start reads the lowest-CID company row and the first Player row, applies the saved language when
 * the localization manager knows it, and only then raises the company-loaded event, so listeners
 * see filled data. Each static event is raised through its matching On_ method. All diamond
 * changes pass through SaveDiamonds, which logs the change, updates the field and writes the new
 * value to the Player table.
 */
using System;
using I2.Loc;
using UnityEngine;

/// <summary>
/// The game's start: once every window has subscribed in Awake, Start loads the selected company
/// and the player's diamonds, restores the saved language and raises Company.OnCompanyDataLoaded.
/// It also carries the game-wide events that the windows listen to.
/// </summary>
public class GameController : JaldeRexSingleton<GameController>
{
    /// <summary>
    /// Filled before Start runs; the example adds its tools here while the scene is inactive.
    /// </summary>
    public StaticData staticData = new StaticData();

    public Company SelectedCompany;

    public int Diamonds;

    #region  - - - EVENTS - - -
    public delegate void GameControllerAction();
    public delegate void GameControllerIntAction(int IntValue);

    public static event GameControllerIntAction OnIllegalItemWarningButtonClicked;
    public static event GameControllerIntAction OnParkSlotUpgradeClicked;
    public static event GameControllerIntAction OnRampSlotUpgradeClicked;
    /// <summary>
    /// Raised from OnApplicationQuit, before the game closes.
    /// </summary>
    public static event GameControllerAction OnPreparingExitGame;
    public static event GameControllerAction OnSwatTeamCall;
    public static event GameControllerIntAction OnMiscellaneousItemsFoundWarningShow;
    public static event GameControllerAction OnMiscellaneousItemShopCapacityFull;
    public static event GameControllerIntAction OnParkSlotUpgradeCompleted;
    public static event GameControllerIntAction OnRampSlotUpgradeCompleted;

    /// <summary>
    /// Each On_ method checks for null because raising an event with no subscribers would throw a
    /// NullReferenceException.
    /// </summary>
    public void On_IllegalItemWarningButtonClicked(int IllegalItemDBID)
    {
        if (OnIllegalItemWarningButtonClicked != null)
        {
            OnIllegalItemWarningButtonClicked(IllegalItemDBID);
        }
    }

    public void On_ParkSlotUpgradeClicked(int VehicleParkSlotID)
    {
        if (OnParkSlotUpgradeClicked != null)
        {
            OnParkSlotUpgradeClicked(VehicleParkSlotID);
        }
    }

    public void On_RampSlotUpgradeClicked(int VehicleRampSlotID)
    {
        if (OnRampSlotUpgradeClicked != null)
        {
            OnRampSlotUpgradeClicked(VehicleRampSlotID);
        }
    }

    public void On_PreparingExitGame()
    {
        if (OnPreparingExitGame != null)
        {
            OnPreparingExitGame();
        }
    }

    public void On_SwatTeamCall()
    {
        if (OnSwatTeamCall != null)
        {
            OnSwatTeamCall();
        }
    }

    public void On_MiscellaneousItemsFoundWarningShow(int VehicleID)
    {
        if (OnMiscellaneousItemsFoundWarningShow != null)
        {
            OnMiscellaneousItemsFoundWarningShow(VehicleID);
        }
    }

    public void On_MiscellaneousItemShopCapacityFull()
    {
        if (OnMiscellaneousItemShopCapacityFull != null)
        {
            OnMiscellaneousItemShopCapacityFull();
        }
    }

    public void On_ParkSlotUpgradeCompleted(int VehicleParkSlotID)
    {
        if (OnParkSlotUpgradeCompleted != null)
        {
            OnParkSlotUpgradeCompleted(VehicleParkSlotID);
        }
    }

    public void On_RampSlotUpgradeCompleted(int VehicleRampSlotID)
    {
        if (OnRampSlotUpgradeCompleted != null)
        {
            OnRampSlotUpgradeCompleted(VehicleRampSlotID);
        }
    }
    #endregion

    private void Start()
    {
        // LIMIT 1 with ORDER BY CID picks the lowest company ID; an empty Company table makes
        // rows[0] throw.
        SimpleSQL.SimpleDataTable CompanyTable = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT CID, Level, Money, Energy FROM Company ORDER BY CID LIMIT 1");
        SelectedCompany = new Company
        {
            CompanyDatabaseID = int.Parse(CompanyTable.rows[0]["CID"].ToString()),
            Level = int.Parse(CompanyTable.rows[0]["Level"].ToString()),
            Money = double.Parse(CompanyTable.rows[0]["Money"].ToString()),
            Energy = int.Parse(CompanyTable.rows[0]["Energy"].ToString()),
        };
        // Values arrive as objects, so each one is converted through ToString and parsed.
        Diamonds = int.Parse(JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT Diamonds FROM Player LIMIT 1").rows[0]["Diamonds"].ToString());

        // An empty default means no saved choice; HasLanguage then decides whether the current
        // language is kept.
        string UserLanguage = PlayerPrefs.GetString(GameSettings.PlayerPrefs_UserLanguage, string.Empty);
        if (LocalizationManager.HasLanguage(UserLanguage))
        {
            LocalizationManager.CurrentLanguage = UserLanguage;
        }

        // Raised last, so subscribers see the company and diamonds already loaded.
        SelectedCompany.On_CompanyDataLoaded();
    }

    private void OnApplicationQuit()
    {
        On_PreparingExitGame();
    }

    /// <summary>
    /// False, and nothing taken, when the player has too few diamonds.
    /// </summary>
    public bool ReduceDiamond(int Count, string Reason)
    {
        // Worked example: with 4 diamonds, Count 5 returns false and changes nothing, while Count
        // 4 leaves 0.
        if (Diamonds < Count)
        {
            return false;
        }
        SaveDiamonds(Diamonds - Count, Reason);
        return true;
    }

    /// <summary>
    /// Count is not checked, so the sum is saved as given.
    /// </summary>
    public void AddDiamond(int Count, string Reason)
    {
        SaveDiamonds(Diamonds + Count, Reason);
    }

    private void SaveDiamonds(int NewDiamonds, string Reason)
    {
        Debug.Log("Diamonds " + Diamonds + " -> " + NewDiamonds + " (" + Reason + ")");
        Diamonds = NewDiamonds;
        // The UPDATE has no WHERE clause, so it sets Diamonds on every Player row.
        JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE Player SET Diamonds=?", Diamonds);
    }

    public StaticVehicle getStaticVehicleData(int VehicleTypeID)
    {
        // Returns null when no vehicle has that type ID.
        return staticData.StaticVehicleList.Find(x => x.VehicleTypeID == VehicleTypeID);
    }
}
