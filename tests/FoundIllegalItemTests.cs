using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FoundIllegalItemTests
{
    WC_FoundIllegalItem w;
    RectTransform[] zones;
    readonly List<string> raised = new();

    // Rows 1-3: vehicles 7-9 hold 3 of item 5.
    void Start(int level)
    {
        Scene.Start();
        Scene.Company.Level = level;
        Scene.Db.Execute("INSERT INTO MiscellaneousItemsVehicleInfo (VID, ItemID, ItemCount) VALUES (7, 5, 3), (8, 5, 3), (9, 5, 3)");
        GameController.OnMiscellaneousItemsFoundWarningShow += v => raised.Add("warning " + v);
        GameController.OnSwatTeamCall += () => raised.Add("swat");
        GameController.OnMiscellaneousItemShopCapacityFull += () => raised.Add("full");
        GameObject c = Scene.Object("Container");
        // Hidden at first, so the activeSelf checks show that opening a warning turns the window
        // on and its end turns it off.
        c.SetActive(false);
        RectTransform R(string n) => Scene.Rect(Scene.Object(n, c.transform));
        w = Scene.Build<WC_FoundIllegalItem>("WC_FoundIllegalItem", null, x =>
        {
            (x.Container, x.IndicatorPanel, x.Indicator_Top, x.Indicator_Bottom) = (c, R("IndicatorPanel"), R("Indicator_Top"), R("Indicator_Bottom"));
            // Kept left to right, since Open lays the zones out in this order, so zones[2] is the
            // green zone.
            zones = new[] { x.Color_Red_Left = R("L"), x.Color_Yellow_Left = R("YL"), x.Color_Green_Center = R("G"), x.Color_Yellow_Right = R("YR"), x.Color_Red_Right = R("R") };
            foreach (RectTransform z in zones) z.gameObject.AddComponent<LayoutElement>();
            x.btn_IndicatorStop = Scene.Button("btn_IndicatorStop", c.transform);
            (x.Icon_Indicator_Success, x.Icon_Indicator_Fail) = (Scene.Object("Success", c.transform), Scene.Object("Fail", c.transform));
            x.ItemImage = Scene.Ui<Image>("ItemImage", c.transform);
            (x.txt_ItemName, x.txt_ItemCount) = (Scene.Ui<Text>("txt_ItemName", c.transform), Scene.Ui<Text>("txt_ItemCount", c.transform));
        });
    }

    // 50 a weight: level 1 red to 50, yellow 150, green 450, yellow 550, red 600.
    void Open(int id)
    {
        GameController.Instance.On_IllegalItemWarningButtonClicked(id);
        // Level 1 example: weights 1, 2, 6, 2 and 1 start the zones at 0, 50, 150, 450 and 550,
        // making a 600-wide panel.
        float x = 0;
        foreach (RectTransform z in zones)
        {
            (z.anchoredPosition, z.sizeDelta) = (new Vector2(x, 0), new Vector2(z.GetComponent<LayoutElement>().flexibleWidth * 50, 0));
            x += z.sizeDelta.x;
        }
        w.IndicatorPanel.sizeDelta = new Vector2(x, 0);
        // The stop button starts disabled and must be enabled within six frames, and Stop relies
        // on that.
        Assert.False(w.btn_IndicatorStop.interactable);
        Scene.Frames(6);
        Assert.True(w.btn_IndicatorStop.interactable);
    }

    void Stop(float top, float bottom)
    {
        (w.Indicator_Top.anchoredPosition, w.Indicator_Bottom.anchoredPosition) = (new Vector2(top, 0), new Vector2(bottom, 0));
        w.btn_IndicatorStop.onClick.Invoke();
    }

    [Fact]
    public void WarningShowsItemIndicatorsMoveAndGreenStopCollectsIt()
    {
        Start(1);
        Open(1);
        Assert.Equal(("Stolen Watch", "3", "Item_5", true), (w.txt_ItemName.text, w.txt_ItemCount.text, w.ItemImage.sprite.name, w.Container.activeSelf));
        // Both indicators are set to one spot, and two frames later each has moved, so the window
        // moves them itself.
        w.Indicator_Top.anchoredPosition = w.Indicator_Bottom.anchoredPosition = new Vector2(300, 0);
        Scene.Frames(2);
        Assert.True(w.Indicator_Top.anchoredPosition.x != 300 && w.Indicator_Bottom.anchoredPosition.x != 300);

        // Top 300 and bottom 200 both lie in green (150 to 450), so the 3 pieces reach
        // MiscellaneousItems and vehicle row 1 is removed.
        Stop(300, 200);
        Assert.Equal("3", Scene.Value("SELECT ItemCount AS v FROM MiscellaneousItems WHERE ItemID=5"));
        Assert.Null(Scene.Value("SELECT ID AS v FROM MiscellaneousItemsVehicleInfo WHERE ID=1"));
        Assert.Equal(new[] { "IndicatorGame_Green", "Collect_MiscellaneousItem" }, MasterAudio.PlayedSounds);
        Assert.True(w.Icon_Indicator_Success.activeSelf);
        Scene.Frames(11);
        Assert.Equal(("warning 7", false), (raised.Single(), w.Container.activeSelf));

        Scene.DestroyedStaysClosed(w, () => GameController.Instance.On_IllegalItemWarningButtonClicked(2));
    }

    [Fact]
    public void YellowLosesItemRedCallsSwatFullStoreLeavesItInCar()
    {
        Start(1);
        Open(1);
        // Top 300 is green but bottom 100 is in the left yellow zone (50 to 150), and the test
        // expects the yellow outcome.
        Stop(300, 100);
        Scene.Frames(11);
        Open(2);
        // Top 575 is in the right red zone (550 to 600), so with bottom still yellow the red
        // outcome follows.
        Stop(575, 100);
        Scene.Frames(11);
        Scene.Company.InsertMiscellaneousItem(1, GameSettings.MiscellaneousItemShopCapacity, false);
        Open(3);
        Stop(300, 300);

        Assert.False(w.Container.activeSelf);
        Assert.Equal(new[] { "warning 7", "swat", "full" }, raised);
        Assert.Equal(new[] { "IndicatorGame_Yellow", "IndicatorGame_Red" }, MasterAudio.PlayedSounds);
        // Rows 1 and 2 went with the yellow and red outcomes, and row 3 stays because the full
        // shop turned the third item away.
        Assert.Equal("3", Scene.Value("SELECT GROUP_CONCAT(ID) AS v FROM MiscellaneousItemsVehicleInfo"));
        Assert.Null(Scene.Value("SELECT ItemCount AS v FROM MiscellaneousItems WHERE ItemID=5"));
    }

    [Fact]
    public void ZonesFollowCompanyLevelAndIndicatorsBounceAtPanelEdges()
    {
        Start(2);
        Open(1);
        // Green weight is 4 at level 2 and 2 at level 9, against 6 at level 1, so the green zone
        // narrows as the level rises.
        Assert.Equal(4, zones[2].GetComponent<LayoutElement>().flexibleWidth);
        Scene.Company.Level = 9;
        Open(1);
        Assert.Equal(2, zones[2].GetComponent<LayoutElement>().flexibleWidth);

        Scene.Frames(200, 0.05f);
        List<float>[] seen = { new(), new() };
        for (int i = 0; i < 200; i++)
        {
            Engine.Step(0.05f);
            seen[0].Add(w.Indicator_Top.anchoredPosition.x);
            seen[1].Add(w.Indicator_Bottom.anchoredPosition.x);
        }
        // Each indicator must come within 25 of both 0 and 400 and pass neither by more than 25,
        // so it turns back at both edges.
        Assert.All(seen, xs => { Assert.InRange(xs.Min(), -25, 0); Assert.InRange(xs.Max(), 400, 425); });
    }
}
