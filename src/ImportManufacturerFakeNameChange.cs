/// <summary>
/// Plain data pair mapping a manufacturer name to its fake name.
/// </summary>
public class ImportManufacturerFakeNameChange
{
	public string ManufacturerName { get; set; }

	public string FakeName { get; set; }
}
