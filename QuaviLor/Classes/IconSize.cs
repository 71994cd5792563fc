namespace QuaviLor.Classes
{
	public enum IconSize
	{
		Large,
		Small
	}
}
