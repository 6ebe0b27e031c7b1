/*
 * Shows the selected company's used showroom spaces against retail capacity, and the price of the
 * next step, six more spaces. UpdateUpgradeBar reads the counts, stores NextRetailSpace and
 * rebinds the upgrade button. UpgradeShowroomRetailSpace charges that stored step, writes it and
 * refreshes the bar.
 */
using UnityEngine;
using UnityEngine.UI;
public class UI_C_Showroom_UpgradeSpace_Retail : MonoBehaviour
{
    public Text txt_SpaceValue, txt_UpgradePrice;

    public Button btn_Upgrade;

    int VehicleCount = 0;
    int RetailSpace = 0;
    /// <summary>
    /// Used as is when UpdateUpgradeBar finds no row; otherwise it becomes current space plus 6.
    /// </summary>
    int NextRetailSpace = 6;

    public void UpdateUpgradeBar( )
    {
        SimpleSQL.SimpleDataTable dataTable = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT RetailSpace,count(VSS.VID) as VehicleCount FROM VehicleShowroom as VS Left Join VehicleShowroomSlot as VSS ON VS.VSID=VSS.VSID WHERE  VS.CID =?",
         JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID );
        if ( dataTable.rows.Count > 0 )
        {
            VehicleCount = int.Parse(dataTable.rows[ 0 ][ "VehicleCount" ].ToString());
            RetailSpace = int.Parse(dataTable.rows[ 0 ][ "RetailSpace" ].ToString());
            txt_SpaceValue.text = VehicleCount + " / " + RetailSpace;
            // For example, RetailSpace 12 makes 18 the next size, and that size is priced.
            NextRetailSpace = RetailSpace + 6;
            double NextRetailPrice = GameSettings.GetShowroomUpgradePrice(NextRetailSpace);
            txt_UpgradePrice.text = "$ " + NextRetailPrice.ToString( "N2" );
        }

        btn_Upgrade.onClick.RemoveAllListeners();
        btn_Upgrade.onClick.AddListener( UpgradeShowroomRetailSpace);

    }


    public void UpgradeShowroomRetailSpace()
    {

        double NextRetailPrice = GameSettings.GetShowroomUpgradePrice(NextRetailSpace);
        // When RemoveMoney returns false, nothing is written and the bar keeps its values.
        if ( JaldeRexSingleton<GameController>.Instance.SelectedCompany.RemoveMoney( NextRetailPrice, "Upgrade Showroom (" + NextRetailSpace + ") " ) )
        {
            //ENOUGH BALANCE, UPDATE DATABASE
            int Result = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE VehicleShowroom SET RetailSpace=? WHERE CID=?",
                   NextRetailSpace,
                 JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID );

            // A result of -1 is treated as failure, and the bar is refreshed only on other
            // results.
            if ( Result != -1 )
            {
                UpdateUpgradeBar();
            }

        }
    }
}
