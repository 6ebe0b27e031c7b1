/*
 * Provides an empty refresh hook for the showroom marketing tab.
 */
using UnityEngine;
using UnityEngine.UI;
public class UI_C_Showroom_Tab_Marketing : MonoBehaviour
{
    public void UpdateMarketinData()
    {

    }
}
