using System;

/// <summary>
/// One buyer's offer for an illegal item: another item, energy or money.
/// </summary>
[Serializable]
public class IllegalItemOffer
{
    public int IllegalItemID;

    public string AvatarName;

    public int AvatarBGID;

    public int AvatarID;

    public int Offer_ExchangeItemID;

    public int Offer_ExchangeItemCount;

    public int Offer_Energy;

    public double Offer_Money;
}
