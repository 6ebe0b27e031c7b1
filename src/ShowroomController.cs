using System.Collections.Generic;

/// <summary>
/// The showroom: the sell workers now selling the company's cars.
/// </summary>
public class ShowroomController : JaldeRexSingleton<ShowroomController>
{
    public List<ShowroomSellWorker> SellWorkers = new List<ShowroomSellWorker>();
}
