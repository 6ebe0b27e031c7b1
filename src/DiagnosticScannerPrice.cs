/*
 * Serializable price tier pairing a use count with money and diamond costs.
 */
using System;
[Serializable]
public class DiagnosticScannerPrice
{
	public int UseCount;

	public double PriceMoney;

	public double PriceDiamonds;
}
