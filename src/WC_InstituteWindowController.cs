/*
 * Runs the institute window, where a company learns diagnostic tools and raises repair-skill
 * levels. Buying an item takes diamonds or money and inserts a CompanySkillUpdate row holding the
 * full duration. UpdateVisualData then shows the running-update panel and starts the
 * UpdateSkillTimer coroutine, which counts down every frame. At zero the timer writes the result
 * to CompanySkill or DiagnosticScanner, deletes the update row and redraws, which brings back the
 * sub-page menus and rebuilt skill bars. The seconds left are kept in
 * CurrentRunningSkillUpdateDurationLeft, written back to the row on close, pause and exit, and
 * reduced by absence time on return.
 */
using I2.Loc;
using SimpleSQL;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Container and DataUptodate are not declared here, so they are inherited. DataUptodate gates the
/// rebuild of every skill bar in UpdateVisualData, and Container's active state decides whether the
/// speed-up panel may be toggled.
/// </summary>
public class WC_InstituteWindowController : WindowController
{
    /// <summary>
    /// Template for every bar in every list. UpdateVisualData looks up its children by path
    /// ("CostBackground", "SkillCompleted", "img_Skill", "txt_SkillName", "txt_SkillLevel",
    /// "btn_StartLearningSkill" and their sub-paths), so renaming a child in the prefab makes Find
    /// return null and the rebuild throw.
    /// </summary>
    public GameObject prefab_RepairingSkillBar;
    /// <summary>
    /// Hidden together with IntituteSubPages while a CompanySkillUpdate row exists, and shown again
    /// when none is left.
    /// </summary>
    public GameObject IntituteSubPageMenu;
    public GameObject IntituteSubPages;
    /// <summary>
    /// Each entry pairs a menu button with the page it opens. PageIndex is matched when a skill id
    /// is routed to its tab, so every index that SkillID % 7 can produce (1 to 6) needs an entry.
    /// </summary>
    public List<InstituteSubPageMenu> SubPageData = new List<InstituteSubPageMenu>();

    /// <summary>
    /// Shown in place of the sub-page menu and pages whenever the company has a pending update row.
    /// </summary>
    public GameObject SkillRunningUpdateContainer;
    /// <summary>
    /// Toggled by the countdown: hidden once fewer than 60 seconds remain, shown again at 61 or
    /// more. Between 60 and 61 it is left as it is.
    /// </summary>
    public GameObject SkillRunningSpeedUpPanel;

    /// <summary>
    /// Parent of the diagnostic tool bars. Skill bars are also created here first and then moved
    /// into their category container in the same pass.
    /// </summary>
    public Transform SV_Container_DiagnosticTools;

    /// <summary>
    /// One container per skill category, selected by SkillCategoryID 1 to 5 and 7.
    /// </summary>
    public Transform SV_Container_Engine;
    public Transform SV_Container_Battery;
    public Transform SV_Container_Rims;
    public Transform SV_Container_Brakes;
    public Transform SV_Container_Windows;
    public Transform SV_Container_Body;

    public Sprite IconMoney;
    public Sprite IconDiamond;
    public Text txt_SkillUpdateTimer;
    public Text txt_SpeedUpValue;
    public Text txt_SpeedUpTimer;
    public Text txt_UpdateName;
    public Text txt_ReduceValue;
    public Image img_SkillImage;

    /// <summary>
    /// Together with the category id, selects the CompanySkillUpdate row that the save queries
    /// update. UpdateVisualData reloads it from the row's SkillID.
    /// </summary>
    private int CurrentRunningSkillID;
    /// <summary>
    /// Zero for a diagnostic tool, above zero for a repair skill. UpdateVisualData and the timer's
    /// final step use this split to choose which table and static list to use.
    /// </summary>
    private int CurrentRunningSkillCategoryID;
    /// <summary>
    /// Seconds still to run. UpdateSkillTimer rewrites it every frame. A value of zero or less
    /// makes the skill-tab shortcut switch pages and stops CloseWindow from saving.
    /// </summary>
    private float CurrentRunningSkillUpdateDurationLeft;
    public Button btn_ReduceSkillTime;
    /// <summary>
    /// Set while UpdateSkillTimer is counting. While it is true, UpdateVisualData keeps this
    /// in-memory countdown instead of reloading the older DurationLeft stored in the row.
    /// </summary>
    private bool CR_running;

    /// <summary>
    /// Subscribes to static events; OnDestroy unsubscribes, so a destroyed window is not called.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        InstituteController.OnInstituteClicked += InstituteController_OnInstituteClicked;
        Company.OnCompanyDataLoaded += Company_OnCompanyDataLoaded;
        AbsenceTimer.OnAbsenceTimerCalculated += AbsenceTimer_OnAbsenceTimerCalculated;
        InstituteController.OnOpenSkillLearnTabClicked += InstituteController_OnOpenSkillLearnTabClicked;
        GameController.OnPreparingExitGame += GameController_OnPreparingExitGame;

