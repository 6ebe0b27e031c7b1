/*
 * Holds a reference to the panel for sending a vehicle to the showroom.
 */
using UnityEngine;
using UnityEngine.UI;
public class UI_C_VehicleOnRampPanel_SendToVehicleShowroom : MonoBehaviour
{
    public GameObject VehicleShowroom_Panel;
}
