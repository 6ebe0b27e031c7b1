using System;

/// <summary>
/// The cost and learning time of one skill level; a Diamond cost above 0 is charged instead of Money.
/// </summary>
[Serializable]
public class SkillLevelData
{
    public int Level;

    public int Diamond;

    public double Money;

    public int Duration;
}
