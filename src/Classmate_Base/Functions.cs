namespace Classmate_Base
{
	/// <summary>
	/// Imported with using static by the dialog files; it has no members.
	/// </summary>
	public static class Functions
	{
	}
}

namespace Classmate_Interface
{
	/// <summary>
	/// Marks the namespace, which the common dialog file imports.
	/// </summary>
	internal static class InterfaceMarker
	{
	}
}
