/*
 * Shows one material that a diagnostic result needs for repair, with its image, count label and a
 * submitted icon. AddMaterial loads the result row by database id and caches the material, counts
 * and part id. It also binds a button that opens the recycling factory with this material
 * selected, then calls UpdateMaterialData. UpdateMaterialData re-reads the counts and sets the
 * label, its colour and the Repaired and Repairable flags. AddMaterial must run first, because
 * UpdateMaterialData queries by the DiagResultDBID it stores.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class UI_C_RepairingMaterialBox : MonoBehaviour
{
 public StaticMiscellaneousItem MaterialData;
 public Image MaterialImage;
 public Image Icon_MaterialSubmited;
 public Text txt_NeededMaterialCount;
 public Button MaterialButton;

 public int NeedCount = 0;
 public int SubmitCount = 0;
 public int NeededEnergyToRepair= 0;
 public int DiagResultDBID = 0;
 public int VPDBID = 0;

 public bool Repaired = false;
 public bool Repairable = false;
 public void AddMaterial(int DRDBID)
 {
  // The LEFT JOIN keeps the result row even when no MiscellaneousItems row matches MaterialID;
  // ItemCount is then null.
  SimpleSQL.SimpleDataTable dataTable = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT VPID,MaterialID,NeedCount,SubmitCount,ItemCount FROM DiagnosticResults as DR Left JOIN MiscellaneousItems as MI ON DR.MaterialID = MI.ItemID  " +
   "WHERE DR.ID=?",
   DRDBID );

  // When no row matches, every field keeps its previous value and nothing is bound.
  if ( dataTable.rows.Count > 0 )
  {
   DiagResultDBID = DRDBID;
   int MaterialID = int.Parse(dataTable.rows[ 0 ][ "MaterialID" ].ToString() );
   NeedCount = int.Parse(dataTable.rows[ 0 ][ "NeedCount" ].ToString() );
   SubmitCount = int.Parse(dataTable.rows[ 0 ][ "SubmitCount" ].ToString() );
   VPDBID = int.Parse(dataTable.rows[ 0 ][ "VPID" ].ToString() );
   // First() throws if no static item has this MaterialID.
   MaterialData = JaldeRexSingleton<GameController>.Instance.staticData.StaticMiscellaneousItemList.Where( m => m.ItemID == MaterialID ).First();
   name = "NeededMaterialID_" + MaterialID;
   MaterialImage.sprite = MaterialData.ItemImage;

   // Clearing first means a reused box has one click handler, not one per AddMaterial call.
   MaterialButton.onClick.RemoveAllListeners();
   MaterialButton.onClick.AddListener( () => {
    JaldeRexSingleton<RecyclingFactoryController>.Instance.On_RecyclingFactoryClicked();
    JaldeRexSingleton<RecyclingFactoryController>.Instance.SelectMiscellaneousItem( MaterialData );
   } );

   Icon_MaterialSubmited.gameObject.SetActive( false );
   // This is the energy for all needed units: NeedCount 3 times a per-item NeededEnergyToRepair of
   // 5 gives 15.
   NeededEnergyToRepair = NeedCount * MaterialData.NeededEnergyToRepair;

   UpdateMaterialData();
  }
 }
 public void UpdateMaterialData()
 {
  SimpleSQL.SimpleDataTable dataTable = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT NeedCount,SubmitCount,ItemCount FROM DiagnosticResults as DR Left JOIN MiscellaneousItems as MI ON DR.MaterialID = MI.ItemID  " +
   "WHERE DR.ID=?",
   DiagResultDBID );
  // ItemCount stays 0 when no row is found or the joined cell is null, so the label reads "0 / N"
  // in red.
  float ItemCount = 0;
  if ( dataTable.rows.Count > 0 )
  {
   NeedCount = int.Parse(dataTable.rows[ 0 ][ "NeedCount" ].ToString() );
   SubmitCount = int.Parse(dataTable.rows[ 0 ][ "SubmitCount" ].ToString() );
   if ( dataTable.rows[ 0 ][ "ItemCount" ] != System.DBNull.Value && dataTable.rows[ 0 ][ "ItemCount" ] != null )
   {
    ItemCount = float.Parse(dataTable.rows[ 0 ][ "ItemCount" ].ToString() );
   }
  }

  // Once the submitted amount covers the need, only the need is shown. Repairable is not touched
  // in this branch.
  if ( SubmitCount >= NeedCount )
  {
   txt_NeededMaterialCount.text = NeedCount.ToString( "N0" );
   txt_NeededMaterialCount.color = Color.cyan;
   Icon_MaterialSubmited.gameObject.SetActive( true );
   Repaired = true;
  } else
  {
   Icon_MaterialSubmited.gameObject.SetActive( false );
   txt_NeededMaterialCount.text = ItemCount + " / " + NeedCount;

   // This compares the held ItemCount with the full NeedCount, not with what is still missing.
   // Held 2 of 5 gives "2 / 5" in red and Repairable false; held 5 gives green and Repairable
   // true.
   if ( NeedCount > ItemCount )
   {
    txt_NeededMaterialCount.color = Color.red;
    Repairable = false;
   } else
   {
    txt_NeededMaterialCount.color = Color.green;
    Repairable = true;
   }

   Repaired = false;
  }
 }
}
