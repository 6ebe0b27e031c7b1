using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One car in the showroom list: its name, image, price and time to sell, and the seconds left of
/// the worker selling it.
/// </summary>
public class UI_C_VehicleSellBar : MonoBehaviour
{
    public Text txt_VehicleName;
    public Image img_Vehicle;
    public Text txt_SellPrice;
    public Text txt_SecondsToSell;
    public Text txt_SecondsToSellLeft;

    public int VehicleID;
    public ShowroomSellWorker SellWorker;

    public void setVehicleSellBar(int VID, int VehicleColorID, StaticVehicle SV, float Price, float SecondsToSell, float SecondsToSellLeft, int PublicListingCount, string PublicListingName)
    {
        VehicleID = VID;
        txt_VehicleName.text = SV.VehicleName;
        img_Vehicle.sprite = SV.getVehicleImage(VehicleColorID);
        txt_SellPrice.text = "$ " + Price.ToString("N2");
        txt_SecondsToSell.text = GameSettings.getFormattedSeconds((int)SecondsToSell);
        txt_SecondsToSellLeft.text = GameSettings.getFormattedSeconds((int)SecondsToSellLeft);
    }

    public void addShowroomSellWorker(ShowroomSellWorker SW)
    {
        SellWorker = SW;
        txt_SecondsToSellLeft.text = GameSettings.getFormattedSeconds((int)SW.SecondsToSellLeft);
    }
}
