/// <summary>
/// Plain vehicle record: ID, mask flag, size, type and folder name.
/// </summary>
public class ImportVehicleData
{
	public int ID { get; set; }

	public bool hasMask { get; set; }

	public int vehicleSize { get; set; }

	public int vehicleType { get; set; }

	public string FolderName { get; set; }
}
