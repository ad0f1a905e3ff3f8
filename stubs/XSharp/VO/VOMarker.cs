// Stand-in for the X# runtime's XSharp.VO namespace (VO dialect support); the library imports
// the namespace but uses nothing from it.
namespace XSharp.VO
{
	/// <summary>
	/// Keeps the XSharp.VO namespace in the assembly.
	/// </summary>
	internal static class VOMarker
	{
	}
}