        // RemoveAllListeners runs first so that a repeated Awake does not stack click handlers.
        // The lambda captures this iteration's item, so each button opens its own page.
        foreach (InstituteSubPageMenu item in SubPageData)
        {
            item.SubPageMenuItem.GetComponent<Button>().onClick.RemoveAllListeners();
            item.SubPageMenuItem.GetComponent<Button>().onClick.AddListener(() => OpenIntituteSubPage(item.SubPage));
        }
    }

    /// <summary>
    /// Must remove the same five handlers that Awake adds. Any subscription added there needs its
    /// matching removal here, or the static events keep calling a destroyed window.
    /// </summary>
    private void OnDestroy()
    {
        InstituteController.OnInstituteClicked -= InstituteController_OnInstituteClicked;
        Company.OnCompanyDataLoaded -= Company_OnCompanyDataLoaded;
        AbsenceTimer.OnAbsenceTimerCalculated -= AbsenceTimer_OnAbsenceTimerCalculated;
        InstituteController.OnOpenSkillLearnTabClicked -= InstituteController_OnOpenSkillLearnTabClicked;
        GameController.OnPreparingExitGame -= GameController_OnPreparingExitGame;
    }

    /// <summary>
    /// Writes the in-memory countdown to the row that matches the company, skill and category ids.
    /// Unlike CloseWindow and the pause handler, it runs with no check on whether an update is
    /// running.
    /// </summary>
    private void GameController_OnPreparingExitGame()
    {
        JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE CompanySkillUpdate SET DurationLeft=? WHERE CID=? and SkillID=? and SkillCategoryID=?", CurrentRunningSkillUpdateDurationLeft, JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentRunningSkillID, CurrentRunningSkillCategoryID);
    }

    /// <summary>
    /// Activates the page equal to GO and colours its menu label yellow, and deactivates every
    /// other page with a white label. A GO that matches no entry hides all pages.
    /// </summary>
    public void OpenIntituteSubPage(GameObject GO)
    {
        foreach (InstituteSubPageMenu item in SubPageData)
        {
            if (item.SubPage == GO)
            {
                item.SubPage.SetActive(true);
                item.txt_SubPageMenuItemName.color = Color.yellow;
            }
            else
            {
                item.SubPage.SetActive(false);
                item.txt_SubPageMenuItemName.color = Color.white;
            }
        }
    }

    /// <summary>
    /// The window opens in any case. The tab switch happens only when no countdown is left, because
    /// a pending update hides the sub-pages anyway.
    /// </summary>
    private void InstituteController_OnOpenSkillLearnTabClicked(int SkillID)
    {
        OpenWindow();
        if (CurrentRunningSkillUpdateDurationLeft <= 0)
        {
            int PIndex = 0;
            // Maps the skill id to a page index: 9 % 7 gives page 2, while 14 and 6 both give page
            // 6. Multiples of 7 are sent to page 6 instead of 0.
            if (SkillID % 7 == 0)
            {
                PIndex = 6;
            }
            else
            {
                PIndex = SkillID % 7;
            }
            // Invoking the menu button's onClick runs the listener added in Awake, so the switch
            // behaves like a user click. First throws InvalidOperationException if no entry has
            // this PageIndex.
            SubPageData.First(x => x.PageIndex == PIndex).SubPageMenuItem.GetComponent<Button>().onClick.Invoke();
        }
    }

    public override void CloseWindow()
    {
        // Saves only while time remains. The singleton and dbManager checks let the window close
        // without a database controller being present.
        if (CurrentRunningSkillUpdateDurationLeft > 0 && JaldeRexSingleton<DatabaseController>.Instance != null && JaldeRexSingleton<DatabaseController>.Instance.dbManager != null)
        {
            JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE CompanySkillUpdate SET DurationLeft=? WHERE CID=? and SkillID=? and SkillCategoryID=?", CurrentRunningSkillUpdateDurationLeft, JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentRunningSkillID, CurrentRunningSkillCategoryID);
        }

        // The row is written before the base close so the stored value matches the displayed
        // countdown.
        base.CloseWindow();
    }

    private void OnApplicationPause(bool pause)
    {
        // Saves only when the app is being paused, not on resume. The guard tests for a current
        // skill id rather than for a positive countdown.
        if (pause)
        {
            if (CurrentRunningSkillID > 0 && JaldeRexSingleton<DatabaseController>.Instance != null && JaldeRexSingleton<DatabaseController>.Instance.dbManager != null)
            {
                JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE CompanySkillUpdate SET DurationLeft=? WHERE CID=? and SkillID=? and SkillCategoryID=?", CurrentRunningSkillUpdateDurationLeft, JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentRunningSkillID, CurrentRunningSkillCategoryID);
            }
        }
    }

    private void ReduceTimerClicked()
    {
        // ReduceDiamond returns whether the charge succeeded. Nothing else happens when the
        // company cannot pay.
        if (JaldeRexSingleton<GameController>.Instance.ReduceDiamond(GameSettings.SpeedUpValue_DiamondCost, "Skill " + CurrentRunningSkillID + " SpeedUP "))
        {
            // Removes a fraction of the remaining time. For example, 600 seconds with a reduce
            // percent of 0.25 leaves 450.
            CurrentRunningSkillUpdateDurationLeft = CurrentRunningSkillUpdateDurationLeft - (CurrentRunningSkillUpdateDurationLeft * GameSettings.SpeedUpValue_ReducePercent);
            JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE CompanySkillUpdate SET DurationLeft=? WHERE CID=? and SkillID=? and SkillCategoryID=?", CurrentRunningSkillUpdateDurationLeft, JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentRunningSkillID, CurrentRunningSkillCategoryID);

            // The running coroutine keeps its own waitTime and would overwrite the field on the
            // next frame. It is therefore stopped and restarted from the reduced value.
            StopAllCoroutines();
            StartCoroutine(UpdateSkillTimer(CurrentRunningSkillUpdateDurationLeft, CurrentRunningSkillID, CurrentRunningSkillCategoryID));

            JaldeRexSingleton<SoundController>.Instance.PlaySound_InvitationRewardRecived();
        }
    }

    /// <summary>
    /// SecondsAway is the number of seconds the player was away. That time is taken off the stored
    /// countdown and the timer is restarted, so training progresses while the game is closed. Only
    /// the first row is read, relying on the one-item-at-a-time rule.
    /// </summary>
    private void AbsenceTimer_OnAbsenceTimerCalculated(int SecondsAway)
    {
        SimpleDataTable SDT1 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM CompanySkillUpdate where CID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID);
        if (SDT1.rows.Count > 0)
        {
            // The stored row is authoritative here: its duration and ids replace the in-memory
            // values before the absence time is subtracted.
            CurrentRunningSkillUpdateDurationLeft = float.Parse(SDT1.rows[0]["DurationLeft"].ToString());
            CurrentRunningSkillID = int.Parse(SDT1.rows[0]["SkillID"].ToString());
            CurrentRunningSkillCategoryID = int.Parse(SDT1.rows[0]["SkillCategoryID"].ToString());
            // With 300 seconds stored and 120 away, 180 remain. With 400 away the value drops
            // below zero and is clamped to 0, so the restarted timer finishes at once and applies
            // the update.
            CurrentRunningSkillUpdateDurationLeft -= SecondsAway;
            if (CurrentRunningSkillUpdateDurationLeft < 0)
            {
                CurrentRunningSkillUpdateDurationLeft = 0;
            }
            else
            {
                // Same 60 and 61 second thresholds as in UpdateSkillTimer, applied now so the
                // panel is right before the first timer frame.
                if (Container.activeInHierarchy && SkillRunningSpeedUpPanel.activeInHierarchy && CurrentRunningSkillUpdateDurationLeft < 60)
                {
                    SkillRunningSpeedUpPanel.gameObject.SetActive(false);
                }
                else if (Container.activeInHierarchy && SkillRunningSpeedUpPanel.activeInHierarchy == false && CurrentRunningSkillUpdateDurationLeft >= 61)
                {
                    SkillRunningSpeedUpPanel.gameObject.SetActive(true);
                }
            }
            // Restarting replaces any countdown that was still running from before the absence
            // time was known.
            StopAllCoroutines();
            StartCoroutine(UpdateSkillTimer(CurrentRunningSkillUpdateDurationLeft, CurrentRunningSkillID, CurrentRunningSkillCategoryID));
        }
    }

    private void Company_OnCompanyDataLoaded(int CompanyID)
    {
        // Fills the speed-up cost and percentage labels from GameSettings. "P0" formats a fraction
        // such as 0.25 as a whole percentage using the current culture.
        txt_SpeedUpValue.text = GameSettings.SpeedUpValue_DiamondCost.ToString("N0");
        txt_ReduceValue.text = LocalizationManager.GetTranslation("ReducePercent") + " " + GameSettings.SpeedUpValue_ReducePercent.ToString("P0");
        // Listeners are replaced rather than added, so loading company data again does not charge
        // diamonds twice per click.
        btn_ReduceSkillTime.onClick.RemoveAllListeners();
        btn_ReduceSkillTime.onClick.AddListener(() => ReduceTimerClicked());
    }

    private void InstituteController_OnInstituteClicked()
    {
        OpenWindow();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        // Clearing the flag on every open forces UpdateVisualData to rebuild the bars from the
        // current database state.
        DataUptodate = false;
        UpdateVisualData();
    }

    /// <summary>
    /// Learns a diagnostic tool only if the company has no DiagnosticScanner row for it. Diamonds
    /// are charged when Learn_Cost_Diamond is above zero, and money otherwise.
    /// </summary>
    private void UpdateSkill(StaticDiagnosticScanner SkillItem)
    {
        SimpleDataTable SDT1 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticScanner where CID=? and DiagnosticID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SkillItem.DiagnosticScannerID);
        if (SDT1.rows.Count <= 0)
        {
            if (SkillItem.Learn_Cost_Diamond > 0)
            {
                //Diamonds
                if (JaldeRexSingleton<GameController>.Instance.ReduceDiamond(SkillItem.Learn_Cost_Diamond, "Learn " + SkillItem.DiagnosticScannerName))
                {
                    // The row starts with DurationLeft equal to the full Learn_Duration and
                    // category 0, which marks it as a diagnostic tool when the timer completes.
                    int Executed = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO CompanySkillUpdate (CID,SkillID,SkillLevel,UpdateDuration,DurationLeft,SkillCategoryID) VALUES (?, ?, 1, ?, ?, 0)", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SkillItem.DiagnosticScannerID, SkillItem.Learn_Duration, SkillItem.Learn_Duration);

                    // A result of -1 is treated as a failed insert and the diamonds are given
                    // back. Any other result marks the bars for rebuild.
                    if (Executed == -1)
                    {
                        JaldeRexSingleton<GameController>.Instance.AddDiamond(SkillItem.Learn_Cost_Diamond, "Refund Learn " + SkillItem.DiagnosticScannerName + " ");
                        StopAllCoroutines();
                        StartCoroutine(UpdateSkillTimer(SkillItem.Learn_Duration, 1, 0));
                    }
                    else
                    {
                        DataUptodate = false;
                    }

                    // Finds the new row, swaps the menus for the running panel and starts the
                    // countdown. The fields below are assigned after it returns, so they overwrite
                    // what UpdateVisualData just set.
                    UpdateVisualData();
                    CurrentRunningSkillCategoryID = 0;
                    CurrentRunningSkillID = SkillItem.DiagnosticScannerID;
                    CurrentRunningSkillUpdateDurationLeft = SkillItem.Learn_Duration;
                }
            }
            else
            {
                //Money
                if (JaldeRexSingleton<GameController>.Instance.SelectedCompany.RemoveMoney(SkillItem.Learn_Cost_Money, "Learn " + SkillItem.DiagnosticScannerName))
                {
                    int Executed = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO CompanySkillUpdate (CID,SkillID,SkillLevel,UpdateDuration,DurationLeft,SkillCategoryID) VALUES (?, ?, 1, ?, ?, 0)", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SkillItem.DiagnosticScannerID, SkillItem.Learn_Duration, SkillItem.Learn_Duration);

                    if (Executed == -1)
                    {
                        // Money branch of the same flow: the refund mirrors the diamond branch
                        // with AddMoney instead of AddDiamond.
                        JaldeRexSingleton<GameController>.Instance.SelectedCompany.AddMoney(SkillItem.Learn_Cost_Money, "Refund Learn " + SkillItem.DiagnosticScannerName + " ");
                        StopAllCoroutines();
                        StartCoroutine(UpdateSkillTimer(SkillItem.Learn_Duration, 1, 0));
                    }
                    else
                    {
                        DataUptodate = false;
                    }

                    UpdateVisualData();
                    CurrentRunningSkillCategoryID = 0;
                    CurrentRunningSkillID = SkillItem.DiagnosticScannerID;
                    CurrentRunningSkillUpdateDurationLeft = SkillItem.Learn_Duration;
                }
            }
        }
    }

    /// <summary>
    /// The current level comes from CompanySkill, or 0 when the company has no row. The next
    /// level's entry supplies the price and duration, so a skill at level 2 buys level 3 with level
    /// 3's cost.
    /// </summary>
    private void UpdateSkill(StaticSkill SkillItem)
    {
        SimpleDataTable SDT1 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM CompanySkill where CID=? and SkillID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SkillItem.SkillID);
        int SkillLevel = 0;
        if (SDT1.rows.Count > 0)
        {
            SkillLevel = int.Parse(SDT1.rows[0]["SkillLevel"].ToString());
        }
        int NextLevelID = SkillLevel + 1;
        SkillLevelData NextLevelData = SkillItem.skillLevelDataList.Find(x => x.Level == NextLevelID);
        // A missing entry means the skill is already at its highest level, and the click does
        // nothing.
        if (NextLevelData != null)
        {
            if (NextLevelData.Diamond > 0)
            {
                //Diamonds
                if (JaldeRexSingleton<GameController>.Instance.ReduceDiamond(NextLevelData.Diamond, "UpdateSkill " + SkillItem.SkillName + " " + NextLevelID))
                {
                    CurrentRunningSkillCategoryID = SkillItem.SkillCategoryID;
                    CurrentRunningSkillID = NextLevelID;
                    CurrentRunningSkillUpdateDurationLeft = NextLevelData.Duration;
                    // The row stores NextLevelID as SkillLevel, which the timer's final step
                    // copies into CompanySkill when the countdown ends.
                    int Executed = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO CompanySkillUpdate (CID,SkillID,SkillLevel,UpdateDuration,DurationLeft,SkillCategoryID) VALUES (?, ?, ?, ?, ?, ?)", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SkillItem.SkillID, NextLevelID, NextLevelData.Duration, NextLevelData.Duration, SkillItem.SkillCategoryID);

                    if (Executed == -1)
                    {
                        JaldeRexSingleton<GameController>.Instance.AddDiamond(NextLevelData.Diamond, "Refund UpdateSkill " + SkillItem.SkillName + " " + NextLevelID);
                        StopAllCoroutines();
                        StartCoroutine(UpdateSkillTimer(NextLevelData.Duration, NextLevelID, CurrentRunningSkillCategoryID));
                    }
                    else
                    {
                        DataUptodate = false;
                    }

                    // Shows the running panel and starts the countdown from the newly inserted
                    // row.
                    UpdateVisualData();
                }
            }
            else
            {
                //Money
                if (JaldeRexSingleton<GameController>.Instance.SelectedCompany.RemoveMoney(NextLevelData.Money, "UpdateSkill " + SkillItem.SkillName + " " + NextLevelID))
                {
                    CurrentRunningSkillCategoryID = SkillItem.SkillCategoryID;
                    CurrentRunningSkillID = NextLevelID;
                    CurrentRunningSkillUpdateDurationLeft = NextLevelData.Duration;
                    // Money branch of the same flow. Only the charge and refund calls differ from
                    // the diamond branch.
                    int Executed = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO CompanySkillUpdate (CID,SkillID,SkillLevel,UpdateDuration,DurationLeft,SkillCategoryID) VALUES (?, ?, ?, ?, ?, ?)", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SkillItem.SkillID, NextLevelID, NextLevelData.Duration, NextLevelData.Duration, SkillItem.SkillCategoryID);

                    if (Executed == -1)
                    {
                        JaldeRexSingleton<GameController>.Instance.SelectedCompany.AddMoney(NextLevelData.Money, "Refund UpdateSkill " + SkillItem.SkillName + " " + NextLevelID);
                        StopAllCoroutines();
                        StartCoroutine(UpdateSkillTimer(NextLevelData.Duration, NextLevelID, CurrentRunningSkillCategoryID));
                    }
                    else
                    {
                        DataUptodate = false;
                    }

                    UpdateVisualData();
                }
            }
        }
    }

    /// <summary>
    /// Counts down with Time.deltaTime, so it advances only while this component can run coroutines
    /// and follows Unity's time scale. The final database step runs only if the loop completes
    /// without StopAllCoroutines ending it first.
    /// </summary>
    private IEnumerator UpdateSkillTimer(float waitTime, int SkillID, int SkillCategoryID)
    {
        CR_running = true;
        float timeElapsed = 0;

        if (waitTime > 0)
        {
            // Each pass adds one frame's time and yields until the next frame. The loop ends on
            // the first frame where elapsed time reaches waitTime.
            while (timeElapsed < waitTime)
            {
                timeElapsed += Time.deltaTime;
                float secondsLeft = waitTime - timeElapsed;
                CurrentRunningSkillUpdateDurationLeft = secondsLeft;

                if (CurrentRunningSkillUpdateDurationLeft >= 61)
                {
                    // Shows how much the speed-up would remove. With 90 seconds left and a reduce
                    // percent of 0.25, the label shows 22 seconds.
                    txt_SpeedUpTimer.text = LocalizationManager.GetTranslation("ReduceTime") + " " + GameSettings.getFormattedSeconds((int)(CurrentRunningSkillUpdateDurationLeft * GameSettings.SpeedUpValue_ReducePercent));
                }

                if (Container.activeInHierarchy && SkillRunningSpeedUpPanel.activeInHierarchy && CurrentRunningSkillUpdateDurationLeft < 60)
                {
                    SkillRunningSpeedUpPanel.gameObject.SetActive(false);
                }
                else if (Container.activeInHierarchy && SkillRunningSpeedUpPanel.activeInHierarchy == false && CurrentRunningSkillUpdateDurationLeft >= 61)
                {
                    SkillRunningSpeedUpPanel.gameObject.SetActive(true);
                }

                txt_SkillUpdateTimer.text = GameSettings.getFormattedSeconds((int)CurrentRunningSkillUpdateDurationLeft);
                yield return null;
            }
        }
        else
        {
            // A zero or negative wait skips the countdown and goes to completion after a single
            // frame.
            CurrentRunningSkillUpdateDurationLeft = 0;
            yield return null;
        }

        // Looks the row up by company and SkillID only. Whether it is a skill or a diagnostic tool
        // is then decided by the SkillCategoryID parameter, not by the category value just read
        // from the row.
        SimpleDataTable SDT1 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM CompanySkillUpdate where CID=? and SkillID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SkillID);
        if (SDT1.rows.Count > 0)
        {
            CurrentRunningSkillCategoryID = int.Parse(SDT1.rows[0]["SkillCategoryID"].ToString());

            if (SkillCategoryID > 0)
            {
                SimpleDataTable SDT2 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM CompanySkill where CID=? and SkillID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SkillID);
                // Takes the target level stored in the update row when the purchase was made.
                int SkillLevel = int.Parse(SDT1.rows[0]["SkillLevel"].ToString());

                if (SDT2.rows.Count > 0)
                {
                    JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE CompanySkill SET SkillLevel=? WHERE CID=? and SkillID=?", SkillLevel, JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SkillID);
                    DataUptodate = false;
                }
                else
                {
                    // No CompanySkill row means the skill was at level 0, so the first completed
                    // purchase is always level 1.
                    JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO CompanySkill (CID,SkillID,SkillLevel) VALUES (?, ?, 1)", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SkillID);
                    DataUptodate = false;
                }
            }
            else
            {
                //DiagnosticTool
                SimpleDataTable SDT2 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticScanner where CID=? and DiagnosticID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SkillID);


                if (SDT2.rows.Count <= 0)
                {
                    // Ownership of a diagnostic tool is just the presence of a DiagnosticScanner
                    // row, so one is inserted only when missing.
                    JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO DiagnosticScanner (CID,DiagnosticID) VALUES (?, ?)", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SkillID);
                    DataUptodate = false;
                }
            }

            // Deleting the update row ends the running state. From then on UpdateVisualData shows
            // the menus again and rebuilds the bars, because DataUptodate was cleared above.
            JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("DELETE FROM CompanySkillUpdate WHERE ID=?", int.Parse(SDT1.rows[0]["ID"].ToString()));
        }
        StopAllCoroutines();
        UpdateVisualData();
        CR_running = false;
    }

    /// <summary>
    /// Moves bars whose name ends in 1 to the end of the container, leaving the others in their
    /// order. The short wait lets the children passed to Destroy actually disappear, since Destroy
    /// is deferred to the end of the frame.
    /// </summary>
    private IEnumerator ReOrderTransformChildList(Transform Container)
    {
        yield return new WaitForSeconds(0.05f);
        int ChildCount = Container.childCount;
        int CurrentChild = 0;
        for (int i = 0; i < ChildCount; i++)
        {
            Transform child = Container.GetChild(CurrentChild);
            // Parses the last character of the name. This needs the "_0" or "_1" suffix that
            // UpdateVisualData gives diagnostic bars, and throws FormatException for any other
            // final character.
            int x = int.Parse(child.gameObject.name.ToCharArray()[child.gameObject.name.Length - 1].ToString());
            if (x == 1)
            {
                // The index is not advanced after a move, because the next child shifts into this
                // slot. For children A_1, B_0, C_1, D_0 the four passes give the order B, D, A, C.
                child.SetAsLastSibling();
            }
            else
            {
                CurrentChild++;
            }
        }
    }

    /// <summary>
    /// Has two modes. With a pending update row it shows the running panel and restarts the
    /// countdown. Without one it shows the sub-pages and, when DataUptodate is false, destroys and
    /// rebuilds every bar from the static lists and database.
    /// </summary>
    private void UpdateVisualData()
    {
        SimpleDataTable SDT1 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM CompanySkillUpdate where CID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID);
        if (SDT1.rows.Count > 0)
        {
            SkillRunningUpdateContainer.SetActive(true);
            IntituteSubPageMenu.SetActive(false);
            IntituteSubPages.SetActive(false);

            CurrentRunningSkillCategoryID = int.Parse(SDT1.rows[0]["SkillCategoryID"].ToString());
            int SkillID = int.Parse(SDT1.rows[0]["SkillID"].ToString());
            int SkillLevel = int.Parse(SDT1.rows[0]["SkillLevel"].ToString());

            // While a countdown is active its in-memory value is newer than the stored one. Only
            // when no timer is counting is DurationLeft read from the row.
            if (CR_running == false)
            {
                CurrentRunningSkillUpdateDurationLeft = float.Parse(SDT1.rows[0]["DurationLeft"].ToString());
            }

            CurrentRunningSkillID = SkillID;

            // Restarting here means every redraw carries on the countdown from the current value.
            StopAllCoroutines();
            StartCoroutine(UpdateSkillTimer(CurrentRunningSkillUpdateDurationLeft, SkillID, CurrentRunningSkillCategoryID));

            if (CurrentRunningSkillCategoryID <= 0)
            {
                // Find returns null if the stored id is not in the static list, and the next line
                // then throws NullReferenceException.
                StaticDiagnosticScanner SkillItem = JaldeRexSingleton<GameController>.Instance.staticData.StaticDiagnosticScannerList.Find(x => x.DiagnosticScannerID == SkillID);
                txt_UpdateName.text = SkillItem.DiagnosticScannerName;
                img_SkillImage.sprite = SkillItem.DiagnosticScannerImage;
            }
            else
            {
                StaticSkill SkillItem = JaldeRexSingleton<GameController>.Instance.staticData.StaticSkillList.Find(x => x.SkillID == SkillID);
                txt_UpdateName.text = SkillItem.SkillName + " Level: " + SkillLevel;
                img_SkillImage.sprite = SkillItem.SkillImage;
            }
        }
        else
        {
            txt_UpdateName.text = string.Empty;
            SkillRunningUpdateContainer.SetActive(false);
            IntituteSubPageMenu.SetActive(true);
            IntituteSubPages.SetActive(true);

            if (DataUptodate == false)
            {
                // Destroy is deferred, so iterating the children while destroying them is fine.
                // The old bars still count as children until the end of the frame, which is why
                // the reorder waits.
                foreach (Transform child in SV_Container_DiagnosticTools)
                {
                    Destroy(child.gameObject);
                }

                //Diagnostic
                foreach (StaticDiagnosticScanner SkillItem in JaldeRexSingleton<GameController>.Instance.staticData.StaticDiagnosticScannerList)
                {
                    GameObject SkillBar = Instantiate(prefab_RepairingSkillBar, SV_Container_DiagnosticTools);
                    SkillBar.name = "SkillBar_0_" + SkillItem.DiagnosticScannerID;
                    SkillBar.transform.Find("CostBackground").gameObject.SetActive(true);
                    RectTransform rt = SkillBar.GetComponent<RectTransform>();
                    // Bars with a cost area are 100 high. Owned or maxed bars drop to 80 once the
                    // cost area is hidden.
                    rt.sizeDelta = new Vector2(0, 100);

                    GameObject SkillComplete = SkillBar.transform.Find("SkillCompleted").gameObject;
                    SkillComplete.SetActive(false);

                    Image img_Skill = SkillBar.transform.Find("img_Skill").GetComponent<Image>();
                    img_Skill.sprite = SkillItem.DiagnosticScannerImage;

                    Image img_SkillCost = SkillBar.transform.Find("CostBackground/img_SkillCost").GetComponent<Image>();
                    Text txt_SkillDuartionValue = SkillBar.transform.Find("CostBackground/txt_SkillDuartionValue").GetComponent<Text>();
                    Text txt_SkillCostValue = SkillBar.transform.Find("CostBackground/txt_SkillCostValue").GetComponent<Text>();
                    Text txt_SkillName = SkillBar.transform.Find("txt_SkillName").GetComponent<Text>();
                    Text txt_SkillLevel = SkillBar.transform.Find("txt_SkillLevel").GetComponent<Text>();
                    Button btn_StartLearningSkill = SkillBar.transform.Find("btn_StartLearningSkill").GetComponent<Button>();
                    btn_StartLearningSkill.gameObject.SetActive(true);
                    Text txt_UpgradeText = SkillBar.transform.Find("btn_StartLearningSkill/txt_UpgradeText").GetComponent<Text>();
                    txt_SkillName.text = SkillItem.DiagnosticScannerName;

                    SimpleDataTable SDT2 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticScanner where CID=? and DiagnosticID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SkillItem.DiagnosticScannerID);
                    if (SDT2.rows.Count > 0)
                    {
                        btn_StartLearningSkill.interactable = false;
                        rt.sizeDelta = new Vector2(0, 80);
                        SkillBar.transform.Find("CostBackground").gameObject.SetActive(false);
                        btn_StartLearningSkill.transform.gameObject.SetActive(false);
                        SkillComplete.SetActive(true);
                        txt_SkillLevel.transform.gameObject.SetActive(false);
                        // The "_1" suffix marks an owned tool, which ReOrderTransformChildList
                        // moves below the ones still to learn.
                        SkillBar.gameObject.name = "SkillBar_0_" + SkillItem.DiagnosticScannerID + "_1";
                    }
                    else
                    {
                        txt_UpgradeText.text = LocalizationManager.GetTranslation("Learn");
                        txt_SkillLevel.transform.gameObject.SetActive(false);

                        bool CanUpdateSkill = true;

                        // Every prerequisite tool must already be owned. One missing
                        // DiagnosticScanner row is enough to hide the button and cost, leaving
                        // only the name and image.
                        if (SkillItem.NeededSkillList.Count >= 1)
                        {
                            foreach (NeededSkill Item in SkillItem.NeededSkillList)
                            {
                                SimpleDataTable SDT3 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticScanner where CID=? and DiagnosticID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, Item.NeededSkillID);
                                if (SDT3.rows.Count <= 0)
                                {
                                    CanUpdateSkill = false;
                                }
                            }
                        }

                        if (CanUpdateSkill)
                        {
                            if (SkillItem.Learn_Cost_Diamond > 0)
                            {
                                txt_SkillCostValue.text = SkillItem.Learn_Cost_Diamond.ToString("N0");
                                img_SkillCost.sprite = IconDiamond;
                            }
                            else
                            {
                                txt_SkillCostValue.text = SkillItem.Learn_Cost_Money.ToString("N2");
                                img_SkillCost.sprite = IconMoney;
                            }

                            txt_SkillDuartionValue.text = GameSettings.getFormattedSeconds(SkillItem.Learn_Duration);

                            btn_StartLearningSkill.onClick.RemoveAllListeners();
                            // The listener is attached only when prerequisites are met. A tool
                            // without them can therefore not be bought from this bar.
                            btn_StartLearningSkill.onClick.AddListener(() => UpdateSkill(SkillItem));
                        }
                        else
                        {
                            btn_StartLearningSkill.transform.gameObject.SetActive(false);
                            SkillComplete.SetActive(false);
                            SkillBar.transform.Find("CostBackground").gameObject.SetActive(false);
                        }

                        SkillBar.gameObject.name = "SkillBar_0_" + SkillItem.DiagnosticScannerID + "_0";
                    }
                }

                // Runs after this method returns, once the skill bars created in the same
                // container below have been moved to their category containers.
                StartCoroutine(ReOrderTransformChildList(SV_Container_DiagnosticTools));

                foreach (Transform child in SV_Container_Engine)
                {
                    Destroy(child.gameObject);
                }

                foreach (Transform child in SV_Container_Battery)
                {
                    Destroy(child.gameObject);
                }

                foreach (Transform child in SV_Container_Rims)
                {
                    Destroy(child.gameObject);
                }

                foreach (Transform child in SV_Container_Brakes)
                {
                    Destroy(child.gameObject);
                }

                foreach (Transform child in SV_Container_Windows)
                {
                    Destroy(child.gameObject);
                }

                foreach (Transform child in SV_Container_Body)
                {
                    Destroy(child.gameObject);
                }

                foreach (StaticSkill SkillItem in JaldeRexSingleton<GameController>.Instance.staticData.StaticSkillList)
                {
                    // Created under the diagnostic container and reparented by category at the end
                    // of this iteration. A category outside 1 to 5 and 7 stays in the diagnostic
                    // list.
                    GameObject SkillBar = Instantiate(prefab_RepairingSkillBar, SV_Container_DiagnosticTools);
                    SkillBar.name = "SkillBar_" + SkillItem.SkillCategoryID + "_" + SkillItem.SkillID;
                    SkillBar.transform.Find("CostBackground").gameObject.SetActive(true);
                    RectTransform rt = SkillBar.GetComponent<RectTransform>();
                    rt.sizeDelta = new Vector2(0, 100);

                    GameObject SkillComplete = SkillBar.transform.Find("SkillCompleted").gameObject;
                    SkillComplete.SetActive(false);

                    Image img_Skill = SkillBar.transform.Find("img_Skill").GetComponent<Image>();
                    img_Skill.sprite = SkillItem.SkillImage;

                    Image img_SkillCost = SkillBar.transform.Find("CostBackground/img_SkillCost").GetComponent<Image>();
                    Text txt_SkillDuartionValue = SkillBar.transform.Find("CostBackground/txt_SkillDuartionValue").GetComponent<Text>();
                    Text txt_SkillCostValue = SkillBar.transform.Find("CostBackground/txt_SkillCostValue").GetComponent<Text>();
                    Text txt_SkillName = SkillBar.transform.Find("txt_SkillName").GetComponent<Text>();
                    Text txt_SkillLevel = SkillBar.transform.Find("txt_SkillLevel").GetComponent<Text>();
                    Button btn_StartLearningSkill = SkillBar.transform.Find("btn_StartLearningSkill").GetComponent<Button>();
                    btn_StartLearningSkill.gameObject.SetActive(true);
                    Text txt_UpgradeText = SkillBar.transform.Find("btn_StartLearningSkill/txt_UpgradeText").GetComponent<Text>();
                    txt_SkillName.text = SkillItem.SkillName;

                    SimpleDataTable SDT2 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM CompanySkill where CID=? and SkillID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SkillItem.SkillID);
                    // A company without a CompanySkill row is at level 0, so its next level is 1.
                    int CurrentSkillLevel = 0;
                    if (SDT2.rows.Count > 0)
                    {
                        CurrentSkillLevel = int.Parse(SDT2.rows[0]["SkillLevel"].ToString());
                    }

                    int NextLevelID = CurrentSkillLevel + 1;
                    txt_SkillLevel.text = CurrentSkillLevel.ToString("N0");
                    // No data for the next level means the skill is maxed. The cost area and
                    // button are then hidden and the completed marker is shown.
                    SkillLevelData NextLevelData = SkillItem.skillLevelDataList.Find(x => x.Level == NextLevelID);
                    if (NextLevelData != null)
                    {
                        if (NextLevelData.Diamond > 0)
                        {
                            txt_SkillCostValue.text = NextLevelData.Diamond.ToString("N0");
                            img_SkillCost.sprite = IconDiamond;
                        }
                        else
                        {
                            txt_SkillCostValue.text = NextLevelData.Money.ToString("N2");
                            img_SkillCost.sprite = IconMoney;
                        }
                        txt_SkillDuartionValue.text = GameSettings.getFormattedSeconds(NextLevelData.Duration);
                    }
                    else
                    {
                        rt.sizeDelta = new Vector2(0, 80);
                        SkillBar.transform.Find("CostBackground").gameObject.SetActive(false);
                        btn_StartLearningSkill.transform.gameObject.SetActive(false);
                        SkillComplete.SetActive(true);
                    }

                    // Lists with more than two entries are treated as levelled skills. For
                    // example, at level 1 of a three-level skill the button reads "Learn -> Level:
                    // 2". Shorter lists act as a one-time learn, and the button is disabled once
                    // level 1 is reached.
                    if (SkillItem.skillLevelDataList.Count > 2)
                    {
                        if (NextLevelID == 1)
                        {
                            txt_UpgradeText.text = LocalizationManager.GetTranslation("Learn");
                            txt_SkillLevel.gameObject.SetActive(false);
                        }
                        else
                        {
                            txt_UpgradeText.text = LocalizationManager.GetTranslation("Learn") + " -> Level: " + NextLevelID.ToString("N0");
                            txt_SkillLevel.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        txt_SkillLevel.gameObject.SetActive(false);
                        if (CurrentSkillLevel == 1)
                        {
                            btn_StartLearningSkill.interactable = false;
                        }
                        else
                        {
                            txt_UpgradeText.text = LocalizationManager.GetTranslation("Learn");
                        }
                    }

                    btn_StartLearningSkill.onClick.RemoveAllListeners();
                    // The listener is attached unconditionally. The prerequisite checks below
                    // block purchase only by making the button non-interactable.
                    btn_StartLearningSkill.onClick.AddListener(() => UpdateSkill(SkillItem));

                    if (SkillItem.NeededSkillList.Count > 0)
                    {
                        foreach (NeededSkill Item in SkillItem.NeededSkillList)
                        {
                            // Each needed skill must be at or above its NeededSkillLevel. A
                            // missing row counts as level 0 and also disables the button.
                            SimpleDataTable SDT3 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM CompanySkill where CID=? and SkillID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, Item.NeededSkillID);
                            if (SDT3.rows.Count > 0)
                            {
                                int NeededSkillLevel = int.Parse(SDT3.rows[0]["SkillLevel"].ToString());
                                if (NeededSkillLevel < Item.NeededSkillLevel)
                                {
                                    btn_StartLearningSkill.interactable = false;
                                }
                            }
                            else
                            {
                                btn_StartLearningSkill.interactable = false;
                            }
                        }
                    }

                    if (SkillItem.SkillCategoryID == 1)
                    {
                        SkillBar.transform.SetParent(SV_Container_Engine);
                    }
                    else if (SkillItem.SkillCategoryID == 2)
                    {
                        SkillBar.transform.SetParent(SV_Container_Battery);
                    }
                    else if (SkillItem.SkillCategoryID == 3)
                    {
                        SkillBar.transform.SetParent(SV_Container_Rims);
                    }
                    else if (SkillItem.SkillCategoryID == 4)
                    {
                        SkillBar.transform.SetParent(SV_Container_Brakes);
                    }
                    else if (SkillItem.SkillCategoryID == 5)
                    {
                        SkillBar.transform.SetParent(SV_Container_Windows);
                    }
                    else if (SkillItem.SkillCategoryID == 7)
                    {
                        SkillBar.transform.SetParent(SV_Container_Body);
                    }
                }
                // Stays true until OpenWindow, a successful purchase or a completed timer clears
                // it, so other redraws skip this rebuild.
                DataUptodate = true;
            }
        }
    }
}
