/// <summary>
/// A worker selling one car, with the seconds left until it is sold.
/// </summary>
public class ShowroomSellWorker
{
    public int VehicleID;

    public float SecondsToSellLeft;
}
