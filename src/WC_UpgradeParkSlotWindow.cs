/*
 * Shows a three-step upgrade panel for one vehicle park slot and sells the upgrades. A
 * GameController event passes a slot ID to the handler. The handler reads that slot's type (1 to
 * 4) from VehicleParkSlots, stores the type and the ID, sets which rows are shown, marked done or
 * clickable, and then opens the window. Each button calls UpgradeToLevel with a fixed target
 * level, which charges the price, writes the new type for the stored slot ID, refunds the price if
 * the write fails, and reruns the handler to redraw on success. The handler must run before any
 * button press, because it sets the slot ID the upgrade writes to.
 */
using UnityEngine;
using CielaSpike;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using DarkTonic.MasterAudio;

public class WC_UpgradeParkSlotWindow : WindowController
{

    public Button btn_Upgrade_1;

    public Button btn_Upgrade_2;

    public Button btn_Upgrade_3;

    public GameObject Upgrade_1_Cost_Icon;
    public GameObject Upgrade_2_Cost_Icon;
    public GameObject Upgrade_3_Cost_Icon;

    public GameObject Upgrade_1_Cost_Value;
    public GameObject Upgrade_2_Cost_Value;
    public GameObject Upgrade_3_Cost_Value;

    public GameObject Upgrade_1_Completed;
    public GameObject Upgrade_2_Completed;
    public GameObject Upgrade_3_Completed;

    /// <summary>
    /// Type read for the shown slot. It is 0 until a matching row is found, and it picks which tier
    /// branch the handler applies.
    /// </summary>
    private int CurrentVehicleParkSlotTypeID;
    /// <summary>
    /// Slot ID from the last handler call. UpgradeToLevel writes to and labels its charges with
    /// this ID, so it must be set before a button is pressed.
    /// </summary>
    private int CurrentVehicleParkSlotID;
    public override void Awake()
    {
        base.Awake();
        // Subscribed once in Awake so the window can be opened for a slot while inactive;
        // OnDestroy unsubscribes.
        GameController.OnParkSlotUpgradeClicked += GameController_OnParkSlotUpgradeClicked;

        // Clearing first means any listener added at runtime before this is dropped, so a click
        // runs one upgrade. Button 1 targets level 2, button 2 targets level 3 and button 3
        // targets level 4.
        btn_Upgrade_1.onClick.RemoveAllListeners();
        btn_Upgrade_1.onClick.AddListener(() =>
        {
            UpgradeToLevel(2);
        });
        btn_Upgrade_2.onClick.RemoveAllListeners();
        btn_Upgrade_2.onClick.AddListener(() =>
        {
            UpgradeToLevel(3);
        });
        btn_Upgrade_3.onClick.RemoveAllListeners();
        btn_Upgrade_3.onClick.AddListener(() =>
        {
            UpgradeToLevel(4);
        });
    }

