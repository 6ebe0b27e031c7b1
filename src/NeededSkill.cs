using System;

/// <summary>
/// A prerequisite: the skill (or tool) that must be owned, at this level or higher.
/// </summary>
[Serializable]
public class NeededSkill
{
    public int NeededSkillID;

    public int NeededSkillLevel;
}
