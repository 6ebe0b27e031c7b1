using System;
using System.Collections.Generic;

/// <summary>
/// The game's fixed data, filled in the inspector: items, diagnostic tools, skills and vehicles.
/// </summary>
[Serializable]
public class StaticData
{
    public List<StaticMiscellaneousItem> StaticMiscellaneousItemList = new List<StaticMiscellaneousItem>();

    public List<StaticDiagnosticScanner> StaticDiagnosticScannerList = new List<StaticDiagnosticScanner>();

    public List<StaticSkill> StaticSkillList = new List<StaticSkill>();

    public List<StaticVehicle> StaticVehicleList = new List<StaticVehicle>();
}
