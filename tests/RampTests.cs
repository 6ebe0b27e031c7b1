/*
 * Tests the ramp screens: material boxes that show repair needs, and detach rows that count down a
 * vehicle part's removal. Slot stores vehicle 1, a type-3 vehicle with parts 2 and 7, and queues
 * detach jobs on a ramp slot. Row builds a detach row and records every completed job in done.
 * Elapsed reads the stored detach progress of a part. Each job lasts 90 s.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RampTests
{
    static void Sql(string sql) => Scene.Db.Execute(sql);
    static bool Shows(Component c) => c.gameObject.activeSelf;
    static StaticVehicle Sedan => GameController.Instance.getStaticVehicleData(3);
    /// <summary>
    /// Vehicle 1's stored SecondsElapsedToDetach for one part type, as text.
    /// </summary>
    static string Elapsed(int type) => Scene.Value("SELECT SecondsElapsedToDetach AS v FROM VehicleParts WHERE VID=1 AND VehiclePartTypeID=?", type);
    static VehiclePartDetachJob Job(int type) => new VehiclePartDetachJob { VehicleID = 1, VehiclePartTypeID = type, SecondsToDetach = 90 };

    static UI_C_RepairingMaterialBox Box() => Scene.Build<UI_C_RepairingMaterialBox>("RepairingMaterialBox", null, b =>
    {
        b.MaterialImage = Scene.Ui<Image>(b, "MaterialImage");
        b.Icon_MaterialSubmited = Scene.Ui<Image>(b, "Icon_MaterialSubmited");
        b.txt_NeededMaterialCount = Scene.Ui<Text>(b, "txt_NeededMaterialCount");
        b.MaterialButton = Scene.Ui<Button>(b, "MaterialButton");
    });

    /// <summary>
    /// xUnit creates a new class instance for each test, so this list starts empty in every test.
    /// </summary>
    readonly List<VehiclePartDetachJob> done = new();

    UI_C_RunningDetach_VehiclePart Row()
    {
        UI_C_RunningDetach_VehiclePart row = Scene.Build<UI_C_RunningDetach_VehiclePart>("RunningDetach_VehiclePart", null, r =>
        {
            r.txt_VehiclePartName = Scene.Ui<Text>(r, "txt_VehiclePartName");
            r.img_VehiclePart = Scene.Ui<Image>(r, "img_VehiclePart");
            r.pb_DetachStatus = Scene.Ui<Slider>(r, "pb_DetachStatus");
            r.btn_FinishDetaching = Scene.Ui<Button>(r, "btn_FinishDetaching");
            r.txt_DiamondCount = Scene.Ui<Text>(r.btn_FinishDetaching, "txt_DiamondCount");
            r.txt_DetachSecondsLeft = Scene.Ui<Text>(r, "txt_DetachSecondsLeft");
        });
        row.OnDetachCompleted += done.Add;
        return row;
    }

    static (string, string, string, string) Shown(UI_C_RunningDetach_VehiclePart r) =>
        (r.txt_VehiclePartName.text, r.img_VehiclePart.sprite.name, r.txt_DetachSecondsLeft.text, r.txt_DiamondCount.text);

    static UI_C_VehicleRampSlot Slot(params VehiclePartDetachJob[] jobs)
    {
        Sql("INSERT INTO Vehicles (VID, CID, VehicleTypeID) VALUES (1, 1, 3)");
        Sql("INSERT INTO VehicleParts (VID, VehiclePartTypeID) VALUES (1, 2), (1, 7)");
        return Scene.Build<UI_C_VehicleRampSlot>("VehicleRampSlot", null, s => s.vehiclePartDetachJobs.AddRange(jobs));
    }

    [Fact]
    public void MaterialCoveredByStockIsGreenUnknownIdKeepsItAndClickOpensFactoryOnIt()
    {
        Scene.Start();
        // Result 1 needs 2 of material 3.
        Sql("INSERT INTO DiagnosticResults (ID, VPID, MaterialID, NeedCount) VALUES (1, 4, 3, 2)");
        Sql("INSERT INTO MiscellaneousItems (CID, ItemID, ItemCount) VALUES (1, 3, 2)");
        bool opened = false;
        RecyclingFactoryController.OnRecyclingFactoryClicked += () => opened = true;
        UI_C_RepairingMaterialBox box = Box();

        box.AddMaterial(1);
        // The 2 in stock cover the need, so the count is green. The energy is 2 × item 3's
        // NeededEnergyToRepair of 3 = 6.
        Assert.Equal(("2 / 2", Color.green, "Item_3", 6, true, false), (box.txt_NeededMaterialCount.text, box.txt_NeededMaterialCount.color,
            box.MaterialImage.sprite.name, box.NeededEnergyToRepair, box.Repairable, Shows(box.Icon_MaterialSubmited)));

        // An ID with no diagnostic result leaves the box showing material 3, and a click opens the
        // recycling factory on item 3.
        box.AddMaterial(99);
        box.UpdateMaterialData();
        box.MaterialButton.onClick.Invoke();
        Assert.Equal(("2 / 2", Color.green, true, 3), (box.txt_NeededMaterialCount.text, box.txt_NeededMaterialCount.color, opened,
            RecyclingFactoryController.Instance.SelectedMiscellaneousItem.ItemID));
    }

    [Fact]
    public void SubmittedIsCyanMissingStockIsRedZeroAndClickOpensOnlyTheLastMaterial()
    {
        Scene.Start();
        // Result 1 has all 3 of its material submitted; result 2 needs 2 of item 1, and none is in
        // stock.
        Sql("INSERT INTO DiagnosticResults (ID, VPID, MaterialID, NeedCount, SubmitCount) VALUES (1, 4, 2, 3, 3), (2, 4, 1, 2, 0)");
        int opened = 0;
        RecyclingFactoryController.OnRecyclingFactoryClicked += () => opened++;
        UI_C_RepairingMaterialBox box = Box();
        Text count = box.txt_NeededMaterialCount;

        box.AddMaterial(1);
        // A fully submitted material shows only its count, in cyan, and counts as repaired.
        Assert.Equal(("3", Color.cyan, true, true), (count.text, count.color, box.Repaired, Shows(box.Icon_MaterialSubmited)));

        box.AddMaterial(2);
        // Adding the second result replaces the display with "0 / 2" in red, and the box is
        // neither repaired nor repairable.
        Assert.Equal(("0 / 2", Color.red, false, false, false), (count.text, count.color, box.Repaired, box.Repairable, Shows(box.Icon_MaterialSubmited)));

        box.MaterialButton.onClick.Invoke();
        // The click opens the factory once, on item 1, which is the last material added.
        Assert.Equal((1, 1), (opened, RecyclingFactoryController.Instance.SelectedMiscellaneousItem.ItemID));
    }

    [Fact]
    public void QueuedDetachRunsOnTheRampSlotTimerUntilFinished()
    {
        Scene.Start();
        VehiclePartDetachJob job = Job(2);
        UI_C_VehicleRampSlot slot = Slot(job);
        UI_C_RunningDetach_VehiclePart row = Row();

        row.UpdateData(job, Sedan, slot);
        Assert.Equal(("Door", "VehicleParts/VehiclePart_2", "00:01:30", "2"), Shown(row));

        // One 40-second frame leaves 50 s of 90, and the diamond price drops from 2 to 1.
        Scene.Frames(1, 40);
        Assert.Equal(("00:00:50", "1"), (row.txt_DetachSecondsLeft.text, row.txt_DiamondCount.text));
        Assert.Empty(done);

        // 52 s of sixtieth-second frames cover the 50 s left. The part is then stored as 90 s
        // elapsed and removed from the slot's queue.
        Scene.Frames(52 * 60, 1f / 60);
        Assert.Equal(("Finished", 100f, false, "90", 0), (row.txt_DetachSecondsLeft.text, row.pb_DetachStatus.value,
            Shows(row.btn_FinishDetaching), Elapsed(2), slot.vehiclePartDetachJobs.Count));
        Assert.Equal(new[] { job }, done);
    }

    [Fact]
    public void FinishWithDiamondsChargesTheShownCostOnlyWhenPaidThenTheQueueGoesOn()
    {
        Scene.Start();
        VehiclePartDetachJob body = Job(7), door = Job(2);
        UI_C_VehicleRampSlot slot = Slot(body, door);
        UI_C_RunningDetach_VehiclePart row = Row();

        row.UpdateData(body, Sedan, slot);
        // A second row is started on the door job but not kept, so only the completed-jobs list
        // shows its progress.
        Row().UpdateData(door, Sedan, slot);
        Assert.Equal(("Body", "Vehicles/Vehicle_3_8", "00:01:30", "2"), Shown(row));
        // Finishing with diamonds is offered only after some time has passed.
        Assert.False(row.btn_FinishDetaching.interactable);
        Scene.Frames(40, 1);
        Assert.Equal(("00:00:50", "1", true), (row.txt_DetachSecondsLeft.text, row.txt_DiamondCount.text, row.btn_FinishDetaching.interactable));

        // Taking all 20 diamonds makes the 1-diamond finish fail, leaving the timer, the stored
        // progress and done unchanged.
        GameController.Instance.ReduceDiamond(20, "test");
        row.btn_FinishDetaching.onClick.Invoke();
        Assert.Equal(("00:00:50", 0, "0"), (row.txt_DetachSecondsLeft.text, GameController.Instance.Diamonds, Elapsed(7)));
        Assert.Empty(done);

        GameController.Instance.AddDiamond(1, "test");
        // With exactly 1 diamond, the finish pays it and completes the body at once. The door has
        // not started yet.
        row.btn_FinishDetaching.onClick.Invoke();
        Scene.Frames(1);
        Assert.Equal(("Finished", false, 0, "90", "0"), (row.txt_DetachSecondsLeft.text, Shows(row.btn_FinishDetaching),
            GameController.Instance.Diamonds, Elapsed(7), Elapsed(2)));
        Assert.Equal(new[] { body }, done);

        // The door then runs its 90 s, and the queue empties.
        Scene.Frames(90, 1);
        Assert.Equal(("90", "90", 0), (Elapsed(7), Elapsed(2), slot.vehiclePartDetachJobs.Count));
        Assert.Equal(new[] { body, door }, done);
    }

    [Fact]
    public void FinishedPartShowsAndDetachProgressCountsDownOnFrames()
    {
        Scene.Start();
        VehiclePartDetachJob job = Job(2);
        UI_C_RunningDetach_VehiclePart row = Row();

        // A part shown as already finished takes its name and image from part type 7, and hides
        // the finish button.
        row.UpdateFinishedData(Sedan, 7);
        Assert.Equal(("Body", "Vehicles/Vehicle_3_8", "Finished", false), (row.txt_VehiclePartName.text, row.img_VehiclePart.sprite.name,
            row.txt_DetachSecondsLeft.text, Shows(row.btn_FinishDetaching)));

        // With no slot, the coroutine started here drives the countdown on its own.
        row.UpdateData(job, Sedan, null);
        row.StartCoroutine(row.StartDetachProgress(3));
        Scene.Frames(1, 1);
        Assert.Equal(("Door", "00:00:01", "1"), (row.txt_VehiclePartName.text, row.txt_DetachSecondsLeft.text, row.txt_DiamondCount.text));
        Assert.Empty(done);

        Scene.Frames(3, 1);
        Assert.Equal(("Finished", 100f, false), (row.txt_DetachSecondsLeft.text, row.pb_DetachStatus.value, Shows(row.btn_FinishDetaching)));
        Assert.Equal(new[] { job }, done);
    }
}
