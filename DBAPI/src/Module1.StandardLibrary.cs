internal unsafe partial class Module1
{
    /// <summary>
    /// Rebuilds a character pointer from another one. It looks up the data header 16 bytes before
    /// the source characters, passes that header to dfo, and stores dfo's result plus 16 back into
    /// h. The handle therefore always points past the header, never at it.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static ATL.jk* cyb(ATL.jk* h, ATL.jk* strSrc)
    {
        var n = dfo((ATL.CStringData*) (*(int*) strSrc - 16));
        *(int*) h = (int) ((nint) n + 16);
        return h;
    }

    /// <summary>
    /// Returns a pointer to the 16-bit element at nIndex. The buffer base is read from offset 0 and
    /// the element count from offset 4. The bounds check admits only 0 &lt;= nIndex &lt; count; for
    /// a count of 5, index 4 yields base + 8 bytes.
    /// </summary>
    internal unsafe static ushort* cyc(ATL.pv* h, int nIndex)
    {
        if (0 <= nIndex & nIndex < *(int*) ((nint) h + 4))
        {
            return (ushort*) (nIndex * 2 + *(int*) h);
        }

        // For an out-of-range index, the error path goes through clf with a fixed code. The null
        // return is reached only if clf comes back.
        clf(-2147483637);
        return null;
    }

    /// <summary>
    /// Frees the buffer at offset 0 when it is non-zero, then clears the fields at offsets 4 and 8.
    /// The handle is left in the same zeroed state that cyf produces, so calling this twice does
    /// not free the same buffer twice.
    /// </summary>
    internal unsafe static void cyd(ATL.pv* h)
    {
        uint v = (uint) *(int*) h;
        // The zero check keeps free from running on a handle that has no buffer.
        if (v != 0u)
        {
            free(v);
            *(int*) h = 0;
        }

        *(int*) ((nint) h + 4) = 0;
        *(int*) ((nint) h + 8) = 0;
    }

    /// <summary>
    /// Reads the element count at offset 4, the same bound that cyc checks indexes against.
    /// </summary>
    internal unsafe static int cye(ATL.pv* h)
    {
        return *(int*) ((nint) h + 4);
    }

    /// <summary>
    /// Zeroes all three fields (buffer, count, and the field at offset 8), giving the empty state
    /// that cyd later returns the handle to.
    /// </summary>
    internal unsafe static ATL.pv* cyf(ATL.pv* h)
    {
        *(int*) h = 0;
        *(int*) ((nint) h + 4) = 0;
        *(int*) ((nint) h + 8) = 0;
        return h;
    }

    /// <summary>
    /// Fills A_1 with the word pointer from h and a bit offset of 0, making a position at the first
    /// bit of that word.
    /// </summary>
    internal unsafe static std.dw* cyl(std.oa* h, std.dw* A_1)
    {
        *(int*) A_1 = *(int*) h;
        *(int*) ((nint) A_1 + 4) = 0;
        return A_1;
    }

    internal unsafe static void cym(std.oa* h)
    {
        dhj((std.tx*) h);
    }

    /// <summary>
    /// Both this method and cyo return the length field stored at offset 16 of the string object.
    /// </summary>
    internal unsafe static uint cyn(std.go* h)
    {
        return (uint) *(int*) ((nint) h + 16);
    }

    internal unsafe static uint cyo(std.go* h)
    {
        return (uint) *(int*) ((nint) h + 16);
    }

    internal unsafe static char* cyp(std.go* h)
    {
        return dcp((std.sf*) h);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool cyt(std.ge* h)
    {
        // Reports true only when the length at offset 16 is zero.
        return (byte) (*(int*) ((nint) h + 16) == 0 ? 1 : 0) != 0;
    }

    internal unsafe static uint cyu(std.ge* h)
    {
        return (uint) *(int*) ((nint) h + 16);
    }

    internal unsafe static sbyte* cyv(std.ge* h)
    {
        return dda((std.sg*) h);
    }

    internal unsafe static sbyte* cyw(std.ge* h)
    {
        return dda((std.sg*) h);
    }

    /// <summary>
    /// Empties the string in place by setting the length to 0 and writing a terminator at the first
    /// character returned by fwj. The storage is kept.
    /// </summary>
    internal unsafe static void cyx(std.ge* h)
    {
        *(int*) ((nint) h + 16) = 0;
        *fwj((std.sg*) h) = 0;
    }

    /// <summary>
    /// Assigns the contents of _Right into h. It passes _Right's characters and its length at
    /// offset 16 to dcu.
    /// </summary>
    internal unsafe static std.ge* cyy(std.ge* h, std.ge* _Right)
    {
        // Self-assignment returns early, so dcu is never handed a source that aliases its own
        // destination.
        if (h == _Right)
        {
            return h;
        }

        uint v = (uint) *(int*) ((nint) _Right + 16);
        dcu(h, dda((std.sg*) _Right), v);
        return h;
    }

    /// <summary>
    /// Self-assignment returns early. Otherwise dcs runs on h before dcw takes over _Right, and
    /// that order must be kept.
    /// </summary>
    internal unsafe static std.ge* fvt(std.ge* h, std.ge* _Right)
    {
        if (h == _Right)
        {
            return h;
        }

        dcs(h);
        dcw(h, _Right);
        return h;
    }

    internal unsafe static std.my* czc(std.my* h, std.mw* A_0, std._Container_base0* A_1)
    {
        *(int*) h = (int) A_0;
        return h;
    }

    /// <summary>
    /// Builds a bit position from a word pointer and a bit offset of 0. das below has the same
    /// layout.
    /// </summary>
    internal unsafe static std.dw* czg(std.dw* h, uint* A_0, std._Container_base0* A_1)
    {
        *(int*) h = (int) A_0;
        *(int*) ((nint) h + 4) = 0;
        return h;
    }

    internal unsafe static void czh(std.sb* h)
    {
    }

    internal unsafe static void czi(std.sc* h)
    {
    }

    internal unsafe static void czj(std.sf* h)
    {
    }

    internal unsafe static void czk(std.sg* h)
    {
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool czl(std.qz.sentry* h)
    {
        // Reads the flag byte at offset 4 of the sentry; any non-zero byte counts as true.
        return *((byte*) h + 4) != 0;
    }

    internal unsafe static sbyte* czo(sbyte* _Val)
    {
        return _Val;
    }

    internal unsafe static long czp(std.oq* h)
    {
        // Returns the sum of the two 64-bit fields at offsets 0 and 8. For example, 100 and 24
        // give 124.
        return *(long*) ((nint) h + 8) + *(long*) h;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool czt(Poco.sp* h)
    {
        // True when the 32-bit field at offset 12 is non-zero.
        var v = *(int*) ((nint) h + 12) == 0 ? 0 : 1;
        return (byte) v != 0;
    }

    internal unsafe static void czu(Poco.sp* h)
    {
        // The event object sits 16 bytes into h and is handed to frs at that address.
        frs((Poco.EventImpl*) ((nint) h + 16));
    }

    internal unsafe static uint czw(std.mt* h)
    {
        // Subtracts the begin pointer at offset 0 from the end pointer at offset 8 and shifts
        // right by 3, giving a count of 8-byte elements. A 24-byte span yields 3.
        return (uint) (*(int*) ((nint) h + 8) - *(int*) h >> 3);
    }

    internal unsafe static uint czx(std.mt* h)
    {
        // Fixed limit, equal to 2^29 − 1. ded returns the same value.
        return 536870911u;
    }

    /// <summary>
    /// Calls cjv on the pointer at offset 4 only when it is non-zero; the pointer at offset 0 is
    /// returned by czz.
    /// </summary>
    internal unsafe static void czy(std.sq* h)
    {
        uint v = (uint) *(int*) ((nint) h + 4);
        if (v != 0u)
        {
            cjv(v);
        }
    }

    internal unsafe static StickerPackageData* czz(std.sq* h)
    {
        return (StickerPackageData*) *(int*) h;
    }

    /// <summary>
    /// Same release pattern as czy, applied to the field at offset 4 of this handle type.
    /// </summary>
    internal unsafe static void daa(std.sr* h)
    {
        uint v = (uint) *(int*) ((nint) h + 4);
        if (v != 0u)
        {
            cjv(v);
        }
    }

    internal unsafe static LoggedUser* dab(std.sr* h)
    {
        return (LoggedUser*) *(int*) h;
    }

    /// <summary>
    /// Swaps the first 32-bit fields of h and result through a temporary.
    /// </summary>
    internal unsafe static void dac(Poco.mu* h, Poco.mu* result)
    {
        var _Val = *(int*) h;
        *(int*) h = *(int*) result;
        *(int*) result = _Val;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool dad(std.mv* h, std.mv* _Right)
    {
        // Two positions are equal exactly when their stored pointers at offset 0 match.
        return (byte) (*(int*) h == *(int*) _Right ? 1 : 0) != 0;
    }

    internal unsafe static std.mv* dae(std.mv* h, std.mw* _Parg, std._Container_base0* _Pvector)
    {
        *(int*) h = (int) _Parg;
        return h;
    }

    /// <summary>
    /// Converts a null-terminated 16-bit string to multibyte text in the given code page, writing
    /// into the buffer pointer at h. A null input yields a null buffer pointer and nothing else
    /// happens.
    /// </summary>
    internal unsafe static void dag(ATL.mz* h, char* psz, uint nConvertCodePage)
    {
        if (psz == null)
        {
            *(int*) h = 0;
            return;
        }

        var p = psz;
        if (*((ushort*) psz + 0) != 0)
        {
            do
            {
                p = p + 2 / 2;
            } while (*((ushort*) p + 0) != 0);
        }

        // v counts characters including the terminator, and n allows 4 output bytes per character.
        // For "ab", v = 3 and n = 12. dlx is given the inline area at h+4 and the value 128.
        var v = (int) (((nint) p - (nint) psz >> 1) + 1);
        var n = v << 2;
        dlx((sbyte**) h, n, (sbyte*) h + 4 / 1, 128);
        // Passing v (not -1) makes the conversion include the terminator. A zero result means
        // failure.
        var v0 = 0 == WideCharToMultiByte(nConvertCodePage, 0u, psz, v, *(int*) h, n, null, null);
        if (v0)
        {
            // Only when GetLastError reports 122 does the code ask for the needed size, regrow,
            // and try once more. A success on that retry returns directly.
            var v1 = GetLastError() == 122u;
            if (v1)
            {
                n = WideCharToMultiByte(nConvertCodePage, 0u, psz, v, 0, 0, null, null);
                dlx((sbyte**) h, n, (sbyte*) h + 4 / 1, 128);
                if (0 != WideCharToMultiByte(nConvertCodePage, 0u, psz, v, *(int*) h, n, null, null))
                {
                    return;
                }
            }

            // Every failure that is not recovered ends here. dke runs with the buffer and inline
            // area before clg is called.
            dke(*(int*) h, (sbyte*) h + 4 / 1, 128);
            clg();
        }
    }

    /// <summary>
    /// Mirror of dag: converts multibyte text in nCodePage to 16-bit characters. A null input
    /// clears the buffer pointer.
    /// </summary>
    internal unsafe static void dah(ATL.na* h, sbyte* psz, uint nCodePage)
    {
        if (psz == null)
        {
            *(int*) h = 0;
            return;
        }

        var p = psz;
        if (*psz != 0)
        {
            do
            {
                p = p + 1 / 1;
            } while (*p != 0);
        }

        // n counts bytes including the terminator. The first attempt sizes the output as n wide
        // characters, since no multibyte input yields more characters than it has bytes.
        var n = (int) ((nint) p - (nint) psz + 1);
        dly((char**) h, n, (char*) h + 4 / 2, 128);
        var v = 0 == MultiByteToWideChar(nCodePage, 0u, psz, n, *(int*) h, n);
        if (v)
        {
            var v0 = GetLastError() == 122u;
            if (v0)
            {
                // Size query with a zero-length output buffer. The retry then uses n0 as the
                // capacity.
                var n0 = MultiByteToWideChar(nCodePage, 0u, psz, n, 0, 0);
                dly((char**) h, n0, (char*) h + 4 / 2, 128);
                if (0 != MultiByteToWideChar(nCodePage, 0u, psz, n, *(int*) h, n0))
                {
                    return;
                }
            }

            // An unrecovered failure runs dkf on the buffer and the inline area at h+4 before clg.
            dkf(*(int*) h, (char*) h + 4 / 2, 128);
            clg();
        }
    }

    /// <summary>
    /// Replaces the pool pointer held at offset 0. When the new pointer equals the current one,
    /// nothing happens, so an object is never released and then kept. A non-null old pointer is
    /// passed to cqj before the new one is stored.
    /// </summary>
    internal unsafe static Poco.nh* dai(Poco.nh* h, Poco.Data.SessionPool* ptr)
    {
        var p = *(int*) h;
        var v = (nint) p == (nint) ptr;
        if (!v)
        {
            if (p != 0)
            {
                cqj((uint) p);
            }

            *(int*) h = (int) ptr;
        }

        return h;
    }

    internal unsafe static std.dx* das(std.dx* h, uint* _Ptr, std._Container_base0* _Mypvbool)
    {
        *(int*) h = (int) _Ptr;
        *(int*) ((nint) h + 4) = 0;
        return h;
    }

    /// <summary>
    /// Destroys through dhj and frees 16 bytes. A null pObj is ignored.
    /// </summary>
    internal unsafe static void dat(std.oa* pObj)
    {
        if (pObj != null)
        {
            dhj((std.tx*) pObj);
            delete((void*) pObj, 16u);
        }
    }

    /// <summary>
    /// dau and fvv both return the address of the count field at offset 16. dav returns the address
    /// of the start field at offset 12.
    /// </summary>
    internal unsafe static uint* dau(std.nx* h)
    {
        return (uint*) h + 16 / 4;
    }

    internal unsafe static uint* fvv(std.nx* h)
    {
        return (uint*) h + 16 / 4;
    }

    internal unsafe static uint* dav(std.nx* h)
    {
        return (uint*) h + 12 / 4;
    }

    internal unsafe static std.sv* daw(std.nx* h)
    {
        return (std.sv*) h;
    }

    internal unsafe static std.sy* dax(std.nx* h)
    {
        return (std.sy*) h;
    }

    internal unsafe static void day(std.nx* h)
    {
    }

    /// <summary>
    /// Repeatedly calls dba until the count at offset 16 reaches zero. It then calls den only when
    /// the field at offset 4 is non-zero, so an object with nothing stored there skips that step.
    /// </summary>
    internal unsafe static void daz(std.nx* h)
    {
        var p = (int*) ((nint) h + 16);
        while (*p != 0)
        {
            dba(h);
        }

        var v = *(int*) ((nint) h + 4) != 0;
        if (v)
        {
            den(h);
        }
    }

    /// <summary>
    /// Drops one from the count at offset 16. When the count reaches zero, the start offset at 12
    /// is reset to 0, so the next element begins at the front again.
    /// </summary>
    internal unsafe static void dba(std.nx* h)
    {
        *(int*) ((nint) h + 16) = *(int*) ((nint) h + 16) - 1;
        var v = *(int*) ((nint) h + 16) == 0;
        if (v)
        {
            *(int*) ((nint) h + 12) = 0;
        }
    }

    internal unsafe static std.td* dbn(std.ob* h)
    {
        return (std.td*) h;
    }

    internal unsafe static std.te* dbo(std.ob* h)
    {
        return (std.te*) h;
    }

    /// <summary>
    /// Same drain-then-release order as daz. dey runs until the count at offset 16 is zero, then
    /// dex runs if offset 4 is set.
    /// </summary>
    internal unsafe static void dbp(std.ob* h)
    {
        var p = (int*) ((nint) h + 16);
        while (*p != 0)
        {
            dey(h);
        }

        var v = *(int*) ((nint) h + 4) != 0;
        if (v)
        {
            dex(h);
        }
    }

    internal unsafe static std.tf* dbq(std.oc* h)
    {
        return (std.tf*) h;
    }

    internal unsafe static std.tg* dbr(std.oc* h)
    {
        return (std.tg*) h;
    }

    /// <summary>
    /// Same pattern for this container: dfe runs until empty, then dfd runs when offset 4 is
    /// non-zero.
    /// </summary>
    internal unsafe static void dbs(std.oc* h)
    {
        var p = (int*) ((nint) h + 16);
        while (*p != 0)
        {
            dfe(h);
        }

        var v = *(int*) ((nint) h + 4) != 0;
        if (v)
        {
            dfd(h);
        }
    }

    internal unsafe static std.th* dbu(std.mp* h)
    {
        return (std.th*) h;
    }

    internal unsafe static std.th* fwb(std.mp* h)
    {
        return (std.th*) h;
    }

    internal unsafe static std.th* dbw(std.th* h, std.th* _Al)
    {
        return h;
    }

    internal unsafe static std.tn* dbx(std.ok* h)
    {
        return (std.tn*) h;
    }

    internal unsafe static std.tp* dby(std.ok* h)
    {
        return (std.tp*) h;
    }

    internal unsafe static std.tp* fwd(std.ok* h)
    {
        return (std.tp*) h;
    }

    internal unsafe static std.tp* dbz(std.tp* h, std.tp* _Al)
    {
        return h;
    }

    internal unsafe static std.rx* dca(std.om* h)
    {
        return (std.rx*) h;
    }

    internal unsafe static std.rx* fwe(std.om* h)
    {
        return (std.rx*) h;
    }

    internal unsafe static std.tr* dcb(std.om* h)
    {
        return (std.tr*) h;
    }

    internal unsafe static std.tr* fwf(std.om* h)
    {
        return (std.tr*) h;
    }

    internal unsafe static std.tr* dcc(std.tr* h, std.tr* _Al)
    {
        return h;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static ATL.ji* dcg(ATL.ji* h, ATL.ji* strSrc)
    {
        // Same header logic as cyb: the data header sits 16 bytes before the characters, and dfo's
        // result is stored back advanced by 16.
        var p = (ATL.CStringData*) (*(int*) strSrc - 16);
        *(int*) h = (int) ((nint) dfo(p) + 16);
        return h;
    }

    internal unsafe static uint* dci(std.tx* h)
    {
        return (uint*) *(int*) h;
    }

    internal unsafe static void dcj(std.ty* h)
    {
        dhj((std.tx*) h);
    }

    internal unsafe static std.sy* dck(std.sy* h)
    {
        return h;
    }

    internal unsafe static std.uc* dcl(std.go* h)
    {
        return (std.uc*) h;
    }

    internal unsafe static std.uc* fwg(std.go* h)
    {
        return (std.uc*) h;
    }

    internal unsafe static void dco(std.sf._Bxty* h)
    {
    }

    internal unsafe static std.uc* dcq(std.uc* h, std.uc* _Al)
    {
        return h;
    }

    internal unsafe static std.ue* dcr(std.ge* h)
    {
        return (std.ue*) h;
    }

    internal unsafe static std.ue* fwi(std.ge* h)
    {
        return (std.ue*) h;
    }

    /// <summary>
    /// Sets the length at offset 16 to _New_size and writes a zero byte at that index of the buffer
    /// from fwj. The string stays terminated, and the caller must make sure the buffer holds
    /// _New_size + 1 bytes.
    /// </summary>
    internal unsafe static void dct(std.ge* h, uint _New_size)
    {
        *(int*) ((nint) h + 16) = (int) _New_size;
        *((sbyte*) fwj((std.sg*) h) + _New_size) = 0;
    }

    /// <summary>
    /// Resets to the empty state: length 0, capacity field 15, and a terminator in the first byte.
    /// In this state dcz reports false.
    /// </summary>
    internal unsafe static void dcx(std.ge* h)
    {
        *(int*) ((nint) h + 16) = 0;
        *(int*) ((nint) h + 20) = 15;
        *((sbyte*) h + 0 / 1) = (sbyte) 0;
    }

    internal unsafe static void dcy(std.sg._Bxty* h)
    {
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool dcz(std.sg* h)
    {
        // True when the capacity field at offset 20 exceeds 15, which is above the value dcx
        // stores for an empty string.
        return (uint) *(int*) ((nint) h + 20) > 15u;
    }

    internal unsafe static std.ue* ddb(std.ue* h, std.ue* _Al)
    {
        return h;
    }

    /// <summary>
    /// Returns a pointer to the larger of the two pointed-to values. On a tie it returns _Left; for
    /// example, with 7 and 7 the result is _Left.
    /// </summary>
    internal unsafe static uint* ddd(uint* _Left, uint* _Right)
    {
        uint* p;
        var v = (uint) (*_Left) >= (uint) (*_Right);
        if (v)
        {
            p = _Left;
        }
        else
        {
            p = _Right;
        }

        return p;
    }

    internal unsafe static std.ue* dde(std.ue* h)
    {
        return h;
    }

    internal static int ddf()
    {
        return -1;
    }

    /// <summary>
    /// Maps -1, the value ddf returns, to 0 and leaves every other value unchanged.
    /// </summary>
    internal static int ddg(int _Meta)
    {
        int v;
        var v0 = _Meta == -1;
        if (v0)
        {
            v = 0;
        }
        else
        {
            v = _Meta;
        }

        return v;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ddh(int _Left, int _Right)
    {
        return (byte) (_Left == _Right ? 1 : 0) != 0;
    }

    /// <summary>
    /// Widens through byte, so every character yields 0..255. For example, (sbyte)-1 gives 255, and
    /// the result can never equal the -1 from ddf.
    /// </summary>
    internal static int ddi(sbyte _Ch)
    {
        return (byte) _Ch;
    }

    internal static sbyte ddj(int _Meta)
    {
        return (sbyte) _Meta;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ddk(sbyte _Left, sbyte _Right)
    {
        return (byte) (_Left == _Right ? 1 : 0) != 0;
    }

    /// <summary>
    /// Counts bytes up to the terminator, which is not included. "abc" gives 3 and an empty string
    /// gives 0.
    /// </summary>
    internal unsafe static uint ddl(sbyte* _First)
    {
        var p = _First;
        if (*_First != 0)
        {
            do
            {
                p = p + 1 / 1;
            } while (*p != 0);
        }

        return (uint) (int) ((nint) p - (nint) _First);
    }

    internal unsafe static sbyte* ddm(sbyte* _First1, sbyte* _First2, uint _Count)
    {
        memmove(_First1, _First2, _Count);
        return _First1;
    }

    /// <summary>
    /// Same as ddl for 16-bit characters. The byte distance is halved, so "abc" gives 3.
    /// </summary>
    internal unsafe static uint ddo(char* _First)
    {
        var p = _First;
        if (*_First != 0)
        {
            do
            {
                p = p + 2 / 2;
            } while (*p != 0);
        }

        return (uint) (int) ((nint) p - (nint) _First >> 1);
    }

    /// <summary>
    /// Runs frr on the counter. The 4-byte object is deleted only when bit 0 of A_0 is set, and h
    /// is returned either way.
    /// </summary>
    internal unsafe static void* ddq(Poco.ReferenceCounter* h, uint A_0)
    {
        frr((Poco.AtomicCounter*) h);
        var v = (A_0 & 1u) != 0u;
        if (v)
        {
            delete((void*) h, 4u);
        }

        return (void*) h;
    }

    /// <summary>
    /// Runs dhj, then frees the 16-byte object only when bit 0 of A_0 is set.
    /// </summary>
    internal unsafe static void* ddr(std.oa* h, uint A_0)
    {
        dhj((std.tx*) h);
        var v = (A_0 & 1u) != 0u;
        if (v)
        {
            delete((void*) h, 16u);
        }

        return (void*) h;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static std.th* dds(std.th* h, std.th* A_0)
    {
        return h;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static std.tp* ddt(std.tp* h, std.tp* A_0)
    {
        return h;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static std.tr* ddu(std.tr* h, std.tr* A_0)
    {
        return h;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static std.uc* ddv(std.uc* h, std.uc* A_0)
    {
        return h;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static std.ue* dde(std.ue* h, std.ue* A_0)
    {
        return h;
    }

    internal unsafe static void ddw(Poco.ReferenceCounter* h)
    {
        frr((Poco.AtomicCounter*) h);
    }

    internal unsafe static std.uw* dec(std.mt* h)
    {
        return (std.uw*) h;
    }

    internal unsafe static uint ded(std.uw* A_0)
    {
        return 536870911u;
    }

    internal unsafe static void def(std.mv* h, std.mv* _Right)
    {
    }

    internal unsafe static std.uz* deg(std.mx* h)
    {
        return (std.uz*) h;
    }

    /// <summary>
    /// Moves the bit position by _Off through dej and returns the same handle.
    /// </summary>
    internal unsafe static std.dw* dei(std.dw* h, int _Off)
    {
        dej((std.dx*) h, _Off);
        return h;
    }

    /// <summary>
    /// Moves a position held as a word pointer at offset 0 and a bit index 0..31 at offset 4,
    /// forward or backward by _Off bits.
    /// </summary>
    internal unsafe static std.dx* dej(std.dx* h, int _Off)
    {
        uint v;
        var v0 = _Off < 0;
        if (v0)
        {
            v = (uint) *(int*) ((nint) h + 4);
            // This branch handles a backward move that crosses below bit 0 of the current word.
            // From bit 3 with _Off = -5, n = -2. The pointer moves back (0 + 1) × 4 = 4 bytes, and
            // the new bit is -2 & 31 = 30.
            var v1 = v < (uint) -_Off;
            if (v1)
            {
                var n = _Off + (int) v;
                *(int*) h = *(int*) h + (-4 - ((int) ((uint) (-1 - n) >> 5) << 2));
                *(int*) ((nint) h + 4) = n & 31;
                return h;
            }
        }

        // In every other case unsigned addition gives the absolute bit count. From bit 30 with
        // _Off = 5, v = 35, so the pointer advances 4 bytes to bit 3. From bit 10 with _Off = -3,
        // the addition wraps to 7, which stays in the same word.
        v = (uint) _Off + (uint) *(int*) ((nint) h + 4);
        *(int*) h = *(int*) h + (int) ((v >> 5) << 2);
        *(int*) ((nint) h + 4) = (int) (v & 31u);
        return h;
    }

    /// <summary>
    /// Stores a word pointer and bit offset as given. The offset is not normalized here.
    /// </summary>
    internal unsafe static std.va* dek(std.va* h, uint* _Ptr, uint _Off, std._Container_base0* _Mypvbool)
    {
        *(int*) h = (int) _Ptr;
        *(int*) ((nint) h + 4) = (int) _Off;
        return h;
    }

    internal unsafe static std.sy* del(std.vb* h)
    {
        return (std.sy*) h;
    }

    internal unsafe static bool*** dem(std.nx* h)
    {
        return (bool***) ((nint) h + 4);
    }

    internal unsafe static std.sv* fvx(std.nx* h)
    {
        return (std.sv*) h;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool deo(std.nx* h)
    {
        // Empty when the count at offset 16 is zero. dez and dff apply the same test to their own
        // types.
        return (byte) (*(int*) ((nint) h + 16) == 0 ? 1 : 0) != 0;
    }

    /// <summary>
    /// Turns an element offset into a block slot. Shifting right by 4 groups 16 offsets per block,
    /// and the result is masked with the value at offset 8 minus one. With 8 at offset 8 and _Off =
    /// 37: 37 &gt;&gt; 4 = 2, and 7 &amp; 2 = 2.
    /// </summary>
    internal unsafe static int deq(std.sv* h, uint _Off)
    {
        return *(int*) ((nint) h + 8) - 1 & (int) (_Off >> 4);
    }

    internal unsafe static std.te* deu(std.vd* h)
    {
        return (std.te*) h;
    }

    internal unsafe static Json.Reader.ErrorInfo*** dev(std.ob* h)
    {
        return (Json.Reader.ErrorInfo***) ((nint) h + 4);
    }

    internal unsafe static void dew(std.ob* h)
    {
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool dez(std.ob* h)
    {
        return (byte) (*(int*) ((nint) h + 16) == 0 ? 1 : 0) != 0;
    }

    internal unsafe static std.tg* dfa(std.ve* h)
    {
        return (std.tg*) h;
    }

    internal unsafe static Json.Value**** dfb(std.oc* h)
    {
        return (Json.Value****) ((nint) h + 4);
    }

    internal unsafe static void dfc(std.oc* h)
    {
    }

    /// <summary>
    /// Removes the last element. Its index is the start at offset 12 plus the count at offset 16,
    /// minus 1, and that index is handed to dhe before the count drops. When the count reaches
    /// zero, the start resets to 0, as in dba.
    /// </summary>
    internal unsafe static void dfe(std.oc* h)
    {
        dhe((std.tf*) h, (uint) (*(int*) ((nint) h + 16) + *(int*) ((nint) h + 12) - 1));
        *(int*) ((nint) h + 16) = *(int*) ((nint) h + 16) - 1;
        var v = *(int*) ((nint) h + 16) == 0;
        if (v)
        {
            *(int*) ((nint) h + 12) = 0;
        }
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool dff(std.oc* h)
    {
        return (byte) (*(int*) ((nint) h + 16) == 0 ? 1 : 0) != 0;
    }

    internal unsafe static std.th* dfg(std.vf* h)
    {
        return (std.th*) h;
    }

    internal unsafe static std.th* fwn(std.vf* h)
    {
        return (std.th*) h;
    }

    internal unsafe static std.tp* dfj(std.vg* h)
    {
        return (std.tp*) h;
    }

    internal unsafe static std.tp* fwo(std.vg* h)
    {
        return (std.tp*) h;
    }

    internal unsafe static std.tn* fwc(std.ok* h)
    {
        return (std.tn*) h;
    }

    internal unsafe static std.tr* dfl(std.vh* h)
    {
        return (std.tr*) h;
    }

    internal unsafe static std.tr* fwp(std.vh* h)
    {
        return (std.tr*) h;
    }

    /// <summary>
    /// Rebuilds mode bits into a new set. If bit 1 is clear, the base is 4. If bit 2 is clear, 2 is
    /// added; bit 8 carries over as 8, and bit 4 becomes 16. For example, mode 1 gives 2, mode 0
    /// gives 6, and mode 12 gives 30.
    /// </summary>
    internal static int dfn(int _Mode)
    {
        var n = 0;
        int v;
        var v0 = (_Mode & 1) != 0;
        if (v0)
        {
            v = n;
        }
        else
        {
            v = 4;
        }

        n = v;
        var v1 = (_Mode & 2) == 0;
        if (v1)
        {
            n = n | 2;
        }

        var v2 = (_Mode & 8) != 0;
        if (v2)
        {
            n = n | 8;
        }

        var v3 = (_Mode & 4) != 0;
        if (v3)
        {
            n = n | 16;
        }

        return n;
    }

    /// <summary>
    /// Steps back 16 bytes from the character pointer to its data header; dfq is the inverse.
    /// </summary>
    internal unsafe static ATL.CStringData* dfp(ATL.ji* h)
    {
        return (ATL.CStringData*) (*(int*) h - 16);
    }

    internal unsafe static void dfq(ATL.ji* h, ATL.CStringData* pData)
    {
        *(int*) h = (int) ((nint) pData + 16);
    }

    internal unsafe static std.vl* dfr(std.tx* h)
    {
        return (std.vl*) h;
    }

    internal unsafe static void dfs(std.tx* h)
    {
        dhj(h);
    }

    internal unsafe static std.uc* dft(std.sb* h)
    {
        return (std.uc*) h;
    }

    internal unsafe static std.uc* fwq(std.sb* h)
    {
        return (std.uc*) h;
    }

    internal unsafe static void dfu(std.go* h, std.go* _Right)
    {
    }

    internal unsafe static void dfw(std.sf._Bxty* h)
    {
    }

    internal unsafe static void dfx(std.sf* h)
    {
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool dfy(std.sf* h)
    {
        // Same capacity test as dcz for the 16-bit character string, with 7 as the threshold.
        return (uint) *(int*) ((nint) h + 20) > 7u;
    }

    internal unsafe static std.ue* dfz(std.sc* h)
    {
        return (std.ue*) h;
    }

    internal unsafe static std.ue* fwr(std.sc* h)
    {
        return (std.ue*) h;
    }

    internal unsafe static void dga(std.ge* h, std.ge* _Right)
    {
    }

    internal unsafe static void dgc(std.sg._Bxty* h)
    {
    }

    /// <summary>
    /// Calls dhm when _Off is past the length at offset 16. An offset equal to the length passes
    /// the check.
    /// </summary>
    internal unsafe static void dge(std.sg* h, uint _Off)
    {
        var v = (uint) *(int*) ((nint) h + 16) < _Off;
        if (v)
        {
            dhm();
        }
    }

    internal unsafe static void dgf(std.sg* h)
    {
    }

    internal unsafe static void dgg(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    internal unsafe static void dgh(char* _Left, char* _Right)
    {
        *_Left = *_Right;
    }

    /// <summary>
    /// Copies the fields at offsets 0 and 8 from A_0, but sets offset 4 to 0 instead of copying it.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static std.lh* dgi(std.lh* h, std.lh* A_0)
    {
        *(int*) ((nint) h + 4) = 0;
        *(int*) h = *(int*) A_0;
        *(int*) ((nint) h + 8) = *(int*) ((nint) A_0 + 8);
        return h;
    }

    /// <summary>
    /// Copies the word pointer and the bit offset of a position into h.
    /// </summary>
    internal unsafe static std.vq* dgk(std.vq* h, std.va* _Right)
    {
        *(int*) h = *((int*) _Right + 0 / 4);
        *(int*) ((nint) h + 4) = *((int*) _Right + 4 / 4);
        return h;
    }

    /// <summary>
    /// Null-checked teardown: runs dia, then frees 12 bytes. dgm does the same with dhz.
    /// </summary>
    internal unsafe static void dgl(std.tc* pObj)
    {
        if (pObj != null)
        {
            dia(pObj);
            delete((void*) pObj, 12u);
        }
    }

    internal unsafe static void dgm(std.ta* pObj)
    {
        if (pObj != null)
        {
            dhz(pObj);
            delete((void*) pObj, 12u);
        }
    }

    internal unsafe static std.uw* dgn(std.vt* h)
    {
        return (std.uw*) h;
    }

    internal unsafe static std.uz* dgo(std.vu* h)
    {
        return (std.uz*) h;
    }

    internal unsafe static int dgp(std.nx* h)
    {
        return *(int*) ((nint) h + 8);
    }

    internal unsafe static uint* dgq(std.nx* h)
    {
        return (uint*) h + 8 / 4;
    }

    internal unsafe static int dgt(std.ob* h)
    {
        return *(int*) ((nint) h + 8);
    }

    internal unsafe static uint* dgu(std.ob* h)
    {
        return (uint*) h + 16 / 4;
    }

    internal unsafe static uint* fwu(std.ob* h)
    {
        return (uint*) h + 16 / 4;
    }

    internal unsafe static uint* dgv(std.ob* h)
    {
        return (uint*) h + 12 / 4;
    }

    internal unsafe static uint* dgw(std.ob* h)
    {
        return (uint*) h + 8 / 4;
    }

    internal unsafe static int dha(std.oc* h)
    {
        return *(int*) ((nint) h + 8);
    }

    internal unsafe static uint* dhb(std.oc* h)
    {
        return (uint*) h + 16 / 4;
    }

    internal unsafe static uint* fwv(std.oc* h)
    {
        return (uint*) h + 16 / 4;
    }

    internal unsafe static uint* dhc(std.oc* h)
    {
        return (uint*) h + 12 / 4;
    }

    internal unsafe static uint* dhd(std.oc* h)
    {
        return (uint*) h + 8 / 4;
    }

    internal static void dhh()
    {
        // Error path that passes a fixed code to clf.
        clf(-2147024882);
    }

    internal unsafe static std.vl* dhi(std.wb* h)
    {
        return (std.vl*) h;
    }

    /// <summary>
    /// Runs dia, then deletes the 12-byte object only if bit 0 of A_0 is set. dho does the same
    /// with dhz.
    /// </summary>
    internal unsafe static void* dhn(std.tc* h, uint A_0)
    {
        dia(h);
        var v = (A_0 & 1u) != 0u;
        if (v)
        {
            delete((void*) h, 12u);
        }

        return (void*) h;
    }

    internal unsafe static void* dho(std.ta* h, uint A_0)
    {
        dhz(h);
        var v = (A_0 & 1u) != 0u;
        if (v)
        {
            delete((void*) h, 12u);
        }

        return (void*) h;
    }

    /// <summary>
    /// Builds the single-bit mask for the stored bit index. Bit 5 gives 32.
    /// </summary>
    internal unsafe static uint dhp(std.vq* h)
    {
        return 1u << *(int*) ((nint) h + 4);
    }

    internal unsafe static uint* dhq(std.vq* h)
    {
        return (uint*) *(int*) h;
    }

    internal unsafe static void dhr(std.ta* h)
    {
        dhz(h);
    }

    internal unsafe static void dhs(std.tc* h)
    {
        dia(h);
    }

    internal unsafe static std.td* fvz(std.ob* h)
    {
        return (std.td*) h;
    }

    /// <summary>
    /// Masks _Off with the value at offset 8 minus one, without a shift. With 16 there, 21 maps to
    /// 5.
    /// </summary>
    internal unsafe static int dht(std.td* h, uint _Off)
    {
        return *(int*) ((nint) h + 8) - 1 & (int) _Off;
    }

    internal unsafe static std.tf* fwa(std.oc* h)
    {
        return (std.tf*) h;
    }

    /// <summary>
    /// Like dht but divides by 4 first. With 8 at offset 8, offset 37 gives 9 &amp; 7 = 1.
    /// </summary>
    internal unsafe static int dhu(std.tf* h, uint _Off)
    {
        return *(int*) ((nint) h + 8) - 1 & (int) (_Off >> 2);
    }

    internal unsafe static void dhv(std.rx* h, std.rw* _Ptr)
    {
    }

    internal static int dhw()
    {
        return 2147483647;
    }

    internal unsafe static void dhy(std.dx* h, std.dx* _Right)
    {
    }

    internal unsafe static std.ue* dic(std.ta* h)
    {
        return (std.ue*) h;
    }

    internal unsafe static std.we* did(std.tc* h)
    {
        return (std.we*) h;
    }

    internal unsafe static std.ue* dif(std.wg* h)
    {
        return (std.ue*) h;
    }

    internal unsafe static std.we* dig(std.wh* h)
    {
        return (std.we*) h;
    }

    /// <summary>
    /// Adds two unsigned values only when the sum fits in 32 bits. Otherwise it returns a negative
    /// error code and leaves ptResult unwritten. For example, 0xFFFFFFF0 + 0x20 fails. dik is
    /// identical.
    /// </summary>
    internal unsafe static int dij(uint* ptResult, uint tLeft, uint tRight)
    {
        var v = 4294967295u - tLeft < tRight;
        if (v)
        {
            return (int) -2147024362;
        }

        *(int*) ptResult = (int) (tLeft + tRight);
        return 0;
    }

    internal unsafe static int dik(uint* ptResult, uint tLeft, uint tRight)
    {
        var v = 4294967295u - tLeft < tRight;
        if (v)
        {
            return (int) -2147024362;
        }

        *(int*) ptResult = (int) (tLeft + tRight);
        return 0;
    }

    internal unsafe static void dil(ATL.pv* h)
    {
        cyd(h);
    }

    /// <summary>
    /// Signed version: the sum is written and 0 returned only when 2147483647 − tLeft is not less
    /// than tRight. Otherwise ptResult keeps its old value.
    /// </summary>
    internal unsafe static int dim(int* ptResult, int tLeft, int tRight)
    {
        if (2147483647 - tLeft < tRight)
        {
            return -2147024362;
        }

        *ptResult = tLeft + tRight;
        return 0;
    }

    /// <summary>
    /// Rounds n up to a multiple of nAlign; the mask works only when nAlign is a power of two. For
    /// n = 13 and nAlign = 8, 20 &amp; ~7 gives 16.
    /// </summary>
    internal static int din(int n, uint nAlign)
    {
        return (int) nAlign + n - 1 & ~((int) nAlign - 1);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool dio(std.ge* _Left, std.ge* _Right)
    {
        // Negation of dit.
        return (byte) (!dit(_Left, _Right) ? 1 : 0) != 0;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool dit(std.ge* _Left, std.ge* _Right)
    {
        uint v1;
        var v = (uint) *(int*) ((nint) _Right + 16);
        v1 = (uint) *(int*) ((nint) _Left + 16);
        return dwd(dda((std.sg*) _Left), v1, dda((std.sg*) _Right), v);
    }

    internal unsafe static void div(std.nx* h, std.dw _First, std.dw _Last)
    {
        dsp(h, _First, _Last);
    }

    internal unsafe static std.dw* diw(std.dw* _It)
    {
        return _It;
    }

    /// <summary>
    /// Appends the text of t to the stream 48 bytes into the implementation returned by fvp. The
    /// length is passed explicitly, so embedded zero bytes are written too. h is returned so calls
    /// can be chained.
    /// </summary>
    internal unsafe static Poco.Data.Statement* dix(Poco.Data.Statement* h, std.ge* t)
    {
        var impl = (Poco.Data.StatementImpl*) fvp((Poco.np*) h);
        var str = dda((std.sg*) t);
        var v = (uint) *(int*) ((nint) t + 16);
        dsr((std.qz*) ((nint) impl + 48), str, v);
        return h;
    }

    internal unsafe static IDBVersion* diz(std.mw* h)
    {
        return (IDBVersion*) *(int*) h;
    }

    /// <summary>
    /// Writes the string to _Ostr using its length at offset 16 rather than scanning for a
    /// terminator.
    /// </summary>
    internal unsafe static std.qz* dja(std.qz* _Ostr, std.ge* _Str)
    {
        var str = dda((std.sg*) _Str);
        var v = (uint) *(int*) ((nint) _Str + 16);
        return dsr(_Ostr, str, v);
    }

    /// <summary>
    /// Writes t to the same stream as dix, but as a raw zero-terminated char pointer through diy.
    /// dje and djf do the same for their types.
    /// </summary>
    internal unsafe static Poco.Data.Statement* djb(Poco.Data.Statement* h, a.dk* t)
    {
        diy((std.qz*) ((nint) fvp((Poco.np*) h) + 48), (sbyte*) t);
        return h;
    }

    internal unsafe static Poco.Data.Statement* dje(Poco.Data.Statement* h, a.dq* t)
    {
        diy((std.qz*) ((nint) fvp((Poco.np*) h) + 48), (sbyte*) t);
        return h;
    }

    internal unsafe static Poco.Data.Statement* djf(Poco.Data.Statement* h, a.dm* t)
    {
        diy((std.qz*) ((nint) fvp((Poco.np*) h) + 48), (sbyte*) t);
        return h;
    }
}
