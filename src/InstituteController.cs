using UnityEngine;

/// <summary>
/// The institute building: a click on it, or on a skill link elsewhere in the game, raises the
/// event that the institute window opens on.
/// </summary>
public class InstituteController : MonoBehaviour
{
    #region  - - - EVENTS - - -
    public delegate void InstituteAction();
    public static event InstituteAction OnInstituteClicked;
    public void On_InstituteClicked()
    {
        if (OnInstituteClicked != null)
        {
            OnInstituteClicked();
        }
    }

    public delegate void InstituteSkillAction(int SkillID);
    public static event InstituteSkillAction OnOpenSkillLearnTabClicked;
    public void On_OpenSkillLearnTabClicked(int SkillID)
    {
        if (OnOpenSkillLearnTabClicked != null)
        {
            OnOpenSkillLearnTabClicked(SkillID);
        }
    }
    #endregion
}
