using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Staff space upgrade, which has no content yet.
/// </summary>
public class UI_C_Showroom_UpgradeSpace_Staff : MonoBehaviour
{
    public void UpdateUpgradeBar()
    {

    }
}
