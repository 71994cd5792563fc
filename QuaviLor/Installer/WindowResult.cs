namespace QuaviLor.Installer
{
	/// <summary>
	/// Type of BaseForm.Result; no code reads or sets a value of it.
	/// </summary>
	public enum WindowResult
	{
	}
}
