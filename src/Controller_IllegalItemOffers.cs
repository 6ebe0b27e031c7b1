/*
 * Creates offers for one illegal item the selected company has in stock. Both company events only
 * schedule CheckIllegalItems one second later. When it runs, it queries the stock rows, takes the
 * first whose ItemID matches an illegal static item, and replaces currentIllegalItemOffers with
 * OfferCount new offers. Each offer gets a random avatar and one kind of payment, chosen by its
 * index. If no illegal item is in stock, the previous offers are left as they are.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Buyers for the illegal items the company holds: a short while after InvokeCheckIllegalItems it
/// looks for such an item in stock and makes a few offers for it, for money, energy or another item.
/// </summary>
public class Controller_IllegalItemOffers : JaldeRexSingleton<Controller_IllegalItemOffers>
{
    public List<IllegalItemOffer> currentIllegalItemOffers = new List<IllegalItemOffer>();
    public Sprite[] Avatars;
    public Sprite[] AvatarBackgrounds;
    public string[] AvatarNames = { "Vinnie", "Lola", "Marco", "Dex", "Rosa" };
    /// <summary>
    /// With the default of 3, each kind of payment appears once when exchange items exist.
    /// </summary>
    public int OfferCount = 3;

    #region  - - - EVENTS - - -
    public delegate void IllegalItemOffersAction();
    public static event IllegalItemOffersAction OnShowOfferButtonClicked;
    public void On_ShowOfferButtonClicked()
    {
        if (OnShowOfferButtonClicked != null)
        {
            OnShowOfferButtonClicked();
        }
    }
    #endregion

    /// <summary>
    /// The company's stock is checked once it is loaded and whenever an item count changes.
    /// </summary>
    private void Awake()
    {
        // The events are static, so the handlers are removed in OnDestroy to keep a destroyed
        // controller from being called.
        Company.OnCompanyDataLoaded += Company_OnCompanyDataLoaded;
        Company.OnMiscellaneousItemCountChange += Company_OnMiscellaneousItemCountChange;
    }

    private void OnDestroy()
    {
        Company.OnCompanyDataLoaded -= Company_OnCompanyDataLoaded;
        Company.OnMiscellaneousItemCountChange -= Company_OnMiscellaneousItemCountChange;
    }

    private void Company_OnCompanyDataLoaded(int CompanyID) => InvokeCheckIllegalItems();

    private void Company_OnMiscellaneousItemCountChange(int ItemID, int Count) => InvokeCheckIllegalItems();

    public void InvokeCheckIllegalItems()
    {
        // Invoke looks the method up by its name string, so renaming CheckIllegalItems breaks it;
        // each call schedules its own run.
        Invoke("CheckIllegalItems", 1f);
    }

    private void CheckIllegalItems()
    {
        List<StaticMiscellaneousItem> Items = JaldeRexSingleton<GameController>.Instance.staticData.StaticMiscellaneousItemList;
        SimpleSQL.SimpleDataTable Stock = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT ItemID FROM MiscellaneousItems WHERE CID=? and ItemCount>0", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID);
        // Row order decides which illegal item is chosen; each ItemID is parsed as an int before
        // matching.
        StaticMiscellaneousItem IllegalItem = Stock.rows
            .Select(r => Items.Find(x => x.IllegalItem && x.ItemID == int.Parse(r["ItemID"].ToString())))
            .FirstOrDefault(x => x != null);
        if (IllegalItem == null)
        {
            return;
        }

        List<StaticMiscellaneousItem> ExchangeItems = Items.Where(x => x.IsSellable && !x.IllegalItem).ToList();
        currentIllegalItemOffers = new List<IllegalItemOffer>();
        for (int i = 0; i < OfferCount; i++)
        {
            IllegalItemOffer Offer = new IllegalItemOffer
            {
                IllegalItemID = IllegalItem.ItemID,
                AvatarName = AvatarNames[Random.Range(0, AvatarNames.Length)],
                AvatarBGID = Random.Range(0, AvatarBackgrounds.Length),
                AvatarID = Random.Range(0, Avatars.Length),
            };
            // The offers take turns: money, energy, then another item where one can be given.
            if (i % 3 == 2 && ExchangeItems.Count > 0)
            {
                Offer.Offer_ExchangeItemID = ExchangeItems[Random.Range(0, ExchangeItems.Count)].ItemID;
                // The integer Random.Range excludes its upper bound, giving 1 to 3 items; the
                // energy range below likewise gives 5 to 20.
                Offer.Offer_ExchangeItemCount = Random.Range(1, 4);
            }
            else if (i % 3 == 1)
            {
                Offer.Offer_Energy = Random.Range(5, 21);
            }
            else
            {
                // The float range lies between the item's min and max sell price and is rounded to
                // a whole amount.
                Offer.Offer_Money = System.Math.Round(Random.Range((float)IllegalItem.SellPrice_Min, (float)IllegalItem.SellPrice_Max));
            }
            currentIllegalItemOffers.Add(Offer);
        }
    }
}
