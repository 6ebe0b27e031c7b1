/*
 * Serializable diagnostic scanner definition: use and learn costs, durations, price tiers and
 * required skills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StaticDiagnosticScanner
{
	public int Diagnostic_Cost_Energy = 30;

	public int Diagnostic_Duration = 60;

	public string DiagnosticScannerName;

	public int DiagnosticScannerID;

	public Sprite DiagnosticScannerImage;

	/// <summary>
	/// Both lists start empty, so new instances never hold a null list.
	/// </summary>
	public List<DiagnosticScannerPrice> DiagnosticScannerPriceList = new List<DiagnosticScannerPrice>();

	public List<NeededSkill> NeededSkillList = new List<NeededSkill>();

	public int Learn_Cost_Diamond;

	public double Learn_Cost_Money;

	public int Learn_Duration = 60;
}
