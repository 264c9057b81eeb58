/*
 * Low-level helpers that work on native objects through raw pointers and fixed byte offsets, with
 * pointers read and written as 32-bit ints. One group turns element counts into byte sizes for
 * arrays of 8-byte and 40-byte elements, calls cij for counts whose size would not fit in 32 bits,
 * and picks dzu or new by size; fcq uses the same 40-byte limit to grow a capacity by half. A long
 * run of overloads passes a bound value to diy against the object at offset 48, either of a
 * Statement reached through fvp or of a StatementImpl directly, and returns the statement so calls
 * can chain. The rest handle wide-character strings and their iterators, where the length sits at
 * offset 16 and each character takes 2 bytes, plus three-word containers whose move helpers leave
 * the source zeroed.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal static unsafe partial class Module1
{
	/// <summary>
	/// Binds to operator_delete exported by the native DBAPI library, which takes the block and its
	/// size in bytes; the cdecl convention must match that export.
	/// </summary>
	[DllImport("DBAPI", EntryPoint = "operator_delete", CallingConvention = CallingConvention.Cdecl)]
	[global::System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void delete(void* p0, uint p1);

	internal static std.mw* faw(std.uz* h, uint _Count)
	{
		uint t;
		// 536870911 is the largest count whose size times 8 still fits in 32 bits, so larger
		// counts call cij before the shift below could wrap.
		if (_Count > 536870911u)
		{
			cij();
		}
		// Size in bytes at 8 per element: a count of 3 gives 24 and goes to new, while a count of
		// 600 gives 4800 and reaches dzu.
		t = _Count << 3;
		void* p;
		// A zero count allocates nothing and returns null.
		if (t == 0u)
		{
			p = null;
		}
		else if (t >= 4096u)
		{
			p = dzu(t);
		}
		else
		{
			p = global::Module1.@new(t);
		}
		return (std.mw*)p;
	}

	internal static std.ge* fxc(Poco.amj* h)
	{
		return (std.ge*)h;
	}

	internal static long* fxd(Poco.amj* h)
	{
		return (long*)((byte*)h + 24);
	}

	/// <summary>
	/// Forwards t as an sbyte pointer to diy, together with the address 48 bytes into the object
	/// that fvp returns for this statement. It returns h so binds can be chained, and the overloads
	/// down to fcf repeat this for each argument type.
	/// </summary>
	internal static Poco.Data.Statement* fay(Poco.Data.Statement* h, a.dv* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* faz(Poco.Data.Statement* h, a.akf* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fba(Poco.Data.Statement* h, a.cv* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbb(Poco.Data.Statement* h, a.de* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbc(Poco.Data.Statement* h, a.dg* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbd(Poco.Data.Statement* h, a.bw* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbe(Poco.Data.Statement* h, a.aki* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbf(Poco.Data.Statement* h, a.dp* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static long* fbg(Poco.amm* val)
	{
		return (long*)val;
	}

	internal static Poco.Data.Statement* fbh(Poco.Data.Statement* h, a.ale* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbi(Poco.Data.Statement* h, a.ala* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbj(Poco.Data.Statement* h, a.br* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbk(Poco.Data.Statement* h, a.ck* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbl(Poco.Data.Statement* h, a.bj* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbm(Poco.Data.Statement* h, a.fh* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbn(Poco.Data.Statement* h, a.ali* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbo(Poco.Data.Statement* h, a.alk* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbp(Poco.Data.Statement* h, a.bx* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbq(Poco.Data.Statement* h, a.all* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbr(Poco.Data.Statement* h, a.alm* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbs(Poco.Data.Statement* h, a.aln* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbt(Poco.Data.Statement* h, a.alo* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbu(Poco.Data.Statement* h, a.dr* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbv(Poco.Data.Statement* h, a.di* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbw(Poco.Data.Statement* h, a.alp* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbx(Poco.Data.Statement* h, a.ef* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fby(Poco.Data.Statement* h, a.alq* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fbz(Poco.Data.Statement* h, a.alr* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fca(Poco.Data.Statement* h, a.als* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fcb(Poco.Data.Statement* h, a.alt* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fcc(Poco.Data.Statement* h, a.bz* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fcd(Poco.Data.Statement* h, a.alu* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fce(Poco.Data.Statement* h, a.alv* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	internal static Poco.Data.Statement* fcf(Poco.Data.Statement* h, a.alz* t)
	{
		diy((std.qz*)((byte*)fvp((Poco.np*)h) + 48), (sbyte*)t);
		return h;
	}

	/// <summary>
	/// Calls fec with the ints at offsets 8 and 4 and then moves the offset-4 value forward by 8
	/// bytes, so the next call writes one 8-byte slot further on.
	/// </summary>
	internal static void fcg(std.aon* h, std.mw* n)
	{
		fec(*(int*)((byte*)h + 8), *(int*)((byte*)h + 4), n);
		*(int*)((byte*)h + 4) += 8;
	}

	internal static Poco.amj* fch(Poco.amj* _Arg)
	{
		return _Arg;
	}

	internal static IDBVersion** fck(IDBVersion** _Arg)
	{
		return _Arg;
	}

	internal static std._Ref_count_base** fcl(std._Ref_count_base** _Arg)
	{
		return _Arg;
	}

	internal static void fcn(std.aml* h, Poco.amj* A_0, Poco.amj* A_1)
	{
	}

	/// <summary>
	/// Computes a new capacity in 40-byte elements. The current count is the byte distance from
	/// offset 0 to offset 8, divided by 40.
	/// </summary>
	internal static uint fcq(std.aml* h, uint _Newsize)
	{
		uint t = (uint)((*(int*)((byte*)h + 8) - *(int*)h) / 40);
		uint n = fcr(h);
		uint half = t >> 1;
		// If growing by half would pass the limit from fcr, the limit itself is returned instead.
		if (t > n - half)
		{
			return n;
		}
		uint grown = half + t;
		uint result;
		// Grows by half but never below the requested size: a capacity of 10 gives 15, so a
		// request of 12 yields 15 and a request of 20 yields 20.
		if (grown >= _Newsize)
		{
			result = grown;
		}
		else
		{
			result = _Newsize;
		}
		return result;
	}

	/// <summary>
	/// 107374182 is the largest count of 40-byte elements whose byte size still fits in 32 bits,
	/// the same bound that fem and fer check.
	/// </summary>
	internal static uint fcr(std.aml* h)
	{
		return 107374182u;
	}

	internal static std.amn* fxa(std.aml* h)
	{
		return (std.amn*)h;
	}

	/// <summary>
	/// Number of 40-byte elements between the pointers at offsets 0 and 8.
	/// </summary>
	internal static uint fcs(std.aml* h)
	{
		return (uint)((*(int*)((byte*)h + 8) - *(int*)h) / 40);
	}

	internal static uint fct(std.amn* A_0)
	{
		return 107374182u;
	}

	internal static std.amn* fxb(std.amo* h)
	{
		return (std.amn*)h;
	}

	internal static std.ge* fxe(Poco.amk* val)
	{
		return (std.ge*)val;
	}

	internal static long* fxf(Poco.amk* val)
	{
		return (long*)((byte*)val + 24);
	}

	/// <summary>
	/// Same forwarding as the Statement overloads, but offset 48 is taken from the StatementImpl
	/// itself, with no fvp step. The overloads through fea repeat it per argument type.
	/// </summary>
	internal static void fcu(Poco.Data.StatementImpl* h, a.dv* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fcv(Poco.Data.StatementImpl* h, a.akf* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fcw(Poco.Data.StatementImpl* h, a.cv* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fcx(Poco.Data.StatementImpl* h, a.de* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fcy(Poco.Data.StatementImpl* h, a.dg* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fcz(Poco.Data.StatementImpl* h, a.bw* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fda(Poco.Data.StatementImpl* h, a.aki* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdb(Poco.Data.StatementImpl* h, a.dp* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdc(Poco.Data.StatementImpl* h, a.ale* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdd(Poco.Data.StatementImpl* h, a.ala* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fde(Poco.Data.StatementImpl* h, a.br* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdf(Poco.Data.StatementImpl* h, a.ck* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdg(Poco.Data.StatementImpl* h, a.bj* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdh(Poco.Data.StatementImpl* h, a.fh* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdi(Poco.Data.StatementImpl* h, a.ali* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdj(Poco.Data.StatementImpl* h, a.alk* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdk(Poco.Data.StatementImpl* h, a.bx* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdl(Poco.Data.StatementImpl* h, a.all* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdm(Poco.Data.StatementImpl* h, a.alm* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdn(Poco.Data.StatementImpl* h, a.aln* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdo(Poco.Data.StatementImpl* h, a.alo* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdp(Poco.Data.StatementImpl* h, a.dr* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdq(Poco.Data.StatementImpl* h, a.di* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdr(Poco.Data.StatementImpl* h, a.alp* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fds(Poco.Data.StatementImpl* h, a.ef* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdt(Poco.Data.StatementImpl* h, a.alq* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdu(Poco.Data.StatementImpl* h, a.alr* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdv(Poco.Data.StatementImpl* h, a.als* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdw(Poco.Data.StatementImpl* h, a.alt* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdx(Poco.Data.StatementImpl* h, a.bz* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdy(Poco.Data.StatementImpl* h, a.alu* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fdz(Poco.Data.StatementImpl* h, a.alv* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static void fea(Poco.Data.StatementImpl* h, a.alz* t)
	{
		diy((std.qz*)((byte*)h + 48), (sbyte*)t);
	}

	internal static std.mw* feb(std.mw* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Reads the count as an int and allocates that many 40-byte elements through fem.
	/// </summary>
	internal static Poco.amj* fee(std.amn* _Al, uint* _Count)
	{
		return global::Module1.fem(_Al, (uint)(*(int*)_Count));
	}

	internal static Poco.amj* feg(Poco.amj** _It)
	{
		return *_It;
	}

	internal static Poco.amj* fei(Poco.amj** _It)
	{
		return *_It;
	}

	/// <summary>
	/// Copies the pointer at offset 4 into offset 0 and returns it as the result.
	/// </summary>
	internal static Poco.amj* fej(std.aoo* h)
	{
		int last = *(int*)((byte*)h + 4);
		*(int*)((byte*)h + 0) = last;
		return (Poco.amj*)last;
	}

	/// <summary>
	/// Starts both position pointers at _Dest and keeps the allocator at offset 8.
	/// </summary>
	internal static std.aoo* fel(std.aoo* h, Poco.amj* _Dest, std.amn* _Al_)
	{
		*(int*)((byte*)h + 0) = (int)_Dest;
		*(int*)((byte*)h + 4) = (int)_Dest;
		*(int*)((byte*)h + 8) = (int)_Al_;
		return h;
	}

	internal static Poco.amj* fem(std.amn* h, uint _Count)
	{
		// Counts above the fcr limit call cij first, because their size in bytes would overflow.
		if (_Count > 107374182u)
		{
			cij();
		}
		// 40 bytes per element: 100 elements give 4000 bytes and go to new, while 103 give 4120
		// and reach dzu.
		uint t = _Count * 40u;
		void* p;
		if (t == 0u)
		{
			p = null;
		}
		else if (t >= 4096u)
		{
			p = dzu(t);
		}
		else
		{
			p = global::Module1.@new(t);
		}
		return (Poco.amj*)p;
	}

	internal static long* fxg(Poco.amm* val)
	{
		return (long*)val;
	}

	internal static Poco.amj** fen(Poco.amj** _Arg)
	{
		return _Arg;
	}

	internal static Poco.amj* fep(Poco.amj* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Returns the byte size for _Count 40-byte elements after the same overflow check as fem,
	/// without allocating.
	/// </summary>
	internal static uint fer(uint _Count)
	{
		if (_Count > 107374182u)
		{
			cij();
		}
		return _Count * 40u;
	}

	internal static Poco.amj* fes(Poco.amj* _Arg)
	{
		return _Arg;
	}

	internal static Poco.amj* feu(Poco.amj* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Placement form: it allocates nothing and hands back _Where for construction in place.
	/// </summary>
	internal static void* @new(uint __unnamed000, void* _Where, c.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	/// <summary>
	/// Matching placement delete, which frees nothing.
	/// </summary>
	internal static void delete(void* A_0, void* A_1, c.__clr_placement_new_t A_2)
	{
	}

	/// <summary>
	/// Returns the pointer stored at offset 4; fex below returns the one at offset 0.
	/// </summary>
	internal static std.ms* few(std.mt* h)
	{
		return (std.ms*)*(int*)((byte*)h + 4);
	}

	internal static std.ms* fex(std.mt* h)
	{
		return (std.ms*)*(int*)((byte*)h + 0);
	}

	internal static void fey(std.mt* h)
	{
		ffa(h);
	}

	/// <summary>
	/// Zeroes all three pointer words, giving an empty object.
	/// </summary>
	internal static std.mt* fez(std.mt* h)
	{
		*(int*)((byte*)h + 0) = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return h;
	}

	internal static std.ms* ffc(std.ms* _Ptr)
	{
		return _Ptr;
	}

	internal static std.vt* ffd(std.vt* h, std._Zero_then_variadic_args_t A_0)
	{
		*(int*)((byte*)h + 0) = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return h;
	}

	internal static std.afd* ffe(std.afd* h)
	{
		*(int*)((byte*)h + 0) = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return h;
	}

	internal static std.uw* fff(std.uw* h)
	{
		return h;
	}

	internal static StickerPackageData* ffg(StickerPackageData* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Forwards to dtf with the same two pointers.
	/// </summary>
	internal static void ffi(StickerPackageData* _Obj, StickerPackageData* h)
	{
		dtf(_Obj, h);
	}

	internal static void* @new(uint __unnamed000, void* _Where, l.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal static void delete(void* A_0, void* A_1, l.__clr_placement_new_t A_2)
	{
	}

	/// <summary>
	/// Registers fgv through _atexit_m so it runs at process exit.
	/// </summary>
	internal static void fgu()
	{
		_atexit_m((delegate*<void>)(&fgv));
	}

	internal static void fgw()
	{
		com();
	}

	/// <summary>
	/// Uses the StoreHelper pointer as a DBDBStore and forwards to ctd.
	/// </summary>
	internal static void fgz(DBAPI.StoreHelper* h)
	{
		ctd((DBDBStore*)h);
	}

	/// <summary>
	/// Turns ctf's bool into 1 or 0 for callers that expect an int.
	/// </summary>
	internal static int fhd(DBAPI.StoreHelper* h, std.ge* strDBPath, std.ge* strDBPwd)
	{
		return ctf((DBDBStore*)h, strDBPath, strDBPwd) ? 1 : 0;
	}

	internal static void* @new(uint __unnamed000, void* _Where, d.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	/// <summary>Search up to n wchar_t's at _S for _C.</summary>
	internal unsafe static char* wmemchr(char* _S, [MarshalAs(UnmanagedType.U2)] char _C, uint _N)
	{
		// Returns null when _N is 0 or no match turns up; searching for 'b' in "abc" with _N of 2
		// returns a pointer to the second character.
		while (0u < _N)
		{
			if (*_S == _C)
			{
				return _S;
			}
			_S++;
			_N--;
		}
		return null;
	}

	internal static uint fhm()
	{
		return 3u;
	}

	internal static void fix()
	{
		_atexit_m((delegate*<void>)(&fiy));
	}

	internal static void fiz()
	{
		com();
	}

	/// <summary>
	/// Sets the iterator's pointer to null.
	/// </summary>
	internal static std.um* fjf(std.um* h)
	{
		*(int*)h = 0;
		return h;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fjl(strUtil.aqw* h)
	{
		// Checks the wide string stored 56 bytes into the object, using the two-argument overload
		// of fjl.
		return fjl(h, (std.go*)((byte*)h + 56));
	}

	internal static void fjn(std.aqv* h, std.go* _Val)
	{
		flh(h, _Val);
	}

	internal static void fjo(std.aqv* h)
	{
		fkk(h);
	}

	/// <summary>
	/// Move: takes the three pointers from _Right and zeroes them there, so only h still refers to
	/// the storage and destroying _Right releases nothing.
	/// </summary>
	internal static std.aqv* fjp(std.aqv* h, std.aqv* _Right)
	{
		int end = *(int*)((byte*)_Right + 8);
		*(int*)((byte*)_Right + 8) = 0;
		int last = *(int*)((byte*)_Right + 4);
		*(int*)((byte*)_Right + 4) = 0;
		int first = *(int*)((byte*)_Right + 0);
		*(int*)((byte*)_Right + 0) = 0;
		*(int*)((byte*)h + 0) = first;
		*(int*)((byte*)h + 4) = last;
		*(int*)((byte*)h + 8) = end;
		return h;
	}

	/// <summary>
	/// Default state with all three pointers null.
	/// </summary>
	internal static std.aqv* fjp(std.aqv* h)
	{
		*(int*)((byte*)h + 0) = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return h;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fjr(strUtil.aqu* h)
	{
		// Same pattern as fjl, but for the string at offset 56 of this type.
		return fjr(h, (std.ge*)((byte*)h + 56));
	}

	/// <summary>
	/// Steps back one wide character, which takes 2 bytes; fjw steps forward by the same amount.
	/// </summary>
	internal static std.um* fjv(std.um* h)
	{
		*(int*)h -= 2;
		return h;
	}

	internal static std.um* fjw(std.um* h)
	{
		*(int*)h += 2;
		return h;
	}

	internal static char* fjx(std.um* h)
	{
		return (char*)*(int*)h;
	}

	/// <summary>
	/// Address of element _Pos in an array of 24-byte strings: a _Pos of 2 gives the base plus 48.
	/// </summary>
	internal static std.ge* fjy(std.mp* h, uint _Pos)
	{
		return (std.ge*)((int)(_Pos * 24u) + *(int*)h);
	}

	internal static uint fjz(std.mp* h)
	{
		// Element count: the byte distance from offset 0 to offset 4, divided by 24.
		return (uint)((*(int*)((byte*)h + 4) - *(int*)h) / 24);
	}

	/// <summary>
	/// Same move as fjp: ownership of the three pointers passes to h and _Right is left zeroed.
	/// </summary>
	internal static std.mp* fvr(std.mp* h, std.mp* _Right)
	{
		int end = *(int*)((byte*)_Right + 8);
		*(int*)((byte*)_Right + 8) = 0;
		int last = *(int*)((byte*)_Right + 4);
		*(int*)((byte*)_Right + 4) = 0;
		int first = *(int*)((byte*)_Right + 0);
		*(int*)((byte*)_Right + 0) = 0;
		*(int*)((byte*)h + 0) = first;
		*(int*)((byte*)h + 4) = last;
		*(int*)((byte*)h + 8) = end;
		return h;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fka(std.es* h, std.es* _Right)
	{
		// Iterators count as equal only when their raw pointers match; fkb is the negation.
		return *(int*)h != *(int*)_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fkb(std.es* h, std.es* _Right)
	{
		return *(int*)h == *(int*)_Right;
	}

	internal static std.es* fkc(std.es* h)
	{
		*(int*)h = 0;
		return h;
	}

	/// <summary>
	/// End iterator: the data pointer plus twice the length at offset 16, so a length of 5 points
	/// 10 bytes past the start.
	/// </summary>
	internal static std.um* fkd(std.go* h, std.um* n)
	{
		char* t = fwh((std.sf*)h);
		*(int*)n = (int)(*(int*)((byte*)h + 16) * 2 + (int)t);
		return n;
	}

	internal static std.um* fke(std.go* h, std.um* n)
	{
		*(int*)n = (int)fwh((std.sf*)h);
		return n;
	}

	/// <summary>
	/// Clears the string: the length becomes 0 and the first character becomes the terminator.
	/// </summary>
	internal static void fkf(std.go* h)
	{
		*(int*)((byte*)h + 16) = 0;
		*(short*)fwh((std.sf*)h) = 0;
	}

	/// <summary>
	/// Returns at once on self-assignment, so dcm cannot clear the source before dcn copies from
	/// it.
	/// </summary>
	internal static std.go* fkh(std.go* h, std.go* _Right)
	{
		if ((byte*)h == (byte*)_Right)
		{
			return h;
		}
		dcm(h);
		dcn(h, _Right);
		return h;
	}

	internal static uint fki(std.ge* h)
	{
		return (uint)(*(int*)((byte*)h + 16));
	}

	internal static std.um* fjf(std.um* h, char* A_0, std._Container_base0* A_1)
	{
		*(int*)h = (int)A_0;
		return h;
	}

	internal static std.aqx* fkj(std.aqv* h)
	{
		return (std.aqx*)h;
	}

	/// <summary>
	/// Moves back _Off characters at 2 bytes each: an _Off of 3 subtracts 6 bytes.
	/// </summary>
	internal static std.um* fkl(std.um* h, int _Off)
	{
		*(int*)h += _Off * -2;
		return h;
	}

	/// <summary>
	/// Moves forward _Off characters; the shift by 1 doubles it, so 3 adds 6 bytes.
	/// </summary>
	internal static std.um* fkm(std.um* h, int _Off)
	{
		*(int*)h += (int)(uint)(_Off << 1);
		return h;
	}

	internal static void fkn(std.es* h, std.es* _Right)
	{
	}

	internal static std.es* fko(std.es* h)
	{
		*(int*)h -= 2;
		return h;
	}

	internal static std.es* fkp(std.es* h)
	{
		*(int*)h += 2;
		return h;
	}

	internal static char* fkq(std.es* h)
	{
		return (char*)*(int*)h;
	}

	internal static std.es* fkc(std.es* h, char* _Parg, std._Container_base0* _Pstring)
	{
		*(int*)h = (int)_Parg;
		return h;
	}

	/// <summary>
	/// Stores the new length and writes a zero character right after it: a size of 4 puts the
	/// terminator at byte 8 of the data.
	/// </summary>
	internal static void fkr(std.go* h, uint _New_size)
	{
		*(int*)((byte*)h + 16) = (int)_New_size;
		*(short*)((byte*)fwh((std.sf*)h) + _New_size * 2) = 0;
	}

	/// <summary>
	/// Empty initial state: the length is 0, the field at offset 20 is set to 7, and the first
	/// character is zeroed.
	/// </summary>
	internal static void fkt(std.go* h)
	{
		*(int*)((byte*)h + 16) = 0;
		*(int*)((byte*)h + 20) = 7;
		*(short*)h = 0;
	}

	internal static std.aqx* fku(std.aqy* h)
	{
		return (std.aqx*)h;
	}

	internal static std.es* fkw(std.es* h, int _Off)
	{
		*(int*)h += _Off * -2;
		return h;
	}

	internal static std.es* fkx(std.es* h, int _Off)
	{
		*(int*)h += (int)(uint)(_Off << 1);
		return h;
	}

	/// <summary>
	/// Gathers both lengths from offset 16 and both data pointers, then lets flw do the work
	/// starting from _Off; fla, flc and fld do the same with fly, flz and fmb.
	/// </summary>
	internal static uint fkz(std.go* h, std.go* _Right, uint _Off)
	{
		uint size;
		uint rightSize = (uint)(*(int*)((byte*)_Right + 16));
		size = (uint)(*(int*)((byte*)h + 16));
		return flw(dcp((std.sf*)h), size, _Off, dcp((std.sf*)_Right), rightSize);
	}

	internal static uint fla(std.go* h, std.go* _Right, uint _Off)
	{
		uint size;
		uint rightSize = (uint)(*(int*)((byte*)_Right + 16));
		size = (uint)(*(int*)((byte*)h + 16));
		return fly(dcp((std.sf*)h), size, _Off, dcp((std.sf*)_Right), rightSize);
	}

	internal static uint flc(std.ge* h, std.ge* _Right, uint _Off)
	{
		uint size;
		uint rightSize = (uint)(*(int*)((byte*)_Right + 16));
		size = (uint)(*(int*)((byte*)h + 16));
		return flz(dda((std.sg*)h), size, _Off, dda((std.sg*)_Right), rightSize);
	}

	internal static uint fld(std.ge* h, std.ge* _Right, uint _Off)
	{
		uint size;
		uint rightSize = (uint)(*(int*)((byte*)_Right + 16));
		size = (uint)(*(int*)((byte*)h + 16));
		return fmb(dda((std.sg*)h), size, _Off, dda((std.sg*)_Right), rightSize);
	}

	/// <summary>
	/// Copies _Count wide characters, so the byte count is doubled (3 characters move 6 bytes);
	/// memmove keeps overlapping ranges correct.
	/// </summary>
	internal static char* fle(char* _First1, char* _First2, uint _Count)
	{
		memmove(_First1, _First2, _Count << 1);
		return _First1;
	}

	/// <summary>
	/// Calls flg when _Off is past the length at offset 16; an offset equal to the length is
	/// accepted.
	/// </summary>
	internal static void flf(std.sf* h, uint _Off)
	{
		if ((uint)(*(int*)((byte*)h + 16)) < _Off)
		{
			flg();
		}
	}

	/// <summary>
	/// When the pointers at offsets 4 and 8 differ, fml handles the value directly; when they are
	/// equal, fmm gets the current offset-4 pointer as well.
	/// </summary>
	internal static std.go* flh(std.aqv* h, std.go* n)
	{
		uint last = (uint)(*(int*)((byte*)h + 4));
		if ((int)last != *(int*)((byte*)h + 8))
		{
			return fml(h, n);
		}
		return fmm(h, last, n);
	}

	internal static std.aqx* fli(std.aqx* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Exchange: stores the new pointer and returns the previous one to the caller.
	/// </summary>
	internal static std.go* flj(std.go** _Val, void** _New_val)
	{
		int old = *(int*)_Val;
		*(int*)_Val = *(int*)_New_val;
		return (std.go*)old;
	}

	/// <summary>
	/// Fills the three pointer words from the values that n, p and s point to.
	/// </summary>
	internal static std.aqy* flk(std.aqy* h, std._One_then_variadic_args_t __unnamed000, std.aqx* _Val1, std.go** n, std.go** p, std.go** s)
	{
		*(int*)h = *(int*)n;
		*(int*)((byte*)h + 4) = *(int*)p;
		*(int*)((byte*)h + 8) = *(int*)s;
		return h;
	}

	internal static std.aqy* fll(std.aqy* h, std._Zero_then_variadic_args_t A_0)
	{
		*(int*)((byte*)h + 0) = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return h;
	}

	internal static std.th* flm(std.th* _Arg)
	{
		return _Arg;
	}

	internal static std.ge* fln(std.ge** _Val, void** _New_val)
	{
		int old = *(int*)_Val;
		*(int*)_Val = *(int*)_New_val;
		return (std.ge*)old;
	}

	internal static std.vf* flo(std.vf* h, std._One_then_variadic_args_t __unnamed000, std.th* _Val1, std.ge** n, std.ge** p, std.ge** s)
	{
		*(int*)h = *(int*)n;
		*(int*)((byte*)h + 4) = *(int*)p;
		*(int*)((byte*)h + 8) = *(int*)s;
		return h;
	}

	internal static std.go* flp(std.go* _Arg)
	{
		return _Arg;
	}

	internal static char* flq(char* _Ptr)
	{
		return _Ptr;
	}

	internal static void flr(std.es* _First, std.es* _Last)
	{
	}

	internal static char* fls(char* _Ptr)
	{
		return _Ptr;
	}

	internal static std.go* flt(std.go* _Val)
	{
		return _Val;
	}

	internal static void flu(std.uc* _Left, std.uc* _Right)
	{
	}

	[SpecialName]
	internal static std.aqx* fmd(std.aqx* h, std.aqx* A_0)
	{
		return h;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fme(std.ara* h, sbyte _Ch)
	{
		// Looks up the flag for the character in a 256-entry byte table; the byte cast maps
		// negative chars onto entries 128 to 255.
		return *((byte*)h + (byte)_Ch) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fmf(std.ara* h, sbyte* _First, sbyte* _Last)
	{
		// Sets the flag for each character in the half-open range [_First, _Last), and an empty
		// range changes nothing; the result is true in both cases.
		if (_First != _Last)
		{
			do
			{
				*(sbyte*)((byte*)h + (byte)(*_First)) = 1;
				_First = (sbyte*)((byte*)_First + 1);
			}
			while (_First != _Last);
		}
		return true;
	}
}
