/*
 * Serializable vehicle part definition with repair, pricing, detach, scoring and stockroom
 * settings. Clone copies its values onto an instance the caller supplies, and getVehiclePartImage
 * loads the part's sprite from Resources by type ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StaticVehiclePart
{
	public string VehiclePartName;

	public int VehiclePartTypeID;

	public int ScrapMetalOutput;

	public bool Repairable = true;

	public int NeededSkillToRepair = 1;

	public int NeededSkillLevelToRepair = 1;

	public double MinPrice = 10.0;

	public double MaxPrice = 1.0E+07;

	public int DetachSeconds = 5;

	public int NeededEnergyToDetachPart = 3;

	public int NeededEnergyToCollectPart = 1;

	public int PointsForDetach = 1;

	public int PointsForSell = 1;

	public float SecondsToPress = 60f;

	public bool canSellOnStockroom = true;

	public List<StaticRepairMaterial> RepairMaterials = new List<StaticRepairMaterial>();

	/// <summary>
	/// Overwrites all fifteen value fields of SVP and returns that same object, and a null SVP
	/// throws. RepairMaterials is cleared first so earlier entries don't pile up. The entries added
	/// are the same StaticRepairMaterial objects, so changing one changes it for both parts.
	/// </summary>
	public StaticVehiclePart Clone(StaticVehiclePart SVP)
	{
		SVP.VehiclePartName = VehiclePartName;
		SVP.VehiclePartTypeID = VehiclePartTypeID;
		SVP.Repairable = Repairable;
		SVP.NeededSkillToRepair = NeededSkillToRepair;
		SVP.NeededSkillLevelToRepair = NeededSkillLevelToRepair;
		SVP.MinPrice = MinPrice;
		SVP.MaxPrice = MaxPrice;
		SVP.DetachSeconds = DetachSeconds;
		SVP.NeededEnergyToDetachPart = NeededEnergyToDetachPart;
		SVP.NeededEnergyToCollectPart = NeededEnergyToCollectPart;
		SVP.PointsForDetach = PointsForDetach;
		SVP.PointsForSell = PointsForSell;
		SVP.SecondsToPress = SecondsToPress;
		SVP.ScrapMetalOutput = ScrapMetalOutput;
		SVP.canSellOnStockroom = canSellOnStockroom;
		SVP.RepairMaterials.Clear();
		foreach (StaticRepairMaterial repairMaterial in RepairMaterials)
		{
			SVP.RepairMaterials.Add(repairMaterial);
		}
		return SVP;
	}

	/// <summary>
	/// Loads again on every call with no caching. Type 7 gives the folder plus "VehiclePart_7", and
	/// a missing asset yields null.
	/// </summary>
	public Sprite getVehiclePartImage()
	{
		string path = GameSettings.ResourcesFolder_VehicleParts + "VehiclePart_" + VehiclePartTypeID;
		return Resources.Load<Sprite>(path);
	}
}
