/// <summary>
/// One part being taken off a car on a ramp, and how far that has come.
/// </summary>
public class VehiclePartDetachJob
{
    public int VehicleID;

    public int VehiclePartTypeID;

    public int SecondsToDetach;

    public float SecondsElapsedToDetach;

    public delegate void DetachJobAction(VehiclePartDetachJob Job);
    public event DetachJobAction OnDetachSecondsChange;
    public void On_DetachSecondsChange()
    {
        if (OnDetachSecondsChange != null)
        {
            OnDetachSecondsChange(this);
        }
    }
}
