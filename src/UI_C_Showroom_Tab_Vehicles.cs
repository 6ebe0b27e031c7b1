/*
 * Rebuilds the selected company's showroom vehicle list. It destroys the existing rows and queries
 * each showroom vehicle with its sale fields. For each result row it instantiates a sell bar and
 * fills it with static vehicle data, price and sell timers. When ShowroomController has a sell
 * worker for that vehicle, the worker is attached to the bar.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class UI_C_Showroom_Tab_Vehicles : MonoBehaviour
{
    public GameObject prefab_VehicleSellBar;
    public Transform VehicleList_Container;

    public void UpdateVehicleList()
    {
        foreach ( Transform child in VehicleList_Container )
        {
            // Destroy takes effect at the end of the frame, so the old rows stay in the container
            // while this frame's new rows are added.
            Destroy( child.gameObject );
        }

        // Grouping by V.VID yields one row per vehicle and sums its part prices. The WHERE on
        // V.CID drops slots whose vehicle row is missing or belongs to another company.
        SimpleSQL.SimpleDataTable dataTable = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT V.VID, VehicleTypeID, VehicleColorID, VSSID, SellPrice, SecondsToSell, SecondsToSellLeft, SUM(VehiclePartPrice) as VehiclePrice " +
      "FROM VehicleShowroomSlot as VSS " +
      "Left Join Vehicles as V ON VSS.VID = V.VID " +
      "Left Join VehicleParts as VP ON VSS.VID = VP.VID " +
      "WHERE V.CID = ? group by V.VID",
         JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID );


        for ( int i = 0, count = dataTable.rows.Count; i < count; i++ )
        {
            // The prefab must carry a UI_C_VehicleSellBar component, which is fetched right after
            // it is parented under the container.
            GameObject go = Instantiate(prefab_VehicleSellBar, VehicleList_Container);
            UI_C_VehicleSellBar uI_VehicleSellBar = go.GetComponent<UI_C_VehicleSellBar>();

            int VID = int.Parse(dataTable.rows[ i ][ "VID" ].ToString());
            int VehicleTypeID = int.Parse(dataTable.rows[ i ][ "VehicleTypeID" ].ToString());
            int VehicleColorID = int.Parse(dataTable.rows[ i ][ "VehicleColorID" ].ToString());

            float Price = 0f;
            // Each sale field defaults to 0 when its cell is null.
            if ( dataTable.rows[ i ][ "SellPrice" ] != null )
            {
                Price = float.Parse(dataTable.rows[ i ][ "SellPrice" ].ToString());
            }
            float SecondsToSell = 0f;
            if ( dataTable.rows[ i ][ "SecondsToSell" ] != null )
            {
                SecondsToSell = float.Parse(dataTable.rows[ i ][ "SecondsToSell" ].ToString());
            }
            float SecondsToSellLeft = 0f;
            if ( dataTable.rows[ i ][ "SecondsToSellLeft" ] != null )
            {
                SecondsToSellLeft = float.Parse(dataTable.rows[ i ][ "SecondsToSellLeft" ].ToString());
            }

            int PublicListingCount = 0;
            string PublicListingName = string.Empty;
            StaticVehicle SV = JaldeRexSingleton<GameController>.Instance.getStaticVehicleData( VehicleTypeID );
            uI_VehicleSellBar.setVehicleSellBar( VID, VehicleColorID, SV, Price, SecondsToSell, SecondsToSellLeft, PublicListingCount, PublicListingName );

            // Finds the first sell worker assigned to this vehicle; null means none, and the bar
            // gets no worker.
            ShowroomSellWorker SW = JaldeRexSingleton<ShowroomController>.Instance.SellWorkers.Where( x => x.VehicleID == VID ).FirstOrDefault();
            if ( SW != null )
            {
                uI_VehicleSellBar.addShowroomSellWorker( SW );
            }

        }
    }

}
