namespace Visuaalviga
{
	/// <summary>
	/// Kinds of attribute table columns the add-in can build.
	/// </summary>
	public enum FieldType
	{
		tekst,
		taisarv,
		taisarv_lyh,
		loend,
		aeg,
		guid,
	}

	/// <summary>
	/// Whether rows are sorted by number or by text.
	/// </summary>
	public enum SortingModeType
	{
		Numerical,
		String
	}
}
