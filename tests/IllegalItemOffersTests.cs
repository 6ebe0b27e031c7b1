/*
 * Tests the illegal-item offer window: a controller builds offers for a held illegal item, and the
 * window shows one avatar box per offer and pays out the one that is accepted. Start builds both
 * objects from bare Unity parts, the window using a hand-made box prefab whose child names the
 * tests later look up. The Box, Img, Shown and Btn helpers read the window's AvatarBoxContainer
 * children in offer order. Show swaps in a fixed offer list, so each assertion does not depend on
 * the random offers. Count reads the stored item count straight from the database.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class IllegalItemOffersTests
{
    Controller_IllegalItemOffers controller;
    WC_ShowIllegalItemOffers w;

    // The controller with its sprites; the window with its offer box prefab.
    void Start()
    {
        Scene.Start();
        // Two avatars and two backgrounds are enough, because the test only checks that each box
        // shows the sprites indexed by its offer's AvatarID and AvatarBGID.
        controller = Scene.Build<Controller_IllegalItemOffers>("Controller_IllegalItemOffers", null, x =>
            (x.Avatars, x.AvatarBackgrounds) = (new[] { new Sprite(), new Sprite() }, new[] { new Sprite(), new Sprite() }));
        GameObject box = Scene.Object("OfferAvatarBox");
        // Avatar is nested under Avatar_BG, which is why Img looks it up by the path
        // "Avatar_BG/Avatar".
        Scene.Ui<Image>("Avatar", Scene.Ui<Image>("Avatar_BG", box.transform).transform);
        Scene.Ui<Image>("Icon_OfferItem", box.transform);
        foreach (string n in new[] { "txt_AvatarName", "txt_OfferType", "txt_OfferValue" }) Scene.Ui<Text>(n, box.transform);
        foreach (string n in new[] { "btn_AcceptOffer", "btn_Negotiation" }) Scene.Button(n, box.transform);
        GameObject c = Scene.Object("Container");
        // The container starts hidden, so a visible container in an assertion shows that the
        // window opened it.
        c.SetActive(false);
        w = Scene.Build<WC_ShowIllegalItemOffers>("WC_ShowIllegalItemOffers", null, x =>
        {
            (x.Container, x.AvatarBoxContainer, x.prefab_OfferAvatarBox) = (c, Scene.Object("AvatarBoxContainer", c.transform).transform, box);
            (x.Icon_Energy, x.Icon_Money) = (new Sprite { name = "Energy" }, new Sprite { name = "Money" });
            x.Icon_IllegalItem = Scene.Ui<Image>("Icon_IllegalItem", c.transform);
            (x.txt_IllegalItemCount, x.txt_IllegalItemName) = (Scene.Ui<Text>("txt_IllegalItemCount", c.transform), Scene.Ui<Text>("txt_IllegalItemName", c.transform));
        });
    }

    Transform Box(int i) => w.AvatarBoxContainer.GetChild(i);
    Image Img(int i, string path = "Icon_OfferItem") => Box(i).Find(path).GetComponent<Image>();
    (string, string, string) Shown(int i) => (Scene.Text(Box(i), "txt_OfferType"), Scene.Text(Box(i), "txt_OfferValue"), Img(i).sprite.name);
    Button Btn(int i, string name = "btn_AcceptOffer") => Box(i).Find(name).GetComponent<Button>();
    string Count(int item) => Scene.Value("SELECT ItemCount AS v FROM MiscellaneousItems WHERE ItemID=?", item);

    // A step flushes the old boxes' destroys.
    void Show(bool accept, params IllegalItemOffer[] offers)
    {
        // Replacing the list before the click makes the window build boxes from these offers
        // rather than from generated ones.
        controller.currentIllegalItemOffers = offers.ToList();
        controller.On_ShowOfferButtonClicked();
        Engine.Step(0.02f);
        if (accept) Btn(0).onClick.Invoke();
    }

    /// <summary>
    /// Every offer sells item 5, and an item offer always pays 3 pieces, so the counts in the
    /// asserts follow from one accept per Show.
    /// </summary>
    static IllegalItemOffer Offer(int item = 0, int energy = 0, double money = 0) =>
        new() { IllegalItemID = 5, Offer_ExchangeItemID = item, Offer_ExchangeItemCount = 3, Offer_Energy = energy, Offer_Money = money };

    [Fact]
    public void OffersForTheHeldIllegalItemShowAndAcceptPaysAndRebuilds()
    {
        Start();
        int changed = 0;
        // The handler packs id * 10 + count into one int, so a single number records both values
        // from the last event. Scene.Start cleared static delegates, so this is the only handler.
        Company.OnMiscellaneousItemCountChange += (id, count) => changed = id * 10 + count;
        // Items 5 and 6 are the illegal ones in Scene.Data, and 5 is "Stolen Watch".
        Scene.Company.InsertMiscellaneousItem(5, 2, false);
        // Eleven frames of 0.1 s let the controller fill currentIllegalItemOffers; the test then
        // works from that list, which it expects to hold three offers.
        Scene.Frames(11);
        List<IllegalItemOffer> offers = controller.currentIllegalItemOffers;
        controller.On_ShowOfferButtonClicked();

        Assert.Equal(("Stolen Watch", "1", "Item_5", true), (w.txt_IllegalItemName.text, w.txt_IllegalItemCount.text, w.Icon_IllegalItem.sprite.name, w.Container.activeSelf));
        for (int i = 0; i < 3; i++)
        {
            IllegalItemOffer o = offers[i];
            Assert.Equal((o.AvatarName, controller.AvatarBackgrounds[o.AvatarBGID], controller.Avatars[o.AvatarID]), (Scene.Text(Box(i), "txt_AvatarName"), Img(i, "Avatar_BG").sprite, Img(i, "Avatar_BG/Avatar").sprite));
        }
        // The money offer lies inside item 5's SellPrice_Min and SellPrice_Max, 100 to 200.
        Assert.InRange(offers[0].Offer_Money, 100, 200);
        Assert.Equal(("Money", "$ " + offers[0].Offer_Money.ToString("N0"), "Money"), Shown(0));
        Assert.Equal(("Energy", offers[1].Offer_Energy.ToString(), "Energy"), Shown(1));
        // The exchange item ID is 1-based, so it is shifted by one to index
        // StaticMiscellaneousItemList; the item offered in exchange must not be illegal itself.
        StaticMiscellaneousItem item = Scene.Data().StaticMiscellaneousItemList[offers[2].Offer_ExchangeItemID - 1];
        Assert.False(item.IllegalItem);
        Assert.Equal((item.ItemName, offers[2].Offer_ExchangeItemCount.ToString(), item.ItemImage.name), Shown(2));

        Btn(0).onClick.Invoke();
        // The offer's money is added to the starting 5000, and item 5 ends at "1"; 51 decodes as
        // item 5 with count 1.
        Assert.Equal((5000 + offers[0].Offer_Money, "1", 51), (Scene.Company.Money, Count(5), changed));
        Assert.Equal("Collect_MiscellaneousItem", MasterAudio.PlayedSounds.Single());
        // After 25 frames (2.5 s) the window has closed and the controller has built a new list of
        // three offers, a different list object from the one read before.
        Scene.Frames(25);
        Assert.False(w.Container.activeSelf);
        Assert.Equal(3, controller.currentIllegalItemOffers.Count);
        Assert.NotSame(offers, controller.currentIllegalItemOffers);

        Scene.DestroyedStaysClosed(w, controller.On_ShowOfferButtonClicked);
    }

    [Fact]
    public void NegotiationLocksAllAcceptPaysEnergyOrItemNothingAtZeroAndNoItemNoOffers()
    {
        Start();
        // The company holds a full shop's worth of item 5, so accepts below take from a large
        // stock.
        Scene.Company.InsertMiscellaneousItem(5, GameSettings.MiscellaneousItemShopCapacity, false);
        Show(false, Offer(energy: 10), Offer(item: 2));
        // Negotiating on the first box disables both buttons in every box, not only in the one
        // that was clicked.
        Btn(0, "btn_Negotiation").onClick.Invoke();
        Assert.All(new[] { 0, 1 }, i => Assert.Equal((false, false), (Btn(i).interactable, Btn(i, "btn_Negotiation").interactable)));

        Show(true, Offer(energy: 10));
        // The energy offer adds 10 to the starting 50, and one item 5 is spent.
        Assert.Equal((60, "99"), (Scene.Company.Energy, Count(5)));
        Show(true, Offer(item: 2));
        // The item offer gives item 2 its 3 pieces and spends one more item 5.
        Assert.Equal(("3", "98"), (Count(2), Count(5)));
        // With no item 5 left, an accept pays nothing: money stays at 5000 and the count stays at
        // 0.
        Scene.Db.Execute("UPDATE MiscellaneousItems SET ItemCount=0 WHERE ItemID=5");
        Show(true, Offer(money: 150));
        Assert.Equal((5000.0, "0"), (Scene.Company.Money, Count(5)));

        Scene.Frames(25);
        Assert.False(w.Container.activeSelf);
        // With no item held, the controller builds no new offers.
        Assert.Empty(controller.currentIllegalItemOffers);
    }
}
