/*
 * Holds references to the repair panel, its scroll list and the part-row prefab.
 */
using UnityEngine;
using UnityEngine.UI;
public class UI_C_VehicleOnRampPanel_Repair : MonoBehaviour
{
 public GameObject Repair_Panel;

 public GameObject Repair_ScrollView;
 public Transform Repair_ScrollView_Content;
 public GameObject prefab_RepairBar_VehiclePart;
}
