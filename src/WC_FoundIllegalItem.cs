/*
 * Runs a timing minigame for an illegal item found in a vehicle, and removes or collects that item
 * depending on the result. The warning event passes in a database row id. The handler loads the
 * row, shows the item and opens the window. Opening sizes the coloured zones from the company
 * level. After a delay it measures the zones, and only then does it start moving the two
 * indicators and enable the stop button. Pressing stop checks where both indicators landed and
 * picks one of three outcomes. Each outcome deletes the row, or keeps it when the company cannot
 * take the item, then closes the window after a short icon display.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WC_FoundIllegalItem : WindowController
{
    /// <summary>
    /// Both speeds are replaced with random values in CalculateAreaPositions before
    /// IndicatorGameStarted turns true, so these starting values never move an indicator.
    /// </summary>
    private float IndicatorSpeed_Top = 0.1f;
    private float IndicatorSpeed_Bottom = 0.25f;

    public RectTransform IndicatorPanel;
    public RectTransform Indicator_Top;
    public RectTransform Indicator_Bottom;

    /// <summary>
    /// These five segments sit side by side with flexible widths. Only the yellow and red segments
    /// get measured ranges, and any stop position outside those ranges counts as green.
    /// </summary>
    public RectTransform Color_Red_Left;
    public RectTransform Color_Yellow_Left;
    public RectTransform Color_Green_Center;
    public RectTransform Color_Yellow_Right;
    public RectTransform Color_Red_Right;

    public Button btn_IndicatorStop;

    public GameObject Icon_Indicator_Success;
    public GameObject Icon_Indicator_Fail;

    public Image ItemImage;
    public Text txt_ItemName;
    public Text txt_ItemCount;


    /// <summary>
    /// True only from the end of CalculateAreaPositions until StopIndicator; Update moves nothing
    /// while it is false.
    /// </summary>
    private bool IndicatorGameStarted;
    private int IndicatorDirection_Top;
    private int IndicatorDirection_Bottom;
    /// <summary>
    /// Both ids are stored when the window opens and read later by the delete queries and the
    /// delayed callbacks, so the window handles one item at a time.
    /// </summary>
    private int VehicleID;
    private int IllegalItemDBID;

    public override void Awake()
    {
        // The event is subscribed through the GameController type rather than an instance, so
        // OnDestroy must remove the handler to keep a destroyed window from receiving it.
        GameController.OnIllegalItemWarningButtonClicked += GameController_OnIllegalItemWarningButtonClicked;
        btn_IndicatorStop.onClick.AddListener(StopIndicator);
        base.Awake();
    }

    private void OnDestroy()
    {
        GameController.OnIllegalItemWarningButtonClicked -= GameController_OnIllegalItemWarningButtonClicked;
    }

    private void GameController_OnIllegalItemWarningButtonClicked(int IIDBID)
    {
        // Clears the result icon left over from the previous round before anything else is shown.
        Icon_Indicator_Success.SetActive(false);
        Icon_Indicator_Fail.SetActive(false);

        //OPEN THIS WINDOW AND DISPLAY THE ITEM
        //QUERY ITEM FROM DB
        var d = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM MiscellaneousItemsVehicleInfo WHERE ID=?", IIDBID);
        // When no row matches the id, nothing is stored and the window stays closed.
        if (d.rows.Count > 0)
        {
            //Setup the items
            IllegalItemDBID = IIDBID;
            VehicleID = int.Parse(d.rows[0]["VID"].ToString());
            int ItemID = int.Parse(d.rows[0]["ItemID"].ToString());
            float itemCount = float.Parse(d.rows[0]["ItemCount"].ToString());

            // First throws if no static item has this ItemID, so the row's ItemID must exist in
            // the static list.
            var sMisc = JaldeRexSingleton<GameController>.Instance.staticData.StaticMiscellaneousItemList.First(x => x.ItemID == ItemID);

            txt_ItemName.text = sMisc.GetLocalisedItemName();
            // The count is stored as a float but shown rounded with group separators, for example
            // 1234.0 becomes "1,234" under an English culture.
            txt_ItemCount.text = itemCount.ToString("N0");
            ItemImage.sprite = sMisc.ItemImage;

            //Open it now
            OpenWindow();
        }
    }


    [ContextMenu("Open Window")]
    public override void OpenWindow()
    {
        // Keeps the stop button disabled until CalculateAreaPositions has measured the zones, so a
        // press cannot be judged against old ranges.
        btn_IndicatorStop.interactable = false;
        RandomStartPosition();
        base.OpenWindow();
    }

    private void RandomStartPosition()
    {
        // Company levels start at 1 here: level 1 reads entry 0, and any level past the end of the
        // list uses the last entry.
        int CompanyLevel = JaldeRexSingleton<GameController>.Instance.SelectedCompany.Level - 1;
        if (CompanyLevel >= GameSettings.IndicatorGameLevels.Count) { CompanyLevel = GameSettings.IndicatorGameLevels.Count - 1; }

        //Set the sizes of the indicator areas
        var level = GameSettings.IndicatorGameLevels[CompanyLevel];
        Color_Red_Left.GetComponent<LayoutElement>().flexibleWidth = level.Color_Left_Red;
        Color_Yellow_Left.GetComponent<LayoutElement>().flexibleWidth = level.Color_Left_Yellow;

        Color_Green_Center.GetComponent<LayoutElement>().flexibleWidth = level.Color_Center_Green;

        Color_Yellow_Right.GetComponent<LayoutElement>().flexibleWidth = level.Color_Right_Yellow;
        Color_Red_Right.GetComponent<LayoutElement>().flexibleWidth = level.Color_Right_Red;

        // The delay gives the layout pass time to apply the new flexible widths before the segment
        // positions are read.
        Invoke("CalculateAreaPositions", 0.5f);
    }



    /// <summary>
    /// Each pair is an open range along the panel's x axis. A stop exactly on a Min or Max value
    /// matches neither side.
    /// </summary>
    private float RedArea_Left_Min;
    private float RedArea_Left_Max;

    private float YellowArea_Left_Min;
    private float YellowArea_Left_Max;

    private float YellowArea_Right_Min;
    private float YellowArea_Right_Max;

    private float RedArea_Right_Min;
    private float RedArea_Right_Max;

    private void CalculateAreaPositions()
    {
        //Calculate the Areas to the core code can work with
        RedArea_Left_Min = Color_Red_Left.anchoredPosition.x;
        // The range runs from the segment's anchored x across its width; a red segment at x 0 with
        // width 40 gives the range 0 to 40.
        RedArea_Left_Max = RedArea_Left_Min + Color_Red_Left.sizeDelta.x;

        YellowArea_Left_Min = Color_Yellow_Left.anchoredPosition.x;
        YellowArea_Left_Max = YellowArea_Left_Min + Color_Yellow_Left.sizeDelta.x;

        YellowArea_Right_Min = Color_Yellow_Right.anchoredPosition.x;
        YellowArea_Right_Max = YellowArea_Right_Min + Color_Yellow_Right.sizeDelta.x;

        RedArea_Right_Min = Color_Red_Right.anchoredPosition.x;
        RedArea_Right_Max = RedArea_Right_Min + Color_Red_Right.sizeDelta.x;

        //Change indicator directions
        ChangeIndicatorSpeedTop();
        ChangeIndicatorSpeedBottom();
        IndicatorDirection_Top = UnityEngine.Random.Range(0, 2); //0=Left, 1=Right
        IndicatorDirection_Bottom = UnityEngine.Random.Range(0, 2);

        IndicatorGameStarted = true;
        // Enabling the button last means a stop can only be pressed once the ranges and speeds are
        // set.
        btn_IndicatorStop.interactable = true;
    }

    private void ChangeIndicatorSpeedTop()
    {
        // The int overload of Random.Range leaves out the maximum, so speeds run from 150 to 499
        // units per second.
        IndicatorSpeed_Top = UnityEngine.Random.Range(150, 500);
    }

    private void ChangeIndicatorSpeedBottom()
    {
        IndicatorSpeed_Bottom = UnityEngine.Random.Range(150, 500);
    }

    private void StopIndicator()
    {
        IndicatorGameStarted = false;
        btn_IndicatorStop.interactable = false;

        // Each indicator is tested once, yellow before red, with the first match winning. The
        // flags add up across both indicators, so one red landing calls the SWAT team even if the
        // other indicator lands in yellow.
        bool CanCollect = true;
        bool CallSwat = false;

        //Find out which Color Area the indicator stopped in
        if (Indicator_Top.anchoredPosition.x > YellowArea_Right_Min && Indicator_Top.anchoredPosition.x < YellowArea_Right_Max)
        {
            CanCollect = false;
        }
        else if (Indicator_Top.anchoredPosition.x > YellowArea_Left_Min && Indicator_Top.anchoredPosition.x < YellowArea_Left_Max)
        {
            CanCollect = false;
        }
        else if (Indicator_Top.anchoredPosition.x > RedArea_Left_Min && Indicator_Top.anchoredPosition.x < RedArea_Left_Max)
        {
            CallSwat = true;
            CanCollect = false;
        }
        else if (Indicator_Top.anchoredPosition.x > RedArea_Right_Min && Indicator_Top.anchoredPosition.x < RedArea_Right_Max)
        {
            CallSwat = true;
            CanCollect = false;
        }

        // The bottom indicator can only clear flags that are already false or set further ones; it
        // never undoes a result from the top indicator.
        if (Indicator_Bottom.anchoredPosition.x > YellowArea_Right_Min && Indicator_Bottom.anchoredPosition.x < YellowArea_Right_Max)
        {
            CanCollect = false;
        }
        else if (Indicator_Bottom.anchoredPosition.x > YellowArea_Left_Min && Indicator_Bottom.anchoredPosition.x < YellowArea_Left_Max)
        {
            CanCollect = false;
        }
        else if (Indicator_Bottom.anchoredPosition.x > RedArea_Left_Min && Indicator_Bottom.anchoredPosition.x < RedArea_Left_Max)
        {
            CallSwat = true;
            CanCollect = false;
        }
        else if (Indicator_Bottom.anchoredPosition.x > RedArea_Right_Min && Indicator_Bottom.anchoredPosition.x < RedArea_Right_Max)
        {
            CallSwat = true;
            CanCollect = false;
        }

        // Collecting needs both indicators outside every yellow and red range. Otherwise red wins
        // over yellow.
        if (CanCollect)
        {
            //Collect the Miscellaneous Item
            CollectMiscellaneousItem();
        }
        else
        {
            if (CallSwat)
            {
                //Call Swat Team
                CallSwatTeam();
            }
            else
            {
                RemoveMiscellaneousItem();
            }
        }
    }

    private void Update()
    {
        //Animate Indicator
        if (IndicatorGameStarted)
        {
            if (IndicatorDirection_Top == 1)
            {
                // Movement is frame-rate scaled, so an indicator can overshoot an edge by one step
                // before it turns. At 499 units per second and 60 frames per second that step is
                // about 8.3 units.
                if (Indicator_Top.anchoredPosition.x < IndicatorPanel.sizeDelta.x)
                {
                    Vector2 temp = Indicator_Top.anchoredPosition;
                    temp.x += IndicatorSpeed_Top * Time.deltaTime;
                    Indicator_Top.anchoredPosition = temp;
                }
                else
                {
                    // Each bounce picks a new random speed, so the two indicators drift out of
                    // step with each other.
                    IndicatorDirection_Top = 0;
                    ChangeIndicatorSpeedTop();
                }
            }
            else
            {
                if (Indicator_Top.anchoredPosition.x > 0f)
                {
                    Vector2 temp = Indicator_Top.anchoredPosition;
                    temp.x -= IndicatorSpeed_Top * Time.deltaTime;
                    Indicator_Top.anchoredPosition = temp;
                }
                else
                {
                    IndicatorDirection_Top = 1;
                    ChangeIndicatorSpeedTop();
                }
            }

            if (IndicatorDirection_Bottom == 1)
            {
                if (Indicator_Bottom.anchoredPosition.x < IndicatorPanel.sizeDelta.x)
                {
                    Vector2 temp = Indicator_Bottom.anchoredPosition;
                    temp.x += IndicatorSpeed_Bottom * Time.deltaTime;
                    Indicator_Bottom.anchoredPosition = temp;
                }
                else
                {
                    IndicatorDirection_Bottom = 0;
                    ChangeIndicatorSpeedBottom();
                }
            }
            else
            {
                if (Indicator_Bottom.anchoredPosition.x > 0f)
                {
                    Vector2 temp = Indicator_Bottom.anchoredPosition;
                    temp.x -= IndicatorSpeed_Bottom * Time.deltaTime;
                    Indicator_Bottom.anchoredPosition = temp;
                }
                else
                {
                    IndicatorDirection_Bottom = 1;
                    ChangeIndicatorSpeedBottom();
                }
            }
        }
    }

    private void CallSwatTeam()
    {
        //Delete the Miscellaneous Item from Vehicle
        JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("Delete FROM MiscellaneousItemsVehicleInfo Where ID=?", IllegalItemDBID);


        //Play Sound
        JaldeRexSingleton<SoundController>.Instance.PlaySound_IndicatorGame_Red();

        //Call Swat Team
        JaldeRexSingleton<GameController>.Instance.On_SwatTeamCall();

        //Trigger the failure animation
        Icon_Indicator_Fail.SetActive(true);
        // Invoke looks the method up by its name string, so renaming CloseWindow or the other
        // invoked methods silently stops the call.
        Invoke("CloseWindow", 1f);
    }

    private void RemoveMiscellaneousItem()
    {
        //Delete the Miscellaneous Item from Vehicle
        JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("Delete FROM MiscellaneousItemsVehicleInfo Where ID=?", IllegalItemDBID);

        //Play Sound
        JaldeRexSingleton<SoundController>.Instance.PlaySound_IndicatorGame_Yellow();

        Icon_Indicator_Fail.SetActive(true);
        // Waits one second so the fail icon stays visible before the found-items warning replaces
        // the window.
        Invoke("DelayedRemoveItemAnimation", 1f);
        
    }

    private void DelayedRemoveItemAnimation()
    {
        // Shows the found-items warning again for the same vehicle, using the VehicleID stored
        // when the window opened.
        JaldeRexSingleton<GameController>.Instance.On_MiscellaneousItemsFoundWarningShow(VehicleID);
        CloseWindow();
    }


    private void CollectMiscellaneousItem()
    {
        //Should gather the item information here as well. So the UI can display the correct Item.
        var d = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM MiscellaneousItemsVehicleInfo WHERE ID=?", IllegalItemDBID);
        if (d.rows.Count > 0)
        {
            // The row is read again here because only IllegalItemDBID is kept between opening the
            // window and pressing stop.
            int ItemID = int.Parse(d.rows[0]["ItemID"].ToString());
            // The cast to int below truncates the count, so 2.7 is inserted as 2.
            float itemCount = float.Parse(d.rows[0]["ItemCount"].ToString());

            //Perform the insert, if it's full. Display a message.

            if (JaldeRexSingleton<GameController>.Instance.SelectedCompany.InsertMiscellaneousItem(ItemID, (int)itemCount, false))
            {
                //Play Sound
                JaldeRexSingleton<SoundController>.Instance.PlaySound_IndicatorGame_Green();

                //Delete the Miscellaneous Item from Vehicle
                JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("Delete FROM MiscellaneousItemsVehicleInfo Where ID=?", IllegalItemDBID);

                JaldeRexSingleton<SoundController>.Instance.PlaySound_Collect_MiscellaneousItem();

                Icon_Indicator_Success.SetActive(true);
                Invoke("DelayedCollectAnimation", 1f);
                
            }
            else
            {
                // When the insert is refused, the row is not deleted, so the item stays on the
                // vehicle and the capacity message is raised instead.
                CloseWindow();
                JaldeRexSingleton<GameController>.Instance.On_MiscellaneousItemShopCapacityFull();
            }
        }
        else
        {
            // The row disappeared after the window opened, so the window just closes with no sound
            // or icon.
            CloseWindow();
        }          
    }

    private void DelayedCollectAnimation()
    {
        // Runs one second after the success icon appears, mirroring DelayedRemoveItemAnimation for
        // the collect outcome.
        JaldeRexSingleton<GameController>.Instance.On_MiscellaneousItemsFoundWarningShow(VehicleID);
        CloseWindow();
    }
}
