using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One vehicle type and the parts it is made of.
/// </summary>
[Serializable]
public class StaticVehicle
{
    public int VehicleTypeID;

    public string VehicleName;

    public List<StaticVehiclePart> VehicleParts = new List<StaticVehiclePart>();

    public Sprite getVehicleImage(int ImageID)
    {
        // Type 3 with image 8 loads "Vehicle_3_8" under the vehicles folder.
        string path = GameSettings.ResourcesFolder_Vehicles + "Vehicle_" + VehicleTypeID + "_" + ImageID;
        return Resources.Load<Sprite>(path);
    }
}
