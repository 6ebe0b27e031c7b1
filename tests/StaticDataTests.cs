/*
 * Checks static item data on plain objects without starting a scene. It covers Clone copying a
 * vehicle part into an existing target, the part image path built from the type id, and item names
 * switching with the I2 localization language.
 */
using I2.Loc;
using Xunit;

public class StaticDataTests
{
    [Fact]
    public void CloneCopiesFieldsAndReplacesOldMaterials()
    {
        StaticRepairMaterial glass = new StaticRepairMaterial { NeededMiscellaneousItemID = 3, NeedCount_Min = 1, NeedCount_Max = 2 };
        StaticVehiclePart source = new StaticVehiclePart
        {
            VehiclePartName = "Door", VehiclePartTypeID = 2, ScrapMetalOutput = 4, Repairable = false, NeededSkillToRepair = 3,
            NeededSkillLevelToRepair = 2, MinPrice = 50, MaxPrice = 500, DetachSeconds = 90, NeededEnergyToDetachPart = 6,
            NeededEnergyToCollectPart = 2, PointsForDetach = 7, PointsForSell = 8, SecondsToPress = 12, canSellOnStockroom = false,
        };
        source.RepairMaterials.Add(glass);
        StaticVehiclePart target = new StaticVehiclePart();
        target.RepairMaterials.Add(new StaticRepairMaterial { NeededMiscellaneousItemID = 1 });

        // Clone hands back the target it filled rather than a new object.
        Assert.Same(target, source.Clone(target));

        Assert.Equal(("Door", 2, 4, false, 3, 2), (target.VehiclePartName, target.VehiclePartTypeID, target.ScrapMetalOutput, target.Repairable, target.NeededSkillToRepair, target.NeededSkillLevelToRepair));
        // The literals 50.0 and 12f give the expected tuple the same element types as the price
        // and press-time fields, so the two tuples compare element by element.
        Assert.Equal((50.0, 500.0, 90, 6, 2, 7, 8, 12f, false), (target.MinPrice, target.MaxPrice, target.DetachSeconds, target.NeededEnergyToDetachPart, target.NeededEnergyToCollectPart, target.PointsForDetach, target.PointsForSell, target.SecondsToPress, target.canSellOnStockroom));
        // The target's own material with item id 1 is gone, and only the source's glass entry
        // remains.
        Assert.Equal(new[] { glass }, target.RepairMaterials);
    }

    [Fact]
    public void PartImageIsLoadedFromTheVehiclePartsFolderByType()
    {
        // The expected name joins the vehicle-parts folder constant with VehiclePart_ and the type
        // id, here 4.
        Assert.Equal(GameSettings.ResourcesFolder_VehicleParts + "VehiclePart_4", new StaticVehiclePart { VehiclePartTypeID = 4 }.getVehiclePartImage().name);
    }

    [Fact]
    public void ItemNameFollowsTheCurrentLanguage()
    {
        StaticMiscellaneousItem watch = new StaticMiscellaneousItem { ItemID = 5 };
        LocalizationManager.CurrentLanguage = "English";
        Assert.Equal("Stolen Watch", watch.GetLocalisedItemName());
        LocalizationManager.CurrentLanguage = "German";
        Assert.Equal("Gestohlene Uhr", watch.GetLocalisedItemName());
        // Resets the language to English so that later tests don't inherit German.
        LocalizationManager.CurrentLanguage = "English";
    }
}
