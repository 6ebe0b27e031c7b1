/*
 * Serializable skill definition holding per-level data, scanner price tiers and prerequisite
 * skills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StaticSkill
{
	public string SkillName;

	public int SkillID;

	public int SkillCategoryID;

	public Sprite SkillImage;

	/// <summary>
	/// All three lists start empty rather than null.
	/// </summary>
	public List<SkillLevelData> skillLevelDataList = new List<SkillLevelData>();

	public List<DiagnosticScannerPrice> diagnosticScannerPriceList = new List<DiagnosticScannerPrice>();

	public List<NeededSkill> NeededSkillList = new List<NeededSkill>();
}
