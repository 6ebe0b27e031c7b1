/// <summary>
/// The recycling factory: a click opens its window (which listens to OnRecyclingFactoryClicked),
/// and a selected item is kept and announced for that window to show.
/// </summary>
public class RecyclingFactoryController : JaldeRexSingleton<RecyclingFactoryController>
{
    public StaticMiscellaneousItem SelectedMiscellaneousItem;

    #region  - - - EVENTS - - -
    public delegate void RecyclingFactoryAction();
    public static event RecyclingFactoryAction OnRecyclingFactoryClicked;
    public void On_RecyclingFactoryClicked()
    {
        if (OnRecyclingFactoryClicked != null)
        {
            OnRecyclingFactoryClicked();
        }
    }

    public delegate void MiscellaneousItemAction(StaticMiscellaneousItem Item);
    public static event MiscellaneousItemAction OnMiscellaneousItemSelected;
    #endregion

    public void SelectMiscellaneousItem(StaticMiscellaneousItem Item)
    {
        SelectedMiscellaneousItem = Item;
        if (OnMiscellaneousItemSelected != null)
        {
            OnMiscellaneousItemSelected(Item);
        }
    }
}
