/*
 * Provides an empty refresh hook for the showroom staff tab.
 */
using UnityEngine;
using UnityEngine.UI;
public class UI_C_Showroom_Tab_Staff : MonoBehaviour
{
 public void UpdateStaffList()
 {

 }
}
