/*
 * Tests two showroom parts: the vehicles tab, which lists company cars up for sale, and the retail
 * upgrade bar, which charges for the next six spaces.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShowroomTests
{
    [Fact]
    public void VehiclesTabMakesOneSellBarPerCompanyCarWithItsWorker()
    {
        Scene.Start();
        // Vehicles 1 and 2 belong to company 1, and vehicle 3 belongs to company 2, so only two
        // bars are expected.
        Scene.Db.Execute("INSERT INTO Vehicles (VID, CID, VehicleTypeID, VehicleColorID) VALUES (1, 1, 3, 2), (2, 1, 3, 4), (3, 2, 3, 1)");
        Scene.Db.Execute("INSERT INTO VehicleParts (VID, VehiclePartTypeID) VALUES (3, 2)");
        Scene.Db.Execute("INSERT INTO VehicleShowroomSlot (VSID, VID, SellPrice, SecondsToSell, SecondsToSellLeft) VALUES (1, 1, 750, 3600, 600), (1, 2, 500, 120, 90), (2, 3, 1, 1, 1)");
        // A sell worker holds 61 s left for vehicle 1, and the bar shows this instead of the
        // stored 600.
        ShowroomController.Instance.SellWorkers.Add(new ShowroomSellWorker { VehicleID = 1, SecondsToSellLeft = 61 });
        UI_C_VehicleSellBar prefab = Scene.Build<UI_C_VehicleSellBar>("prefab_VehicleSellBar", null, b =>
        {
            b.txt_VehicleName = Scene.Ui<Text>(b, "txt_VehicleName");
            b.img_Vehicle = Scene.Ui<Image>(b, "img_Vehicle");
            b.txt_SellPrice = Scene.Ui<Text>(b, "txt_SellPrice");
            b.txt_SecondsToSell = Scene.Ui<Text>(b, "txt_SecondsToSell");
            b.txt_SecondsToSellLeft = Scene.Ui<Text>(b, "txt_SecondsToSellLeft");
        });
        UI_C_Showroom_Tab_Vehicles tab = Scene.Build<UI_C_Showroom_Tab_Vehicles>("Tab_Vehicles", null, t =>
        {
            t.prefab_VehicleSellBar = prefab.gameObject;
            t.VehicleList_Container = Scene.Object("VehicleList_Container", t.transform).transform;
        });

        tab.UpdateVehicleList();
        Scene.Frames(1);
        // A second rebuild after a frame must still leave one bar per car, not a duplicate set.
        tab.UpdateVehicleList();
        Scene.Frames(1);

        List<UI_C_VehicleSellBar> bars = tab.VehicleList_Container.Cast<Transform>().Select(c => c.GetComponent<UI_C_VehicleSellBar>()).ToList();
        // The image name joins the vehicle type and the color ID (3 and 2). Vehicle 2 has no
        // worker, so its stored 90 s shows as 00:01:30.
        Assert.Equal(new[] { "1 Sedan Vehicles/Vehicle_3_2 $ 750.00 01:00:00 00:01:01", "2 Sedan Vehicles/Vehicle_3_4 $ 500.00 00:02:00 00:01:30" },
            bars.Select(b => $"{b.VehicleID} {b.txt_VehicleName.text} {b.img_Vehicle.sprite.name} {b.txt_SellPrice.text} {b.txt_SecondsToSell.text} {b.txt_SecondsToSellLeft.text}"));
    }

    [Fact]
    public void RetailUpgradeChargesNextSixSpacesAndIsRefusedWhenShort()
    {
        Scene.Start();
        Scene.Db.Execute("INSERT INTO VehicleShowroomSlot (VSID, VID) VALUES (1, 1)");
        UI_C_Showroom_UpgradeSpace_Retail retail = Scene.Build<UI_C_Showroom_UpgradeSpace_Retail>("UpgradeSpace_Retail", null, r =>
        {
            r.txt_SpaceValue = Scene.Ui<Text>(r, "txt_SpaceValue");
            r.txt_UpgradePrice = Scene.Ui<Text>(r, "txt_UpgradePrice");
            r.btn_Upgrade = Scene.Ui<Button>(r, "btn_Upgrade");
        });

        retail.UpdateUpgradeBar();
        // Raising the space from 6 costs 12,000, which is more than the 5,000 held, so nothing
        // changes.
        retail.btn_Upgrade.onClick.Invoke();
        (string, string, double, string) Shown() => (retail.txt_SpaceValue.text, retail.txt_UpgradePrice.text, Scene.Company.Money,
            Scene.Value("SELECT RetailSpace AS v FROM VehicleShowroom WHERE CID=1"));
        Assert.Equal(("1 / 6", "$ 12,000.00", 5000.0, "6"), Shown());

        Scene.Company.AddMoney(10000, "test");
        retail.btn_Upgrade.onClick.Invoke();
        // The money is now 15,000. Paying 12,000 leaves 3,000, the space becomes 12, and the next
        // step costs 18,000.
        Assert.Equal(("1 / 12", "$ 18,000.00", 3000.0, "12"), Shown());
    }
}
