using System.Runtime.InteropServices;

/// <summary>
/// The native functions of the mixed assembly's native half that Module1 calls. They are bound
/// only when called, so Module1 loads without the native library; the stand-in SDK never puts a
/// native object in the slots that would reach them.
/// </summary>
internal unsafe partial class Module1
{
	/// <summary>Releases the native object held in an ay slot.</summary>
	[DllImport("PlanetKitAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dsh(void* p);

	/// <summary>Releases the native object held in an az slot.</summary>
	[DllImport("PlanetKitAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dse(void* p);

	/// <summary>Releases the native object held in a ba slot.</summary>
	[DllImport("PlanetKitAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dsb(void* p);

	/// <summary>Releases the native user id held in a bb slot.</summary>
	[DllImport("PlanetKitAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dry(void* p);

	/// <summary>Copies a NUL-terminated UTF-8 string into a native std::string.</summary>
	[DllImport("PlanetKitAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void eeb(std.js* os, sbyte* s);
}
