// Stand-in for the small Windows helpers of the VO SDK that belong to no other area (MAKELPARAM).
namespace VOWin32APILibrary
{
	public static unsafe partial class Functions
	{
		public static int MAKELPARAM(ushort l, ushort h) => (int)__MakeLong(l, h);
	}
}
