/*
 * Shows a window of offers for one illegal item and carries out the offer the player accepts. A
 * static event from Controller_IllegalItemOffers triggers the window: it rebuilds one avatar box
 * per offer from that controller's currentIllegalItemOffers, then opens. Each box's accept button
 * takes one of the item from the company's MiscellaneousItems row, grants the offered reward and
 * closes the window after a second. Closing resets the controller's offer list to empty and asks
 * it to check for illegal items again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using I2.Loc;
using UnityEngine.SceneManagement;
using SimpleSQL;
using System.Linq;

public class WC_ShowIllegalItemOffers : WindowController
{
    [Header("------------------------------------------------")]
    public Transform AvatarBoxContainer;
    public GameObject prefab_OfferAvatarBox;
    public Sprite Icon_Energy;
    public Sprite Icon_Money;
    public Image Icon_IllegalItem;
    public Text txt_IllegalItemCount;
    public Text txt_IllegalItemName;

    public override void Awake()
    {
        // The handler is added in Awake and removed in OnDestroy.
        Controller_IllegalItemOffers.OnShowOfferButtonClicked += Controller_IllegalItemOffers_OnShowOfferButtonClicked;
        base.Awake();
    }

    /// <summary>
    /// The event is static, so without this unsubscription it would keep calling into this
    /// destroyed window.
    /// </summary>
    private void OnDestroy()
    {
        Controller_IllegalItemOffers.OnShowOfferButtonClicked -= Controller_IllegalItemOffers_OnShowOfferButtonClicked;
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        // The list is replaced with an empty one, not null, so the controller still has a list to
        // work with after AcceptOffer has set it to null.
        JaldeRexSingleton<Controller_IllegalItemOffers>.Instance.currentIllegalItemOffers = new List<IllegalItemOffer>();
        JaldeRexSingleton<Controller_IllegalItemOffers>.Instance.InvokeCheckIllegalItems();
    }

    private void Controller_IllegalItemOffers_OnShowOfferButtonClicked()
    {
        // The boxes are rebuilt before the window is shown, so it never opens with the previous
        // offers.
        UpdateVisualData();
        OpenWindow();
    }

    /// <summary>
    /// Requires at least one current offer: the header item comes from the first offer, and the
    /// count shown is always "1".
    /// </summary>
    private void UpdateVisualData()
    {
        StaticMiscellaneousItem IllegalItem = JaldeRexSingleton<GameController>.Instance.staticData.StaticMiscellaneousItemList.First(x => x.ItemID == JaldeRexSingleton<Controller_IllegalItemOffers>.Instance.currentIllegalItemOffers[0].IllegalItemID);
        Icon_IllegalItem.sprite = IllegalItem.ItemImage;
        txt_IllegalItemCount.text = "1";
        txt_IllegalItemName.text = IllegalItem.GetLocalisedItemName();

        // Unity's Destroy is deferred to the end of the frame, so removing children while looping
        // over the container is fine here.
        foreach (Transform child in AvatarBoxContainer)
        {
            Destroy(child.gameObject);
        }

        foreach (IllegalItemOffer IIOffer in JaldeRexSingleton<Controller_IllegalItemOffers>.Instance.currentIllegalItemOffers)
        {
            GameObject g = Instantiate(prefab_OfferAvatarBox, AvatarBoxContainer);
            g.transform.Find("txt_AvatarName").GetComponent<Text>().text = IIOffer.AvatarName;
            // AvatarBGID and AvatarID are used as indexes into the controller's sprite arrays and
            // must be in range.
            g.transform.Find("Avatar_BG").GetComponent<Image>().sprite = JaldeRexSingleton<Controller_IllegalItemOffers>.Instance.AvatarBackgrounds[IIOffer.AvatarBGID];
            g.transform.Find("Avatar_BG/Avatar").GetComponent<Image>().sprite = JaldeRexSingleton<Controller_IllegalItemOffers>.Instance.Avatars[IIOffer.AvatarID];

            // Offer type is chosen in this order: an exchange item needs both ID and count
            // non-zero, otherwise energy if positive, otherwise money. For example, exchange ID 5
            // with count 0 and energy 10 shows as energy.
            if (IIOffer.Offer_ExchangeItemID != 0 && IIOffer.Offer_ExchangeItemCount != 0)
            {
                //Exchange Item Offer

                StaticMiscellaneousItem MiscItem = JaldeRexSingleton<GameController>.Instance.staticData.StaticMiscellaneousItemList.First(x => x.ItemID == IIOffer.Offer_ExchangeItemID);
                if (MiscItem != null)
                {
                    g.transform.Find("Icon_OfferItem").GetComponent<Image>().sprite = MiscItem.ItemImage;
                    g.transform.Find("Icon_OfferItem").GetComponent<Image>().color = Color.white;
                    g.transform.Find("txt_OfferType").GetComponent<Text>().text = MiscItem.GetLocalisedItemName();
                    g.transform.Find("txt_OfferValue").GetComponent<Text>().text = IIOffer.Offer_ExchangeItemCount.ToString("N0");
                }
            }
            else if (IIOffer.Offer_Energy > 0)
            {
                //Energy

                g.transform.Find("Icon_OfferItem").GetComponent<Image>().sprite = Icon_Energy;
                g.transform.Find("Icon_OfferItem").GetComponent<Image>().color = Color.white;
                g.transform.Find("txt_OfferType").GetComponent<Text>().text = LocalizationManager.GetTranslation("Energy");
                g.transform.Find("txt_OfferValue").GetComponent<Text>().text = IIOffer.Offer_Energy.ToString("N0");
            }
            else
            {
                //Money

                g.transform.Find("Icon_OfferItem").GetComponent<Image>().sprite = Icon_Money;
                // Only the money icon is tinted green.
                g.transform.Find("Icon_OfferItem").GetComponent<Image>().color = Color.green;
                g.transform.Find("txt_OfferType").GetComponent<Text>().text = LocalizationManager.GetTranslation("Money");
                // N0 adds group separators and no decimals, e.g. 1500 shows as "$ 1,500" in a
                // culture that groups with commas.
                g.transform.Find("txt_OfferValue").GetComponent<Text>().text = "$ " + IIOffer.Offer_Money.ToString("N0");
            }

            // Each loop pass has its own IIOffer, so every button's lambda holds the offer of its
            // own box.
            g.transform.Find("btn_AcceptOffer").GetComponent<Button>().onClick.AddListener(() => AcceptOffer(IIOffer));
            g.transform.Find("btn_Negotiation").GetComponent<Button>().onClick.AddListener(() => StartNegotiation(IIOffer));
        }
    }

    /// <summary>
    /// Only disables every box's accept and negotiation buttons.
    /// </summary>
    private void StartNegotiation(IllegalItemOffer AcceptedOffer)
    {
        foreach (Transform child in AvatarBoxContainer)
        {
            child.Find("btn_AcceptOffer").GetComponent<Button>().interactable = false;
            child.Find("btn_Negotiation").GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// All buttons are disabled first, so only one offer can be accepted.
    /// </summary>
    private void AcceptOffer(IllegalItemOffer AcceptedOffer)
    {
        foreach (Transform child in AvatarBoxContainer)
        {
            child.Find("btn_AcceptOffer").GetComponent<Button>().interactable = false;
            child.Find("btn_Negotiation").GetComponent<Button>().interactable = false;
        }

        //Remove the illegal item
        SimpleDataTable dt = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM MiscellaneousItems WHERE CID=? and ItemID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, AcceptedOffer.IllegalItemID);
        if (dt.rows.Count > 0)
        {
            // Values are read as strings and parsed, so ItemCount may be fractional.
            int MiscID = int.Parse(dt.rows[0]["ID"].ToString());
            float ItemCount = float.Parse(dt.rows[0]["ItemCount"].ToString());
            ItemCount--;

            // From a count of 3 the row is set to 2 and the company is told the new count 2. From
            // a count of 0 the result is -1: nothing is written, no reward is granted and the
            // window closes.
            if (ItemCount >= 0)
            {
                int db_result = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE MiscellaneousItems SET ItemCount=? WHERE ID=?", ItemCount, MiscID);
                // The company is told of the new count only when Execute does not return -1.
                if (db_result != -1)
                {
                    JaldeRexSingleton<GameController>.Instance.SelectedCompany.On_MiscellaneousItemCountChange(AcceptedOffer.IllegalItemID, (int)ItemCount);
                }
            }
            else
            {
                //Close this window because we have no illegal item left
                Invoke("CloseWindow", 1f);
                return;
            }
        }

        // When no row matches, the count step above is skipped and the reward below is still
        // granted.
        StaticMiscellaneousItem IllegalItem = JaldeRexSingleton<GameController>.Instance.staticData.StaticMiscellaneousItemList.First(x => x.ItemID == AcceptedOffer.IllegalItemID);
        if (AcceptedOffer.Offer_ExchangeItemID != 0 && AcceptedOffer.Offer_ExchangeItemCount != 0)
        {
            JaldeRexSingleton<GameController>.Instance.SelectedCompany.InsertMiscellaneousItem(AcceptedOffer.Offer_ExchangeItemID, AcceptedOffer.Offer_ExchangeItemCount, true);
        }
        else
        {
            //We have no ExchangeItem - so it must be energy or money

            if (AcceptedOffer.Offer_Energy > 0)
            {
                JaldeRexSingleton<GameController>.Instance.SelectedCompany.AddEnergy(AcceptedOffer.Offer_Energy, false);
            }
            else
            {
                // The reason passed with the money is "AcceptedOffer_" followed by the illegal
                // item's ItemName.
                JaldeRexSingleton<GameController>.Instance.SelectedCompany.AddMoney(AcceptedOffer.Offer_Money, "AcceptedOffer_" + IllegalItem.ItemName);
            }
        }

        JaldeRexSingleton<SoundController>.Instance.PlaySound_Collect_MiscellaneousItem();
        // The offer list is null until CloseWindow runs a second later and replaces it with an
        // empty list.
        JaldeRexSingleton<Controller_IllegalItemOffers>.Instance.currentIllegalItemOffers = null;
        // Invoke runs the override by name, so the list reset and the illegal item check happen
        // after the one-second delay.
        Invoke("CloseWindow", 1f);
    }
}
