/*
 * Serializable miscellaneous item definition whose display name is localised through a term built
 * from its ID.
 */
using System;
using I2.Loc;
using UnityEngine;

[Serializable]
public class StaticMiscellaneousItem
{
	public string ItemName;

	public int ItemID;

	public Sprite ItemImage;

	public int CategoryID = 1;

	public int MinimumLevel = 2;

	public double SellPrice_Min = 1.0;

	public double SellPrice_Max = 10.0;

	public int Points_ItemSell = 1;

	public int NeededEnergyToRepair = 1;

	public int MaxCountToFind = 1;

	public bool CanFindInCars;

	public bool IsSellable = true;

	public bool IllegalItem;

	public bool IsCraftable;

	public CraftingRecipe craftingRecipe;

	/// <summary>
	/// The term comes from ItemID, not ItemName, so ItemID 12 looks up "MiscellaneousItem_12".
	/// </summary>
	public string GetLocalisedItemName()
	{
		return LocalizationManager.GetTranslation("MiscellaneousItem_" + ItemID, true);
	}
}
