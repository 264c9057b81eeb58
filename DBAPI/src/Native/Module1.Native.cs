/*
 * Binds native functions for Module1 through DllImport, so each call crosses into native code with
 * its arguments passed as raw pointers and integers. The marshaller copies these through unchanged
 * and frees nothing, so the caller keeps every buffer and native object alive for the call and
 * owns whatever comes back. Functions bound to DBAPI use Cdecl, where the caller pops the
 * arguments; those bound to kernel32, gdi32, gdiplus and oleaut32 use Winapi, which is stdcall on
 * Windows x86. Library names carry no extension, and the runtime adds .dll when it probes on
 * Windows.
 */
using System.Runtime.InteropServices;

/// <summary>
/// The Win32, C runtime and native functions that Module1 calls, bound with DllImport so that
/// Module1 loads on .NET: each is resolved only when it is called. Names without a library of their
/// own (the obfuscated ones) are functions of the DB layer's native half.
/// </summary>
internal static unsafe partial class Module1
{
	/// <summary>
	/// Copies the exception_ptr at p1 into the storage at p0; storage that received a copy is
	/// released later with __ExceptionPtrDestroy.
	/// </summary>
	[DllImport("vcruntime140", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void __ExceptionPtrCopy(void* p0, void* p1);

	[DllImport("vcruntime140", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void __ExceptionPtrDestroy(void* p0);

	/// <summary>
	/// Both arguments point at __std_type_info_data blocks; the int result comes back unchanged and
	/// the caller interprets it.
	/// </summary>
	[DllImport("vcruntime140", CallingConvention = CallingConvention.Cdecl)]
	internal static extern int __std_type_info_compare(__std_type_info_data* p0, __std_type_info_data* p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void _atexit_m(delegate*<void> p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void cij();

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void cjv(uint p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void clf(int p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void clg();

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void com();

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void cph();

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void cpi();

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void cpu(Poco.MutexImpl* p0);

	/// <summary>
	/// cqj has an int and a uint overload bound to one export; both send the same 32 bits, so -1
	/// and 4294967295 arrive as the same value.
	/// </summary>
	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void cqj(int p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void cqj(uint p0);

	/// <summary>
	/// Without MarshalAs, a bool return is read as a 4-byte Win32 BOOL, so any nonzero int is true;
	/// ctf and dwd use the same default, unlike fjl and fjr.
	/// </summary>
	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern bool cqn(Poco.Timestamp* p0, long p1);

	/// <summary>
	/// The returned Poco.lr* is copied out as a plain address; the marshaller neither frees nor
	/// tracks what it points to.
	/// </summary>
	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern Poco.lr* crt(Poco.lr* p0, Poco.lr* p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern std.me* csp(void* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void csv(Poco.Data.Session* p0, uint p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void ctd(DBDBStore* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern bool ctf(DBDBStore* p0, std.ge* p1, std.ge* p2);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void cup(std.mo* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void* cvk(Poco.np* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void daf(std.mx* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dbv(std.mp* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dcm(std.go* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dcn(std.go* p0, std.go* p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern char* dcp(std.sf* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dcs(std.ge* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dcu(std.ge* p0, sbyte* p1, uint p2);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dcw(std.ge* p0, std.ge* p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern sbyte* dda(std.sg* p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.Winapi)]
	internal static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[DllImport("gdi32", CallingConvention = CallingConvention.Winapi)]
	internal static extern void DeleteDC(uint p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.Winapi)]
	internal static extern int DeleteFileW(char* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void den(std.nx* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dex(std.ob* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dey(std.ob* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dfd(std.oc* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern nint dfo(ATL.CStringData* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dhe(std.tf* p0, uint p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dhj(std.tx* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dhm();

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dhz(std.ta* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dia(std.tc* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void diy(std.qz* p0, sbyte* p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dka(std.mt* p0, std.ms* p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dke(int p0, sbyte* p1, int p2);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dkf(int p0, char* p1, int p2);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dkr(std.mp* p0, std.ge* p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dks(std.mp* p0, std.ge* p1);

	/// <summary>
	/// p2 and p3 are pointer-to-pointer parameters: the caller passes the address of a std.ge*
	/// variable, such as &amp;first, and native code may read or write that variable.
	/// </summary>
	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dku(std.mp* p0, uint p1, std.ge** p2, std.ge** p3);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dkx(std.tn* p0, std.tp* p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dkz(std.rx* p0, std.tr* p1);

	/// <summary>
	/// dlx and dly share one shape, one with 8-bit sbyte units and one with 16-bit char units, each
	/// taking a pointer to a pointer plus two ints.
	/// </summary>
	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dlx(sbyte** p0, int p1, sbyte* p2, int p3);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dly(char** p0, int p1, char* p2, int p3);

	/// <summary>
	/// The two std.dw arguments go by value; each is 4 bytes, so on the x86 Cdecl stack 8 bytes of
	/// arguments follow the std.nx pointer.
	/// </summary>
	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dsp(std.nx* p0, std.dw p1, std.dw p2);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern std.qz* dsr(std.qz* p0, sbyte* p1, uint p2);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void dtf(StickerPackageData* p0, StickerPackageData* p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern bool dwd(sbyte* p0, uint p1, sbyte* p2, uint p3);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void* dzu(uint p0);

	/// <summary>
	/// Blocks until the section is free and can be re-entered by the owning thread; each Enter
	/// needs a matching LeaveCriticalSection on that thread, and DeleteCriticalSection comes only
	/// after no thread holds or waits on it.
	/// </summary>
	[DllImport("kernel32", CallingConvention = CallingConvention.Winapi)]
	internal static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void fec(int p0, int p1, std.mw* p2);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void ffa(std.mt* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void fkk(std.aqv* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void flg();

	/// <summary>
	/// flw and fly take char* text and flz and fmb take sbyte* text in the same five-argument
	/// shape, each returning a uint.
	/// </summary>
	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern uint flw(char* p0, uint p1, uint p2, char* p3, uint p4);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern uint fly(char* p0, uint p1, uint p2, char* p3, uint p4);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern uint flz(sbyte* p0, uint p1, uint p2, sbyte* p3, uint p4);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern uint fmb(sbyte* p0, uint p1, uint p2, sbyte* p3, uint p4);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern std.go* fml(std.aqv* p0, std.go* p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern std.go* fmm(std.aqv* p0, uint p1, std.go* p2);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern int fqb(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void fqi(std.rb* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void fqt(std.rj* p0, int p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern sbyte* fqw(std.rj* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern nuint fqx(std.rj* p0);

	/// <summary>
	/// free has a uint and a void* overload on one ucrtbase export; the uint form passes the
	/// address as a 32-bit integer, and the block must come from the same C runtime's allocator.
	/// </summary>
	[DllImport("ucrtbase", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void free(uint p0);

	[DllImport("ucrtbase", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void free(void* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void frq(Poco.AtomicCounter* p0, int p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void frr(Poco.AtomicCounter* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void frs(Poco.EventImpl* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void fry();

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void fsn(Poco.Data.Statement* p0, bool p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void fti(Poco.DigestOutputStream* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void* fvp(Poco.np* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern char* fwh(std.sf* p0);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern sbyte* fwj(std.sg* p0);

	/// <summary>
	/// Writes the new clone's address into *p1 and returns a status where 0 means success, the
	/// value of Gdiplus.Status.Ok; the clone belongs to the caller.
	/// </summary>
	[DllImport("gdiplus", CallingConvention = CallingConvention.Winapi)]
	internal static extern int GdipCloneStringFormat(Gdiplus.GpStringFormat* p0, Gdiplus.GpStringFormat** p1);

	/// <summary>
	/// p0 is the token that GdiplusStartup returned, carried as a 32-bit integer.
	/// </summary>
	[DllImport("gdiplus", CallingConvention = CallingConvention.Winapi)]
	internal static extern void GdiplusShutdown(uint p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.Winapi)]
	internal static extern uint GetLastError();

	/// <summary>
	/// p0 is the heap handle, p1 the flags and p2 the byte count; HeapFree and HeapSize must get
	/// the same heap handle that allocated the block, and HeapSize reports its size in bytes.
	/// </summary>
	[DllImport("kernel32", CallingConvention = CallingConvention.Winapi)]
	internal static extern void* HeapAlloc(void* p0, uint p1, uint p2);

	[DllImport("kernel32", CallingConvention = CallingConvention.Winapi)]
	internal static extern void HeapFree(void* p0, uint p1, void* p2);

	[DllImport("kernel32", CallingConvention = CallingConvention.Winapi)]
	internal static extern uint HeapSize(void* p0, uint p1, void* p2);

	[DllImport("kernel32", CallingConvention = CallingConvention.Winapi)]
	internal static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

	/// <summary>
	/// memmove copies p2 bytes from p1 to p0 and allows the regions to overlap; p2 counts bytes in
	/// both overloads, so moving 5 chars needs p2 = 10.
	/// </summary>
	[DllImport("ucrtbase", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void memmove(char* p0, char* p1, uint p2);

	[DllImport("ucrtbase", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void memmove(sbyte* p0, sbyte* p1, uint p2);

	/// <summary>
	/// p0 is the code page, p1 the flags, p2 and p3 the source bytes and their count, where -1
	/// means up to and including the terminator; p4 carries the output buffer as a 32-bit address
	/// and p5 its size in chars, and p5 = 0 asks only for the count needed.
	/// </summary>
	[DllImport("kernel32", CallingConvention = CallingConvention.Winapi)]
	internal static extern int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, int p4, int p5);

	/// <summary>
	/// Allocates a BSTR holding p1 bytes copied from p0, or left uninitialised when p0 is null; it
	/// is released with SysFreeString.
	/// </summary>
	[DllImport("oleaut32", CallingConvention = CallingConvention.Winapi)]
	internal static extern char* SysAllocStringByteLen(char* p0, uint p1);

	/// <summary>
	/// Takes the BSTR as a 32-bit value and returns its length in bytes, not characters, so a
	/// 3-character string gives 6.
	/// </summary>
	[DllImport("oleaut32", CallingConvention = CallingConvention.Winapi)]
	internal static extern uint SysStringByteLen(uint p0);

	/// <summary>
	/// Copies the VARIANT at p1 into p0 after clearing p0, so p0 must already hold an initialised
	/// VARIANT.
	/// </summary>
	[DllImport("oleaut32", CallingConvention = CallingConvention.Winapi)]
	internal static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

	/// <summary>
	/// Reverses MultiByteToWideChar with the same leading arguments, plus p6 for the default
	/// character and p7 for a flag set when that default was used; p4 carries the output buffer as
	/// a 32-bit address.
	/// </summary>
	[DllImport("kernel32", CallingConvention = CallingConvention.Winapi)]
	internal static extern int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, int p4, int p5, void* p6, void* p7);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void cnq();

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void fgv();

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void fiy();

	/// <summary>
	/// UnmanagedType.U1 reads a 1-byte C++ bool from the return; without it the marshaller would
	/// read a 4-byte BOOL and could take stray upper bytes as true.
	/// </summary>
	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool fjl(strUtil.aqw* p0, std.go* p1);

	[DllImport("DBAPI", CallingConvention = CallingConvention.Cdecl)]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool fjr(strUtil.aqu* p0, std.ge* p1);

	/// <summary>The native operator new.</summary>
	[DllImport("DBAPI", EntryPoint = "operator_new", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void* @new(uint p0);
}
