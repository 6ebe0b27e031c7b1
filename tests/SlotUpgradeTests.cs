/*
 * Drives the park-slot and ramp-slot upgrade windows through GameController, and after each click
 * checks both the database row and the window's parts. Each Slot bundles the table-name part, the
 * click entry that opens the window for a slot id, and the subscription to the completion event,
 * so one Climb body and one Refuse body serve both kinds. Open builds the window with children
 * named after its Upgrade fields. Click presses a button found by name, and Shows compares the
 * stored slot type with which parts are visible and live.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SlotUpgradeTests
{
    /// <summary>
    /// Kind is spliced into table and column names, so it must read Park or Ramp to match
    /// VehicleParkSlots and VehicleRampSlots.
    /// </summary>
    record Slot(string Kind, Action<int> Open, Action<GameController.GameControllerIntAction> Completed);
    static readonly Slot Park = new("Park", id => GameController.Instance.On_ParkSlotUpgradeClicked(id), h => GameController.OnParkSlotUpgradeCompleted += h);
    static readonly Slot Ramp = new("Ramp", id => GameController.Instance.On_RampSlotUpgradeClicked(id), h => GameController.OnRampSlotUpgradeCompleted += h);

    [Fact] public void ParkSlotWindowClimbsEachLevelForItsPriceAndClosesAtTheLast() => Climb<WC_UpgradeParkSlotWindow>(Park);
    [Fact] public void RampSlotWindowClimbsEachLevelForItsPriceAndClosesAtTheLast() => Climb<WC_UpgradeRampSlotWindow>(Ramp);
    [Fact] public void ParkSlotWindowRefusedPaymentsLeaveSlotBalanceAndWindow() => Refuse<WC_UpgradeParkSlotWindow>(Park);
    [Fact] public void RampSlotWindowRefusedPaymentsLeaveSlotBalanceAndWindow() => Refuse<WC_UpgradeRampSlotWindow>(Ramp);

    static void Climb<T>(Slot slot) where T : WindowController
    {
        Scene.Start();
        List<int> completed = new List<int>();
        slot.Completed(completed.Add);
        T window = Open<T>(slot);

        // From a new game's 5000 money, level 1 costs 1000, leaving 4000, and moves the stored
        // type from 1 to 2.
        Click(window, 1);
        Shows(window, slot, 2);
        Assert.Equal(4000, Scene.Company.Money);
        Click(window, 2);
        Shows(window, slot, 3);
        // Level 2 is paid in diamonds: the starting 20 drop to 19.
        Assert.Equal(19, GameController.Instance.Diamonds);
        Assert.True(window.Container.activeSelf);
        // Level 3 costs 5 diamonds, taking 19 to 14. Reaching type 4 hides the container, and each
        // of the three upgrades reports slot id 1 once.
        Click(window, 3);
        Shows(window, slot, 4);
        Assert.Equal(14, GameController.Instance.Diamonds);
        Assert.False(window.Container.activeSelf);
        Assert.Equal(new[] { 1, 1, 1 }, completed);

        Scene.DestroyedStaysClosed(window, () => slot.Open(1));
    }

    static void Refuse<T>(Slot slot) where T : WindowController
    {
        Scene.Start(() =>
        {
            // 999 money and 4 diamonds each fall just short of the 1000 and 5 that Climb shows the
            // first and last levels cost.
            Scene.Db.Execute("UPDATE Company SET Money=999");
            Scene.Db.Execute("UPDATE Player SET Diamonds=4");
        });
        List<int> completed = new List<int>();
        slot.Completed(completed.Add);
        T window = Open<T>(slot);

        Click(window, 1);
        Shows(window, slot, 1);
        // Setting the stored type to 3 and reopening slot 1 refreshes the window, so the
        // diamond-priced last level can be tried without paying for level 2.
        Scene.Db.Execute($"UPDATE Vehicle{slot.Kind}Slots SET Vehicle{slot.Kind}SlotTypeID=3");
        slot.Open(1);
        Click(window, 3);
        Shows(window, slot, 3);

        Assert.Equal(999, Scene.Company.Money);
        Assert.Equal(4, GameController.Instance.Diamonds);
        Assert.True(window.Container.activeSelf);
        Assert.Empty(completed);
    }

    /// <summary>The window as its prefab holds it, closed, then opened through GameController for slot 1.</summary>
    static T Open<T>(Slot slot) where T : WindowController
    {
        T window = Scene.Build<T>(typeof(T).Name, null, w =>
        {
            w.Container = Scene.Object("Container", w.transform);
            w.Container.SetActive(false);
            // Every public field whose name contains Upgrade gets a child of the same name, a
            // Button for Button fields, so that Part and Click can find it by name later.
            foreach (var f in typeof(T).GetFields().Where(f => f.Name.Contains("Upgrade")))
                f.SetValue(w, f.FieldType == typeof(Button) ? Scene.Button(f.Name, w.Container.transform) : Scene.Object(f.Name, w.Container.transform));
        });
        slot.Open(1);
        Assert.True(window.Container.activeSelf);
        Shows(window, slot, 1);
        return window;
    }

    static GameObject Part(WindowController window, string name) => window.Container.transform.Find(name).gameObject;

    static void Click(WindowController window, int button) => Part(window, "btn_Upgrade_" + button).GetComponent<Button>().onClick.Invoke();

    /// <summary>The stored type, levels below it marked done with their button and cost hidden, and only its own button live.</summary>
    static void Shows(WindowController window, Slot slot, int type)
    {
        Assert.Equal(type.ToString(), Scene.Value($"SELECT Vehicle{slot.Kind}SlotTypeID AS v FROM Vehicle{slot.Kind}Slots"));
        for (int i = 1; i <= 3; i++)
        {
            // For type 2, level 1 shows Completed with its button and cost hidden, levels 2 and 3
            // show button and cost, and only button 2 is interactable. At type 4 every level shows
            // Completed and nothing is interactable.
            Assert.Equal(i < type, Part(window, $"Upgrade_{i}_Completed").activeSelf);
            foreach (string name in new[] { "btn_Upgrade_" + i, $"Upgrade_{i}_Cost_Icon", $"Upgrade_{i}_Cost_Value" })
                Assert.Equal(i >= type, Part(window, name).activeSelf);
            Assert.Equal(i == type, Part(window, "btn_Upgrade_" + i).GetComponent<Button>().interactable);
        }
    }
}
