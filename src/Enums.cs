namespace Visuaalviga
{
	/// <summary>
	/// Kinds of value that an output attribute of a marker class must hold.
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