    /// <summary>
    /// Unsubscribing stops the static event from calling into this window after it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        GameController.OnParkSlotUpgradeClicked -= GameController_OnParkSlotUpgradeClicked;
    }


    /// <summary>
    /// Level 2 costs 1000 money from the selected company, level 3 costs 1 diamond and level 4
    /// costs 5 diamonds; any other level does nothing. The current type is not read here, so the
    /// order of purchases rests on which button the handler left clickable. The price is taken
    /// before the write, so nothing is written unless the charge succeeds.
    /// </summary>
    private void UpgradeToLevel(int NewLevel)
    {
        if (NewLevel == 2)
        {

            // The label names the slot and the target: slot 7 going to level 2 gives
            // "UpgradeParkSlot7_Level2". The refund uses the same text with "Refund " in front.
            if (GameController.Instance.SelectedCompany.RemoveMoney(1000, "UpgradeParkSlot" + CurrentVehicleParkSlotID + "_Level" + NewLevel))
            {
                int result = DatabaseController.Instance.dbManager.Execute("UPDATE VehicleParkSlots SET VehicleParkSlotTypeID=? WHERE VPSID=?", NewLevel, CurrentVehicleParkSlotID);
                // -1 (a failed write) or 0 (no such slot) leaves the slot as it was, so the price
                // is given back.
                if (result > 0)
                {
                    // Rerunning the handler rereads the new type and redraws the rows. For
                    // example, type 2 now hides row 1 and enables button 2. It also calls
                    // OpenWindow again.
                    GameController_OnParkSlotUpgradeClicked(CurrentVehicleParkSlotID);
                    GameController.Instance.On_ParkSlotUpgradeCompleted(CurrentVehicleParkSlotID);
                }
                else
                {
                    GameController.Instance.SelectedCompany.AddMoney(1000, "Refund UpgradeParkSlot" + CurrentVehicleParkSlotID + "_Level" + NewLevel);
                }
            }
        }
        else if (NewLevel == 3)
        {
            if (GameController.Instance.ReduceDiamond(1, "UpgradeParkSlot" + CurrentVehicleParkSlotID + "_Level" + NewLevel))
            {
                int result = DatabaseController.Instance.dbManager.Execute("UPDATE VehicleParkSlots SET VehicleParkSlotTypeID=? WHERE VPSID=?", NewLevel, CurrentVehicleParkSlotID);
                if (result > 0)
                {
                    GameController_OnParkSlotUpgradeClicked(CurrentVehicleParkSlotID);
                    GameController.Instance.On_ParkSlotUpgradeCompleted(CurrentVehicleParkSlotID);
                }
                else
                {
                    GameController.Instance.AddDiamond(1, "Refund UpgradeParkSlot" + CurrentVehicleParkSlotID + "_Level" + NewLevel);
                }
            }
        }
        else if (NewLevel == 4)
        {
            if (GameController.Instance.ReduceDiamond(5, "UpgradeParkSlot" + CurrentVehicleParkSlotID + "_Level" + NewLevel))
            {
                int result = DatabaseController.Instance.dbManager.Execute("UPDATE VehicleParkSlots SET VehicleParkSlotTypeID=? WHERE VPSID=?", NewLevel, CurrentVehicleParkSlotID);
                if (result > 0)
                {
                    GameController_OnParkSlotUpgradeClicked(CurrentVehicleParkSlotID);
                    GameController.Instance.On_ParkSlotUpgradeCompleted(CurrentVehicleParkSlotID);

                    // Level 4 is the last tier, and all three rows now show as done, so the window
                    // closes after the redraw instead of staying open.
                    CloseWindow();
                }
                else
                {
                    GameController.Instance.AddDiamond(5, "Refund UpgradeParkSlot" + CurrentVehicleParkSlotID + "_Level" + NewLevel);
                }
            }
        }
    }


    /// <summary>
    /// Every row is first put back in its unbought look: button, icon and price shown, done mark
    /// hidden. Then whatever the stored type says is already bought is hidden, so nothing from a
    /// previously shown slot carries over.
    /// </summary>
    void GameController_OnParkSlotUpgradeClicked(int VehicleParkSlotID)
    {
        CurrentVehicleParkSlotTypeID = 0;
        CurrentVehicleParkSlotID = VehicleParkSlotID;

        Upgrade_1_Completed.SetActive(false);
        Upgrade_2_Completed.SetActive(false);
        Upgrade_3_Completed.SetActive(false);

        btn_Upgrade_1.gameObject.SetActive(true);
        btn_Upgrade_2.gameObject.SetActive(true);
        btn_Upgrade_3.gameObject.SetActive(true);

        Upgrade_1_Cost_Icon.gameObject.SetActive(true);
        Upgrade_2_Cost_Icon.gameObject.SetActive(true);
        Upgrade_3_Cost_Icon.gameObject.SetActive(true);

        Upgrade_1_Cost_Value.gameObject.SetActive(true);
        Upgrade_2_Cost_Value.gameObject.SetActive(true);
        Upgrade_3_Cost_Value.gameObject.SetActive(true);

        // Filtering on the selected company's ID means a slot ID belonging to another company
        // returns no rows.
        string query = "SELECT VPSID,VPS.VID as VehicleID,VPS.VehicleParkSlotTypeID as VPSTypeID, VehicleTypeID,VehicleColorID FROM VehicleParkSlots as VPS " +
                        " LEFT JOIN Vehicles as V ON V.VID = VPS.VID WHERE VPS.CID=? and VPS.VPSID=?";

        SimpleSQL.SimpleDataTable MyTable = DatabaseController.Instance.dbManager.QueryGeneric(query,
            GameController.Instance.SelectedCompany.CompanyDatabaseID, VehicleParkSlotID);

        // With no row, an ID of 0 or less, or a type outside 1 to 4, no tier branch runs and every
        // row keeps its unbought look. The window still opens.
        if (MyTable.rows.Count > 0 && VehicleParkSlotID > 0)
        {
            // int.Parse throws if the column is null or not numeric, which stops the handler
            // before OpenWindow.
            CurrentVehicleParkSlotTypeID = int.Parse(MyTable.rows[0]["VPSTypeID"].ToString());


            // At type 1 nothing is bought yet, so only the first upgrade is clickable. Each higher
            // type hides the bought rows' button, icon and price, shows their done marks, and
            // enables only the next button.
            if (CurrentVehicleParkSlotTypeID == 1)
            {
                btn_Upgrade_1.interactable = true;
                btn_Upgrade_2.interactable = false;
                btn_Upgrade_3.interactable = false;
            }
            else if (CurrentVehicleParkSlotTypeID == 2)
            {
                Upgrade_1_Completed.SetActive(true);
                btn_Upgrade_1.interactable = false;
                btn_Upgrade_1.gameObject.SetActive(false);
                Upgrade_1_Cost_Icon.gameObject.SetActive(false);
                Upgrade_1_Cost_Value.gameObject.SetActive(false);

                btn_Upgrade_2.interactable = true;
                btn_Upgrade_3.interactable = false;
            }
            else if (CurrentVehicleParkSlotTypeID == 3)
            {
                Upgrade_1_Completed.SetActive(true);
                Upgrade_2_Completed.SetActive(true);
                btn_Upgrade_1.interactable = false;
                btn_Upgrade_1.gameObject.SetActive(false);
                Upgrade_1_Cost_Icon.gameObject.SetActive(false);
                Upgrade_1_Cost_Value.gameObject.SetActive(false);

                btn_Upgrade_2.interactable = false;
                btn_Upgrade_2.gameObject.SetActive(false);
                Upgrade_2_Cost_Icon.gameObject.SetActive(false);
                Upgrade_2_Cost_Value.gameObject.SetActive(false);


                btn_Upgrade_3.interactable = true;
            }
            else if (CurrentVehicleParkSlotTypeID == 4)
            {
                // At type 4 all three upgrades are bought, so each row shows only its done mark
                // and no button is left.
                Upgrade_1_Completed.SetActive(true);
                Upgrade_2_Completed.SetActive(true);
                Upgrade_3_Completed.SetActive(true);
                btn_Upgrade_1.interactable = false;
                btn_Upgrade_1.gameObject.SetActive(false);
                Upgrade_1_Cost_Icon.gameObject.SetActive(false);
                Upgrade_1_Cost_Value.gameObject.SetActive(false);

                btn_Upgrade_2.interactable = false;
                btn_Upgrade_2.gameObject.SetActive(false);
                Upgrade_2_Cost_Icon.gameObject.SetActive(false);
                Upgrade_2_Cost_Value.gameObject.SetActive(false);


                btn_Upgrade_3.interactable = false;
                btn_Upgrade_3.gameObject.SetActive(false);
                Upgrade_3_Cost_Icon.gameObject.SetActive(false);
                Upgrade_3_Cost_Value.gameObject.SetActive(false);
            }
        }

        OpenWindow();
    }

}
