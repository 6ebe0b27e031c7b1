/*
 * Serializable entry naming a needed miscellaneous item ID with a count range.
 */
using System;
[Serializable]
public class StaticRepairMaterial
{
	public int NeededMiscellaneousItemID;

	public int NeedCount_Min;

	public int NeedCount_Max;
}
