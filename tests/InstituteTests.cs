/*
 * Tests the institute, where diagnostic tools and skill levels are bought with money or diamonds
 * and run on a timer until owned. Start adds the tools to the static data, runs any database
 * setup, then builds the window and the controller. The window's list bars are driven only through
 * their learn buttons. State reads the whole outcome from the database as one string, "diamonds
 * money pending-row tools skills" with "-" for an empty part. A frame step of one second advances
 * a running timer, and the pending CompanySkillUpdate row disappears when an item completes.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InstituteTests
{
    WC_InstituteWindowController window;
    InstituteController institute;

    /// <summary>
    /// beforeStart runs inside Scene.Start, after the game controllers exist but before the window
    /// and the institute are built, so database rows it writes are there when they first load.
    /// </summary>
    void Start(Action beforeStart = null) => Scene.Start(() =>
    {
        InstituteScene.AddTools(GameController.Instance.staticData);
        beforeStart?.Invoke();
        window = InstituteScene.Build();
        institute = Scene.Build<InstituteController>("InstituteController", null);
    });

    void Open()
    {
        institute.On_InstituteClicked();
        // One frame after the click lets the window fill its lists before a test reads or clicks
        // them.
        Scene.Frames(1);
    }

    /// <summary>
    /// A bar is found by its display name, and its learn button is clicked as a player would.
    /// </summary>
    static void Click(Transform list, string name) => InstituteScene.Bar(list, name).Find("btn_StartLearningSkill").GetComponent<Button>().onClick.Invoke();

    /// <summary>Diamonds, money, the pending CompanySkillUpdate row (SkillID/SkillLevel/SkillCategoryID/DurationLeft), owned tools, skill levels.</summary>
    static string State() => Scene.Value("SELECT (SELECT Diamonds FROM Player)||' '||(SELECT Money FROM Company)||' '||"
        + "IFNULL((SELECT SkillID||'/'||SkillLevel||'/'||SkillCategoryID||'/'||DurationLeft FROM CompanySkillUpdate),'-')||' '||"
        + "IFNULL((SELECT group_concat(DiagnosticID) FROM DiagnosticScanner),'-')||' '||IFNULL((SELECT group_concat(SkillID||':'||SkillLevel) FROM CompanySkill),'-') AS v");

    /// <summary>
    /// Throws when no update is pending, because Value returns null and double.Parse rejects null.
    /// </summary>
    static double Left() => double.Parse(Scene.Value("SELECT DurationLeft AS v FROM CompanySkillUpdate"));

    /// <summary>Each bar of a list in order, as the player reads it.</summary>
    static string[] Bars(Transform list) => list.Cast<Transform>().Select(bar =>
    {
        Button learn = bar.Find("btn_StartLearningSkill").GetComponent<Button>();
        Transform level = bar.Find("txt_SkillLevel");
        // A completed bar reads "done"; a bar with a hidden learn button reads "needs a tool
        // first"; any other bar lists its cost, currency icon, duration and button text. The level
        // is added when shown, and "locked" is added when the button is not interactable.
        return Scene.Text(bar, "txt_SkillName") + ": " + (bar.Find("SkillCompleted").gameObject.activeSelf ? "done"
            : !learn.gameObject.activeSelf ? "needs a tool first"
            : Scene.Text(bar, "CostBackground/txt_SkillCostValue") + " " + bar.Find("CostBackground/img_SkillCost").GetComponent<Image>().sprite.name
              + " " + Scene.Text(bar, "CostBackground/txt_SkillDuartionValue") + " " + Scene.Text(bar, "btn_StartLearningSkill/txt_UpgradeText")
              + (level.gameObject.activeSelf ? " at " + Scene.Text(bar, "txt_SkillLevel") : "") + (learn.interactable ? "" : " locked"));
    }).ToArray();

    [Fact]
    public void LearningAToolWithMoneyRunsItsTimerOnFramesThenOwnsIt()
    {
        Start();
        Open();
        Assert.True(window.Container.activeSelf);

        Click(window.SV_Container_DiagnosticTools, "OBD Reader");
        // OBD Reader costs 1,500 money, so 5000 becomes 3500 and the diamonds stay 20. The pending
        // row is skill 1, level 1, category 0, with 90 s left.
        Assert.Equal("20 3500.0 1/1/0/90.0 - -", State());
        Assert.True(window.SkillRunningUpdateContainer.activeSelf && !window.IntituteSubPages.activeSelf);
        Assert.Equal("OBD Reader", window.txt_UpdateName.text);

        // After 30 one-second frames, the timer label shows 59 seconds left.
        Scene.Frames(30, 1f);
        Assert.Equal("00:00:59", window.txt_SkillUpdateTimer.text);

        // 62 more frames take the run past its 90 s, so tool 1 is owned and the pending row is
        // gone.
        Scene.Frames(62, 1f);
        Assert.Equal("20 3500.0 - 1 -", State());
        Assert.True(!window.SkillRunningUpdateContainer.activeSelf && window.IntituteSubPages.activeSelf);
        // The owned tool is the last bar in the tools list.
        Assert.Equal("OBD Reader: done", Bars(window.SV_Container_DiagnosticTools).Last());

        window.CloseWindow();
        Scene.DestroyedStaysClosed(window, institute.On_InstituteClicked);
    }

    [Fact]
    public void ListsShowCostDurationAndPrerequisitesWithOwnedToolsLast()
    {
        Start();
        Open();
        // At first, only Engine Analyser waits on another tool, and Battery Repair can be seen but
        // not started.
        Assert.Equal(new[] { "OBD Reader: 1,500.00 IconMoney 00:01:30 Learn", "Battery Tester: 4 IconDiamond 00:00:30 Learn", "Engine Analyser: needs a tool first" },
            Bars(window.SV_Container_DiagnosticTools));
        Assert.Equal(new[] { "Engine Repair: 500.00 IconMoney 00:02:00 Learn" }, Bars(window.SV_Container_Engine));
        Assert.Equal(new[] { "Battery Repair: 800.00 IconMoney 00:01:00 Learn locked" }, Bars(window.SV_Container_Battery));

        // Owning tool 1 and skill 1 at level 2 makes Engine Analyser affordable, moves OBD Reader
        // to the end as done, and offers Engine Repair level 3. Closing and reopening rebuilds the
        // lists from these rows.
        Scene.Db.Execute("INSERT INTO DiagnosticScanner (CID,DiagnosticID) VALUES (1,1); INSERT INTO CompanySkill (CID,SkillID,SkillLevel) VALUES (1,1,2)");
        window.CloseWindow();
        Open();
        Assert.Equal(new[] { "Battery Tester: 4 IconDiamond 00:00:30 Learn", "Engine Analyser: 4,000.00 IconMoney 00:10:00 Learn", "OBD Reader: done" },
            Bars(window.SV_Container_DiagnosticTools));
        Assert.Equal(new[] { "Engine Repair: 3,000.00 IconMoney 00:15:00 Learn -> Level: 3 at 2" }, Bars(window.SV_Container_Engine));
        Assert.Equal(new[] { "Battery Repair: 800.00 IconMoney 00:01:00 Learn" }, Bars(window.SV_Container_Battery));
    }

    [Fact]
    public void DiamondToolAndSkillLevelsAreChargedOnceAndAppliedWhenTheirTimersEnd()
    {
        Start();
        Open();
        Click(window.SV_Container_DiagnosticTools, "Battery Tester");
        // Battery Tester costs 4 diamonds (20 to 16) and runs for 30 s.
        Assert.Equal("16 5000.0 2/1/0/30.0 - -", State());
        Scene.Frames(32, 1f);
        Assert.Equal("16 5000.0 - 2 -", State());

        Click(window.SV_Container_Engine, "Engine Repair");
        // Engine Repair level 1 costs 500 money (5000 to 4500) and is category 1 with 120 s.
        Assert.Equal("16 4500.0 1/1/1/120.0 2 -", State());
        Scene.Frames(122, 1f);
        Assert.Equal("16 4500.0 - 2 1:1", State());

        Click(window.SV_Container_Engine, "Engine Repair");
        // Level 2 costs 3 diamonds (16 to 13) and runs for 300 s. Money and diamonds do not change
        // again when a timer ends, so each price is charged once.
        Assert.Equal("13 4500.0 1/2/1/300.0 2 1:1", State());
        Assert.Equal("Engine Repair Level: 2", window.txt_UpdateName.text);
        Scene.Frames(302, 1f);
        Assert.Equal("13 4500.0 - 2 1:2", State());
    }

    [Fact]
    public void RefusedPaymentsChangeNothingInTheDatabaseAndSkillLinksStillOpenTheirPage()
    {
        // With 100 money and 2 diamonds, OBD Reader (1,500), Battery Tester (4 diamonds) and
        // Engine Repair level 2 (3 diamonds) are all unaffordable.
        Start(() => Scene.Db.Execute("UPDATE Company SET Money=100; UPDATE Player SET Diamonds=2; INSERT INTO CompanySkill (CID,SkillID,SkillLevel) VALUES (1,1,1)"));
        Open();
        Click(window.SV_Container_DiagnosticTools, "OBD Reader");
        Click(window.SV_Container_DiagnosticTools, "Battery Tester");
        Click(window.SV_Container_Engine, "Engine Repair");
        window.CloseWindow();
        Assert.Equal("2 100.0 - - 1:1", State());
        institute.On_OpenSkillLearnTabClicked(4);
        // After the window closes, the tab link still opens the sub page whose PageIndex is 4.
        Assert.Equal(4, window.SubPageData.Single(p => p.SubPage.activeSelf).PageIndex);

        Scene.Db.Execute("UPDATE CompanySkill SET SkillLevel=2");
        Open();
        // Level 3 costs 3,000 money, so the click is refused, and the window stays on its sub
        // pages.
        Click(window.SV_Container_Engine, "Engine Repair");
        Assert.Equal("2 100.0 - - 1:2", State());
        Assert.True(window.IntituteSubPages.activeSelf && !window.SkillRunningUpdateContainer.activeSelf);
    }

    [Fact]
    public void SpeedUpTakesDiamondsAndCutsTheTimeLeftByItsPercent()
    {
        Start();
        Open();
        Click(window.SV_Container_DiagnosticTools, "OBD Reader");
        Scene.Frames(10, 1f);
        // 79.9 s remain when the speed-up is shown. 25 % of that is 19.975 s, which is shown as
        // 00:00:19, and the speed-up costs 5 diamonds.
        Assert.Equal(("5", "Reduce by 25 %", "Saves 00:00:19"), (window.txt_SpeedUpValue.text, window.txt_ReduceValue.text, window.txt_SpeedUpTimer.text));
        Assert.True(window.SkillRunningSpeedUpPanel.activeSelf);

        // 20 − 16 leaves 4 diamonds, one short of the price, so the click must change nothing. The
        // stored DurationLeft is still 90.0 while the timer runs.
        GameController.Instance.ReduceDiamond(16, "test");
        window.btn_ReduceSkillTime.onClick.Invoke();
        Assert.Equal("4 3500.0 1/1/0/90.0 - -", State());
        GameController.Instance.AddDiamond(16, "test");

        window.btn_ReduceSkillTime.onClick.Invoke();
        Assert.Equal("15", Scene.Value("SELECT Diamonds AS v FROM Player"));
        // 79.9 × 0.75 = 59.925 s are left, and 20 − 5 leaves 15 diamonds.
        Assert.Equal(79.9 * 0.75, Left(), 3);
        Assert.False(window.SkillRunningSpeedUpPanel.activeSelf);

        // 60 more seconds cover the 59.925 left, so tool 1 becomes owned.
        Scene.Frames(60, 1f);
        Assert.Equal("15 3500.0 - 1 -", State());
    }

    [Fact]
    public void AbsenceIsCreditedAndTimeLeftSavedOnPauseExitAndClose()
    {
        Start(() =>
        {
            // A pending tool 3 (category 0) has 600 s left, and the saved exit time is 100 s ago.
            Scene.Db.Execute("INSERT INTO CompanySkillUpdate (CID,SkillID,SkillLevel,UpdateDuration,DurationLeft,SkillCategoryID) VALUES (1,3,1,600,600,0)");
            PlayerPrefs.SetString(GameSettings.PlayerPrefs_LastExitTime, DateTime.UtcNow.AddSeconds(-100).Ticks.ToString());
            Scene.Build<AbsenceTimer>("AbsenceTimer", null);
        });
        // Saved before the window was ever opened: the running item's ID comes from the absence credit.
        Engine.Pause(true);
        // Pausing stores about 600 − 100, with a small margin for the frames already stepped.
        Assert.InRange(Left(), 498.5, 500);

        Scene.Frames(10, 1f);
        Engine.Quit();
        // Ten more one-second frames, then quitting, store about 490.
        Assert.InRange(Left(), 488.5, 490);

        Open();
        Assert.Equal("Engine Analyser", window.txt_UpdateName.text);
        Scene.Frames(10, 1f);
        window.CloseWindow();
        // Ten frames with the window open, then closing it, store about 480.
        Assert.InRange(Left(), 478.4, 480);

        Engine.Pause(true);
        // A 1000 s absence on resume is more than the 480 s left, so tool 3 completes during the
        // next frame.
        PlayerPrefs.SetString(GameSettings.PlayerPrefs_LastExitTime, DateTime.UtcNow.AddSeconds(-1000).Ticks.ToString());
        Engine.Pause(false);
        Scene.Frames(1);
        Assert.Equal("20 5000.0 - 3 -", State());
    }

    [Fact]
    public void OpenSkillLearnTabOpensThePageForTheIdUnlessAnItemRuns()
    {
        Start();
        // One character per sub page in SubPageData order: "Y" means shown with a yellow label,
        // "-" means hidden with a white label, and "?" means any other mix.
        string Pages() => string.Concat(window.SubPageData.Select(p => p.SubPage.activeSelf && p.txt_SubPageMenuItemName.color == Color.yellow ? "Y"
            : !p.SubPage.activeSelf && p.txt_SubPageMenuItemName.color == Color.white ? "-" : "?"));

        institute.On_OpenSkillLearnTabClicked(2);
        Assert.True(window.Container.activeSelf);
        Assert.Equal("--Y----", Pages());
        institute.On_OpenSkillLearnTabClicked(7);
        Assert.Equal("------Y", Pages());

        Scene.Frames(1);
        Click(window.SV_Container_DiagnosticTools, "OBD Reader");
        // While an item runs, a tab request leaves the pages as they are and keeps the running
        // view.
        institute.On_OpenSkillLearnTabClicked(3);
        Assert.Equal("------Y", Pages());
        Assert.True(window.SkillRunningUpdateContainer.activeSelf);
    }
}
