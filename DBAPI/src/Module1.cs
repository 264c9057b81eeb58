/*
 * Gathers small unsafe helpers that work on native object layouts by reading and writing 32-bit
 * words, floats and 64-bit values at fixed byte offsets from a self pointer, playing the part of
 * constructors, destructors, accessors and moves. Win32 error numbers become HRESULTs by the same
 * bit recipe in HRESULT_FROM_WIN32, ThrowLastError, InitCriticalSection and InitGdiPlusState, and
 * several failing HRESULTs are handed to clf. Handles, registry keys and buffers move by copying
 * the word and then zeroing the source, so the source's later teardown finds nothing to release.
 * Some helpers chain: InitWinModule calls InitCriticalSection, DestroyGdiPlusState calls
 * ReleaseGdiPlus, DestroyLc and DestroyLf call TidyOm and TidyOk, and DestroyMq calls a
 * DestroyWithProxy overload. Many members have empty bodies or return self unchanged.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Placement form: nothing is allocated, and size and tag are ignored. The caller's storage at
    /// _Where comes back as-is, so the caller keeps ownership of it.
    /// </summary>
    internal static unsafe void* @new(uint size, void* _Where, q.__clr_placement_new_t tag)
    {
        return _Where;
    }

    internal static unsafe void delete(void* pointer, void* place, q.__clr_placement_new_t tag)
    {
    }

    internal static unsafe int DeleteFile(char* lpFileName)
    {
        // Passes DeleteFileW's result straight through. The Win32 API makes it nonzero on success
        // and zero on failure.
        return DeleteFileW(lpFileName);
    }

    /// <summary>
    /// Turns a Win32 error number into an HRESULT. For example, x = 5 becomes 0x80070005, which is
    /// -2147024891 as an int, so callers can test the result with a simple "less than zero" check.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint x)
    {
        uint hr;
        // Read as signed, zero and any value with the top bit set (such as an existing HRESULT)
        // pass through unchanged.
        if ((int)x <= 0)
        {
            hr = x;
        }
        else
        {
            // Only the low 16 bits of x survive, so x = 0x10005 maps to the same HRESULT as x = 5.
            hr = ((x & 65535U) | 2147942400U);
        }
        return (int)hr;
    }

    internal static unsafe void* @new(uint _Size, void* _Where)
    {
        // Placement overload with no tag. Like the one above, it returns _Where and allocates
        // nothing.
        return _Where;
    }

    internal static unsafe void DestroyExceptionPtr(std.exception_ptr* self)
    {
        // Leaves the teardown of self's storage to __ExceptionPtrDestroy and touches no fields
        // itself.
        __ExceptionPtrDestroy((void*)self);
    }

    internal static unsafe std.exception_ptr* CopyExceptionPtr(std.exception_ptr* self, std.exception_ptr* _Rhs)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        // The two words are zeroed first so that __ExceptionPtrCopy starts from an empty value at
        // self. self is returned so calls can be chained.
        __ExceptionPtrCopy((void*)self, (void*)_Rhs);
        return self;
    }

    internal static unsafe void* AllocateBytes(uint _Bytes)
    {
        // Calls the one-argument @new, which is a different overload from the two placement forms
        // above, so this one does allocate.
        return @new(_Bytes);
    }

    /// <summary>
    /// The _Container_base0 helpers OrphanAll, SwapProxy and AllocateProxy, and AdoptContainer for
    /// _Iterator_base0, have empty bodies and leave memory unchanged.
    /// </summary>
    internal static unsafe void OrphanAll(std._Container_base0* self)
    {
    }

    internal static unsafe void SwapProxy(std._Container_base0* self, std._Container_base0* other)
    {
    }

    internal static unsafe void AllocateProxy(std._Container_base0* self, std._Fake_allocator* allocator)
    {
    }

    internal static unsafe void AdoptContainer(std._Iterator_base0* self, void* container)
    {
    }

    internal static unsafe std._Container_base0* GetContainer(std._Iterator_base0* self)
    {
        // Returns null whatever self holds, so a _Iterator_base0 never reports a container.
        return null;
    }

    internal static unsafe std._Container_proxy* InitContainerProxy(std._Container_proxy* self, std._Container_base12* _Mycont_)
    {
        *(int*)self = (int)_Mycont_;
        *(int*)((nint)self + 4) = 0;
        // The layout is two 32-bit words. The container pointer goes at offset 0 and the word at
        // offset 4 is zeroed.
        return self;
    }

    internal static unsafe std._Iterator_base12* CopyIteratorBase(std._Iterator_base12* self, std._Iterator_base12* _Right)
    {
        *(int*)((nint)self + 4) = 0;
        *(int*)self = *(int*)_Right;
        // Copies only the first word of _Right and zeroes the word at offset 4, so the copy does
        // not inherit _Right's second field.
        return self;
    }

    internal static unsafe std._Iterator_base12* AssignIteratorBase(std._Iterator_base12* self, std._Iterator_base12* _Right)
    {
        *(int*)self = *(int*)_Right;
        // Unlike CopyIteratorBase, assignment leaves self's word at offset 4 as it was and
        // replaces only the first word.
        return self;
    }

    internal static unsafe void OrphanAll(std._Container_base12* self)
    {
    }

    internal static unsafe std._Fake_proxy_ptr_impl* InitFakeProxy(std._Fake_proxy_ptr_impl* self, std._Fake_allocator* allocator, std._Container_base0* container)
    {
        // Returns self without storing allocator or container.
        return self;
    }

    internal static unsafe void DestroyFakeProxy(std._Fake_proxy_ptr_impl* self)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TypeInfoEquals(type_info* self, type_info* _Other)
    {
        // Both sides compare the data block that starts 4 bytes into the type_info. The result is
        // true only when __std_type_info_compare returns 0.
        return __std_type_info_compare((__std_type_info_data*)((nint)self + 4), (__std_type_info_data*)((nint)_Other + 4)) == 0;
    }

    internal static unsafe void DestroyRefCountBase(std._Ref_count_base* self)
    {
    }

    internal static unsafe void* GetDeleter(std._Ref_count_base* self, type_info* type)
    {
        // Returns null for any type, so callers always find no deleter.
        return null;
    }

    internal static unsafe std._Ref_count_base* InitRefCountBase(std._Ref_count_base* self)
    {
        *(int*)((nint)self + 4) = 1;
        *(int*)((nint)self + 8) = 1;
        // Both counts, at offsets 4 and 8, start at 1. The word at offset 0 is left untouched.
        return self;
    }

    internal static unsafe std.gp* CopyGp(std.gp* self, std.gp* other)
    {
        // Returns self without reading other.
        return self;
    }

    internal static unsafe int MultiplySize(uint* piResult, uint iLeft, uint iRight)
    {
        // Multiplying in 64 bits catches a product that would wrap in 32 bits. For example, 65536
        // * 65536 = 4294967296 exceeds 4294967295.
        ulong product = (ulong)iLeft * (ulong)iRight;
        if (product > (ulong)uint.MaxValue)
        {
            // On overflow, a negative failure code is returned and *piResult is left unchanged. On
            // success, the product is written and 0 is returned.
            return -2147024362;
        }
        *(int*)piResult = (int)product;
        return 0;
    }

    internal static unsafe int MultiplyCount(uint* piResult, uint iLeft, uint iRight)
    {
        // Same check as MultiplySize: for example, 70000 * 70000 = 4900000000 overflows, while
        // 1000 * 1000 = 1000000 is written out.
        ulong product = (ulong)iLeft * (ulong)iRight;
        if (product > (ulong)uint.MaxValue)
        {
            return -2147024362;
        }
        *(int*)piResult = (int)product;
        return 0;
    }

    /// <summary>
    /// This InitTraits overload and the others that follow return self without reading text.
    /// </summary>
    internal static unsafe ATL.gq* InitTraits(ATL.gq* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.gs* InitTraits(ATL.gs* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.gu* InitTraits(ATL.gu* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.gw* InitTraits(ATL.gw* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.gy* InitTraits(ATL.gy* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.ha* InitTraits(ATL.ha* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.hc* InitTraits(ATL.hc* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.he* InitTraits(ATL.he* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.hg* InitTraits(ATL.hg* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.hi* InitTraits(ATL.hi* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.hk* InitTraits(ATL.hk* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.hm* InitTraits(ATL.hm* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.ho* InitTraits(ATL.ho* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.hq* InitTraits(ATL.hq* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.ht* InitTraits(ATL.ht* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.hv* InitTraits(ATL.hv* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.hx* InitTraits(ATL.hx* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.hz* InitTraits(ATL.hz* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.ib* InitTraits(ATL.ib* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.ie* InitTraits(ATL.ie* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.ih* InitTraits(ATL.ih* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.ij* InitTraits(ATL.ij* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.il* InitTraits(ATL.il* self, char* text)
    {
        return self;
    }

    internal static unsafe ATL.CAtlException* InitAtlException(ATL.CAtlException* self, int hr)
    {
        *(int*)self = hr;
        // The HRESULT is the object's only stored field, at offset 0.
        return self;
    }

    internal static void ThrowLastError()
    {
        // Reads the calling thread's last Win32 error, converts it with the same steps as
        // HRESULT_FROM_WIN32 and passes the result to clf. For example, error 2 reaches clf as
        // 0x80070002.
        uint iLastError = GetLastError();
        uint hr;
        // A last error of 0 stays 0, so clf is called with 0 in that case.
        if ((int)iLastError <= 0)
        {
            hr = iLastError;
        }
        else
        {
            hr = ((iLastError & 65535U) | 2147942400U);
        }
        clf((int)hr);
    }

    internal static unsafe void DestroyCriticalSection(ATL.CComCriticalSection* self)
    {
    }

    /// <summary>
    /// A zero return from fqb counts as failure. The last error is then converted to an HRESULT and
    /// returned; otherwise the result is 0.
    /// </summary>
    internal static unsafe int InitCriticalSection(ATL.CComCriticalSection* self)
    {
        int result = 0;
        if (fqb((_RTL_CRITICAL_SECTION*)self, 0U, 0U) == 0)
        {
            uint lastError = GetLastError();
            uint hr;
            if ((int)lastError <= 0)
            {
                hr = lastError;
            }
            else
            {
                hr = ((lastError & 65535U) | 2147942400U);
            }
            result = (int)hr;
        }
        return result;
    }

    internal static unsafe int TermCriticalSection(ATL.CComCriticalSection* self)
    {
        // Deletes the critical section and reports 0 whatever happened.
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
        return 0;
    }

    internal static unsafe HINSTANCE__* GetResourceInstance(ATL.CAtlBaseModule* self)
    {
        // The resource instance handle is stored in the word at offset 4.
        return (HINSTANCE__*)(*(int*)((nint)self + 4));
    }

    internal static unsafe ATL.CComBSTR* CopyBstr(ATL.CComBSTR* self, ATL.CComBSTR* src)
    {
        // Duplicates src's string with CopyBstrValue before storing it.
        char* bSTR = CopyBstrValue(src);
        *(int*)self = (int)bSTR;
        // A null source legitimately yields null. Only a non-null source paired with a null copy
        // is treated as failure and passed to clf.
        if (*(int*)src != 0 && (bSTR == null))
        {
            clf(-2147024882);
        }
        return self;
    }

    internal static unsafe char* CopyBstrValue(ATL.CComBSTR* self)
    {
        uint bstr = (uint)(*(int*)self);
        if (bstr == 0)
        {
            return null;
        }
        // The byte length taken from SysStringByteLen is copied with SysAllocStringByteLen, so the
        // copy does not depend on a terminator and keeps embedded zero characters. A null input
        // returns null without allocating.
        return SysAllocStringByteLen((char*)(*(int*)self), SysStringByteLen(bstr));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsBstrEmpty(ATL.CComBSTR* self)
    {
        // True only for a null pointer; a non-null string of length zero counts as not empty.
        return (*(int*)self == 0);
    }

    internal static unsafe ATL.CComVariant* CopyVariant(ATL.CComVariant* self, ATL.CComVariant* varSrc)
    {
        *(short*)self = 0;
        // The type field was zeroed just before, so VariantCopy treats self as empty rather than
        // clearing whatever bytes it held.
        int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
        // On failure, type tag 10 is written with hr at offset 8, so the variant keeps the error
        // code before clf is called.
        if (hr < 0)
        {
            *(short*)self = 10;
            *(int*)((nint)self + 8) = hr;
            clf(hr);
        }
        return self;
    }

    internal static unsafe int InternalCopyVariant(ATL.CComVariant* self, tagVARIANT* pSrc)
    {
        // Returns VariantCopy's HRESULT and throws nothing. The type field is not zeroed first, so
        // self's existing content is handed to VariantCopy.
        return VariantCopy((tagVARIANT*)self, pSrc);
    }

    internal static unsafe void InternalCopyVariantOrThrow(ATL.CComVariant* self, tagVARIANT* pSrc)
    {
        // Records failure the same way as CopyVariant (tag 10, hr at offset 8, then clf), but does
        // not pre-clear self.
        int hr = VariantCopy((tagVARIANT*)self, pSrc);
        if (hr < 0)
        {
            *(short*)self = 10;
            *(int*)((nint)self + 8) = hr;
            clf(hr);
        }
    }

    internal static unsafe ATL.CHandle* MoveHandle(ATL.CHandle* self, ATL.CHandle* source)
    {
        // The handle is read into a local, then the source is zeroed, then self is written. If
        // self and source are the same object, the handle survives.
        void* handle = (void*)(*(int*)source);
        *(int*)source = 0;
        *(int*)self = (int)handle;
        return self;
    }

    /// <summary>
    /// Overwrites the field without closing a handle self may already hold.
    /// </summary>
    internal static unsafe void AttachHandle(ATL.CHandle* self, void* handle)
    {
        *(int*)self = (int)handle;
    }

    internal static unsafe void* DetachHandle(ATL.CHandle* self)
    {
        // The field is cleared, so the caller now owns the returned handle.
        int handle = *(int*)self;
        *(int*)self = 0;
        return (void*)handle;
    }

    internal static unsafe ATL.CAtlReleaseManagedClassFactories* InitReleaseManagedClassFactories(ATL.CAtlReleaseManagedClassFactories* self)
    {
        return self;
    }

    internal static unsafe void RegisterReleaseManagedClassFactories()
    {
        // Registers the address of cnq with _atexit_m.
        _atexit_m(&cnq);
    }

    internal static unsafe ATL.CRegKey* MoveRegKey(ATL.CRegKey* self, ATL.CRegKey* key)
    {
        // All three words (key at 0, samWOW64 at 4, transaction at 8) are read into locals before
        // any write. If self and key are the same object, it stays unchanged.
        uint samWOW64 = (uint)(*(int*)((nint)key + 4));
        void* mTransaction = (void*)(*(int*)((nint)key + 8));
        void* mKey = (void*)(*(int*)key);
        *(int*)key = 0;
        *(int*)((nint)key + 4) = 0;
        *(int*)((nint)key + 8) = 0;
        *(int*)self = (int)mKey;
        *(int*)((nint)self + 4) = (int)samWOW64;
        *(int*)((nint)self + 8) = (int)mTransaction;
        return self;
    }

    internal static unsafe HKEY__* DetachRegKey(ATL.CRegKey* self)
    {
        // All three fields are cleared and only the key is returned, so the caller takes over the
        // key.
        int key = *(int*)self;
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return (HKEY__*)key;
    }

    /// <summary>
    /// Sets a new key and zeroes the other two fields; an existing key in self is not closed.
    /// </summary>
    internal static unsafe void AttachRegKey(ATL.CRegKey* self, HKEY__* hKey)
    {
        *(int*)self = (int)hKey;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
    }

    internal static unsafe int InitWinModule(ATL._ATL_WIN_MODULE70* pWinModule)
    {
        // A null pointer, or a first field that is not 44, returns the same failure code before
        // any memory is written.
        if (pWinModule == null)
        {
            return -2147024809;
        }
        if (*(int*)pWinModule != 44)
        {
            return -2147024809;
        }
        *(int*)((nint)pWinModule + 28) = 0;
        // Clears the word at offset 28, then initializes the critical section 4 bytes in and
        // returns InitCriticalSection's HRESULT.
        return InitCriticalSection((ATL.CComCriticalSection*)((nint)pWinModule + 4));
    }

    internal static unsafe void* HeapAllocate(ATL.CWin32Heap* self, uint nBytes)
    {
        // The heap handle is stored at offset 4, and the call passes flags of 0.
        return HeapAlloc((void*)(*(int*)((nint)self + 4)), 0U, nBytes);
    }

    internal static unsafe void HeapRelease(ATL.CWin32Heap* self, void* p)
    {
        // A null p is skipped, so releasing null is a no-op.
        if (p != null)
        {
            HeapFree((void*)(*(int*)((nint)self + 4)), 0U, p);
        }
    }

    internal static unsafe uint HeapGetSize(ATL.CWin32Heap* self, void* p)
    {
        // Asks the same heap handle at offset 4 for p's size.
        return HeapSize((void*)(*(int*)((nint)self + 4)), 0U, p);
    }

    internal static unsafe void* GetStringBuffer(ATL.CStringData* self)
    {
        // The character data starts right after a 16-byte header.
        return (void*)((nint)self + 16);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsStringLocked(ATL.CStringData* self)
    {
        // A negative value in the word at offset 12 marks the string as locked.
        return *(int*)((nint)self + 12) < 0;
    }

    /// <summary>
    /// Builds an empty string record: manager word at 0, zero words at 4 and 8, and 2 at offset 12.
    /// Because 2 is not negative, IsStringLocked reports it unlocked. Two zero 16-bit units at 16
    /// and 18 follow.
    /// </summary>
    internal static unsafe ATL.CNilStringData* InitNilStringData(ATL.CNilStringData* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 12) = 2;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(short*)((nint)self + 16) = 0;
        *(short*)((nint)self + 18) = 0;
        return self;
    }

    /// <summary>
    /// Writes the manager into the first word, the same word InitNilStringData zeroes.
    /// </summary>
    internal static unsafe void SetNilStringManager(ATL.CNilStringData* self, ATL.IAtlStringMgr* pMgr)
    {
        *(int*)self = (int)pMgr;
    }

    internal static unsafe ATL.IAtlStringMgr* GetStringManager(ATL.CAtlStringMgr* self)
    {
        // Returns self reinterpreted as the interface, which therefore sits at offset 0.
        return (ATL.IAtlStringMgr*)self;
    }

    internal static unsafe ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* InitStringManagerInitializer(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* self)
    {
        // Calls com; ReleaseStringManager calls the same com.
        com();
        return self;
    }

    internal static unsafe void* GetStringManagerInitializer(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* self)
    {
        return (void*)self;
    }

    internal static unsafe void ReleaseStringManager()
    {
        com();
    }

    /// <summary>
    /// Copies both 4-byte fields (x and y, or width and height) from the source and returns self;
    /// the CopyPoint overloads below do the same.
    /// </summary>
    internal static unsafe Gdiplus.SizeF* CopySize(Gdiplus.SizeF* self, Gdiplus.SizeF* size)
    {
        *(float*)self = *(float*)size;
        *(float*)((nint)self + 4) = *(float*)((nint)size + 4);
        return self;
    }

    internal static unsafe Gdiplus.Size* CopySize(Gdiplus.Size* self, Gdiplus.Size* size)
    {
        *(int*)self = *(int*)size;
        *(int*)((nint)self + 4) = *(int*)((nint)size + 4);
        return self;
    }

    internal static unsafe Gdiplus.PointF* CopyPoint(Gdiplus.PointF* self, Gdiplus.PointF* point)
    {
        *(float*)self = *(float*)point;
        *(float*)((nint)self + 4) = *(float*)((nint)point + 4);
        return self;
    }

    internal static unsafe Gdiplus.Point* CopyPoint(Gdiplus.Point* self, Gdiplus.Point* point)
    {
        *(int*)self = *(int*)point;
        *(int*)((nint)self + 4) = *(int*)((nint)point + 4);
        return self;
    }

    /// <summary>
    /// The native pointer is zeroed, then GdipCloneStringFormat writes the clone into self's first
    /// word and its status goes to offset 4. self is returned even on failure, so callers must
    /// check offset 4.
    /// </summary>
    internal static unsafe Gdiplus.StringFormat* CloneStringFormat(Gdiplus.StringFormat* self, Gdiplus.StringFormat* source)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = (int)GdipCloneStringFormat((Gdiplus.GpStringFormat*)(*(int*)source), (Gdiplus.GpStringFormat**)self);
        return self;
    }

    /// <summary>
    /// Replaces the native pointer without releasing the previous one.
    /// </summary>
    internal static unsafe void SetNativePath(Gdiplus.GraphicsPath* self, Gdiplus.GpPath* nativePath)
    {
        *(int*)self = (int)nativePath;
    }

    /// <summary>
    /// A nonzero status is stored at offset 4 and returned. Ok leaves the stored status alone, so
    /// an earlier error stays recorded.
    /// </summary>
    internal static unsafe Gdiplus.Status SetPathStatus(Gdiplus.GraphicsPath* self, Gdiplus.Status status)
    {
        if (status != 0)
        {
            *(int*)((nint)self + 4) = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static unsafe ATL.ATLImplementationDetails.CImageStaticInitializer* InitImageStaticInitializer(ATL.ATLImplementationDetails.CImageStaticInitializer* self)
    {
        // cph runs before cpi.
        cph();
        cpi();
        return self;
    }

    /// <summary>
    /// Zeroes the token at 0 and the words at 28 and 32, then sets up the critical section at
    /// offset 4 with fqb. On failure, the HRESULT is stored at offset 32 instead of being thrown.
    /// </summary>
    internal static unsafe ATL.CImage.CInitGDIPlus* InitGdiPlusState(ATL.CImage.CInitGDIPlus* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 28) = 0;
        *(int*)((nint)self + 32) = 0;
        if (fqb((_RTL_CRITICAL_SECTION*)((nint)self + 4), 0U, 0U) == 0)
        {
            uint lastError = GetLastError();
            int hr;
            if ((int)lastError <= 0)
            {
                hr = (int)lastError;
            }
            else
            {
                hr = (int)((lastError & 65535U) | 2147942400U);
            }
            *(int*)((nint)self + 32) = hr;
        }
        return self;
    }

    internal static unsafe void DestroyGdiPlusState(ATL.CImage.CInitGDIPlus* self)
    {
        // Teardown reuses ReleaseGdiPlus.
        ReleaseGdiPlus(self);
    }

    /// <summary>
    /// Works under the critical section 4 bytes in. A nonzero token is shut down and then zeroed,
    /// so a second call finds 0 and skips GdiplusShutdown.
    /// </summary>
    internal static unsafe void ReleaseGdiPlus(ATL.CImage.CInitGDIPlus* self)
    {
        ATL.CImage.CInitGDIPlus* section = (ATL.CImage.CInitGDIPlus*)((nint)self + 4);
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)section);
        uint token = (uint)(*(int*)self);
        if (token != 0)
        {
            GdiplusShutdown(token);
        }
        *(int*)self = 0;
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)section);
    }

    /// <summary>
    /// Four cache slots, 4 bytes each, start empty.
    /// </summary>
    internal static unsafe ATL.CImage.CDCCache* InitDcCache(ATL.CImage.CDCCache* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(int*)((nint)self + 12) = 0;
        return self;
    }

    /// <summary>
    /// Walks the four 4-byte slots and deletes each nonzero DC. The slots are not reset afterwards.
    /// </summary>
    internal static unsafe void DestroyDcCache(ATL.CImage.CDCCache* self)
    {
        int index = 0;
        do
        {
            uint dc = (uint)(*(int*)(index * 4 + (nint)self));
            if (dc != 0)
            {
                DeleteDC(dc);
            }
            index++;
        }
        while (index < 4);
    }

    /// <summary>
    /// Copies the whole span as one 8-byte value.
    /// </summary>
    internal static unsafe ATL.CFileTimeSpan* CopyFileTimeSpan(ATL.CFileTimeSpan* self, ATL.CFileTimeSpan* span)
    {
        *(long*)self = *(long*)span;
        return self;
    }

    internal static unsafe std.ge* GetExceptionText(Poco.Exception* self)
    {
        // The returned pointer is 12 bytes into the exception object.
        return (std.ge*)((nint)self + 12);
    }

    internal static unsafe void UnlockMutexImpl(Poco.MutexImpl* self)
    {
        // Leaves the critical section at the start of self.
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }

    internal static unsafe void LockMutex(Poco.Mutex* self)
    {
        // Locks by passing self to cpu as a MutexImpl. UnlockMutex then leaves the critical
        // section at offset 0, so both rely on the same layout.
        cpu((Poco.MutexImpl*)self);
    }

    internal static unsafe void UnlockMutex(Poco.Mutex* self)
    {
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }

    internal static unsafe void SignalEvent(Poco.Event* self)
    {
        // Passes self to frs as an EventImpl.
        frs((Poco.EventImpl*)self);
    }

    internal static unsafe Poco.ReferenceCounter* InitReferenceCounter(Poco.ReferenceCounter* self)
    {
        // Passes self to frq as an AtomicCounter with 1.
        frq((Poco.AtomicCounter*)self, 1);
        return self;
    }

    internal static unsafe Poco.jl* IdentityTask(Poco.jl* self)
    {
        return self;
    }

    internal static unsafe long ElapsedSince(Poco.Timestamp* self, Poco.Timestamp* ts)
    {
        // Subtracts ts from self as 64-bit values. For example, 1500 minus 1000 gives 500.
        return *(long*)self - *(long*)ts;
    }

    internal static unsafe long GetTimestampValue(Poco.Timestamp* self)
    {
        // The value is the first 8 bytes of the Timestamp.
        return *(long*)self;
    }

    internal static unsafe int* GetIntHolderValue(Poco.Dynamic.kf* self)
    {
        // The held value sits 4 bytes into the holder.
        return (int*)((nint)self + 4);
    }

    internal static unsafe std.ge* GetStringHolderValue(Poco.Dynamic.kp* self)
    {
        return (std.ge*)((nint)self + 4);
    }

    /// <summary>
    /// The holder pointer is the first word; IsVarEmpty tests that same word for zero.
    /// </summary>
    internal static unsafe Poco.Dynamic.VarHolder* GetVarHolder(Poco.Dynamic.Var* self)
    {
        return (Poco.Dynamic.VarHolder*)(*(int*)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsVarEmpty(Poco.Dynamic.Var* self)
    {
        return (*(int*)self == 0);
    }

    internal static unsafe void DestroyLc(std.lc* self)
    {
        TidyOm((std.om*)self);
    }

    internal static unsafe void DestroyLf(std.lf* self)
    {
        TidyOk((std.ok*)self);
    }

    /// <summary>
    /// Copies the words at 0 and 8 from other and zeroes the word at 4. CloneLiIterator below does
    /// exactly the same.
    /// </summary>
    internal static unsafe std.li* CopyLiIterator(std.li* self, std.li* other)
    {
        *(int*)((nint)self + 4) = 0;
        *(int*)self = *(int*)other;
        *(int*)((nint)self + 8) = *(int*)((nint)other + 8);
        return self;
    }

    internal static unsafe std.li* CloneLiIterator(std.li* self, std.li* other)
    {
        *(int*)((nint)self + 4) = 0;
        *(int*)self = *(int*)other;
        *(int*)((nint)self + 8) = *(int*)((nint)other + 8);
        return self;
    }

    internal static unsafe std.ge* GetFileImplPath(Poco.FileImpl* self)
    {
        // The path sits 4 bytes in; GetFilePath uses the same offset on Poco.File.
        return (std.ge*)((nint)self + 4);
    }

    internal static unsafe std.ge* GetFilePath(Poco.File* self)
    {
        return (std.ge*)((nint)self + 4);
    }

    internal static unsafe Poco.jl* CloneLr(Poco.lr* self)
    {
        // Allocates 24 bytes with @new and builds the copy in place with crt.
        Poco.lr* ptr = (Poco.lr*)(@new(24));
        bool constructed = false;
        Poco.lr* result;
        try
        {
            if (ptr != null)
            {
                result = crt(ptr, self);
                constructed = true;
            }
            else
            {
                // If @new returned null, the result is null and there is nothing to free.
                result = null;
                constructed = true;
            }
        }
        finally
        {
            // The constructed flag is still false only when crt threw. The 24 bytes are then freed
            // so the allocation does not leak, while on success the caller owns the result.
            if (!constructed)
            {
                delete((void*)ptr, 24);
            }
        }
        return (Poco.jl*)result;
    }

    internal static unsafe Poco.jl* GetLrTask(Poco.lr* self)
    {
        // The task pointer is the word at offset 4.
        return (Poco.jl*)(*(int*)((nint)self + 4));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLrExpired(Poco.lr* self)
    {
        // Passes the Timestamp at offset 16 and the 64-bit value at offset 8 to cqn.
        return cqn((Poco.Timestamp*)((nint)self + 16), *(long*)((nint)self + 8));
    }

    internal static unsafe Poco.Data.AbstractBinder.Direction GetBindingDirection(Poco.Data.AbstractBinding* self)
    {
        // The direction is stored as an int at offset 36.
        return (Poco.Data.AbstractBinder.Direction)(*(int*)((nint)self + 36));
    }

    internal static unsafe std.ge* GetColumnName(Poco.Data.MetaColumn* self)
    {
        return (std.ge*)((nint)self + 4);
    }

    /// <summary>
    /// The position is the first word, read as unsigned.
    /// </summary>
    internal static unsafe uint GetPositionValue(Poco.Data.Position* self)
    {
        return (uint)(*(int*)self);
    }

    internal static unsafe void ResetStatement(Poco.Data.Statement* statement)
    {
        // Calls fsn on the statement with true.
        fsn(statement, true);
    }

    internal static unsafe std.me* GetStatementExtractions(Poco.Data.Statement* self)
    {
        // Passes self to cvk as an np and hands the result to csp.
        return csp(cvk((Poco.np*)self));
    }

    internal static unsafe uint GetRecordSetExtractionCount(Poco.Data.RecordSet* self)
    {
        std.zo* extractions = (std.zo*)csp(cvk((Poco.np*)self));
        // The count is (end - begin) / 8 using the words at 0 and 4. For example, begin 0x1000 and
        // end 0x1018 give 24 bytes, and 24 >> 3 = 3.
        return (uint)(((*(int*)((nint)extractions + 4) - *(int*)extractions) >> 3));
    }

    internal static unsafe void _SetSessionParam(Poco.Data.Session* session)
    {
        // Passes the session to csv with 3000.
        csv(session, 3000U);
    }

    internal static unsafe void DestroyDigestOutputStream(Poco.DigestOutputStream* self)
    {
        // The inner object 112 bytes in is passed to fti, then to fqi.
        Poco.DigestOutputStream* stream = (Poco.DigestOutputStream*)((nint)self + 112);
        fti(stream);
        fqi((std.rb*)stream);
    }

    internal static unsafe void ReleaseStore(DBDBStore* self)
    {
        // Calls fry; self is not read.
        fry();
    }

    internal static unsafe void DestroyMo(std.mo* self)
    {
        // The inner object 104 bytes in is passed to cup, then to fqi.
        std.mo* stream = (std.mo*)((nint)self + 104);
        cup(stream);
        fqi((std.rb*)stream);
    }

    internal static unsafe void DestroyMq(std.mq* self)
    {
        DestroyWithProxy((std.oc*)self);
    }

    internal static unsafe int QueryUsers(DBDBStore* self, std.ajv* vectUser)
    {
        // Returns -1 without writing to vectUser.
        return -1;
    }

    internal static unsafe void PushBackMs(std.mt* self, std.ms* _Val)
    {
        dka(self, _Val);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSet(std.ms* self)
    {
        // True when the first word is nonzero.
        return (*(int*)self != 0);
    }

    internal static unsafe void ReleaseRef(std.ms* self)
    {
        // When the word at offset 4 is nonzero, it goes to cjv. The word is not cleared
        // afterwards.
        uint counter = (uint)(*(int*)((nint)self + 4));
        if (counter != 0)
        {
            cjv(counter);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSet(std.mr* self)
    {
        return (*(int*)self != 0);
    }

    internal static unsafe void ReleaseRef(std.mr* self)
    {
        // Same as the std.ms overload: a nonzero word at offset 4 is passed to cjv.
        uint counter = (uint)(*(int*)((nint)self + 4));
        if (counter != 0)
        {
            cjv(counter);
        }
    }

    internal static unsafe void SignalMuEvent(Poco.mu* self)
    {
        // Takes the pointer in the first word, adds 16 and passes the result to frs as an
        // EventImpl.
        frs((Poco.EventImpl*)(*(int*)self + 16));
    }

    internal static unsafe void ReleaseMu(Poco.mu* self)
    {
        cqj(*(int*)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorsDiffer(std.mv* self, std.mv* _Right)
    {
        // Iterators differ when their first words differ.
        return (*(int*)self != *(int*)_Right);
    }

    /// <summary>
    /// Steps the stored pointer 8 bytes, the element size used here.
    /// </summary>
    internal static unsafe std.mv* IncrementIterator(std.mv* self)
    {
        *(int*)self = *(int*)self + 8;
        return self;
    }

    internal static unsafe std.mw* DereferenceIterator(std.mv* self)
    {
        return (std.mw*)(*(int*)self);
    }

    /// <summary>
    /// The last element is 8 bytes before the end pointer at offset 4, so the container must not be
    /// empty.
    /// </summary>
    internal static unsafe std.mw* BackMx(std.mx* self)
    {
        return (std.mw*)(*(int*)((nint)self + 4) - 8);
    }

    /// <summary>
    /// Writes the end pointer at offset 4 into result and returns result; BeginMx below writes the
    /// begin pointer at offset 0.
    /// </summary>
    internal static unsafe std.my* EndMx(std.mx* self, std.my* result)
    {
        *(int*)result = *(int*)((nint)self + 4);
        return result;
    }

    internal static unsafe std.my* BeginMx(std.mx* self, std.my* result)
    {
        *(int*)result = *(int*)self;
        return result;
    }

    internal static unsafe void DestroyMx(std.mx* self)
    {
        daf(self);
    }

    /// <summary>
    /// Begin, end and capacity words all start at zero.
    /// </summary>
    internal static unsafe std.mx* InitMx(std.mx* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    internal static unsafe sbyte* GetAnsiText(ATL.mz* self)
    {
        return (sbyte*)(*(int*)self);
    }

    /// <summary>
    /// The pointer only refers to heap memory when it differs from the inline storage at self + 4,
    /// so free is skipped while it still points there.
    /// </summary>
    internal static unsafe void DestroyAnsiConverter(ATL.mz* self)
    {
        sbyte* buffer = (sbyte*)(*(int*)self);
        if ((nint)buffer != (nint)self + 4)
        {
            free((void*)buffer);
        }
    }

    internal static unsafe ATL.mz* InitAnsiConverter(ATL.mz* self, char* psz, uint nCodePage)
    {
        *(int*)self = (int)((nint)self + 4);
        dag(self, psz, nCodePage);
        return self;
    }

    internal static unsafe char* GetWideText(ATL.na* self)
    {
        return (char*)(*(int*)self);
    }

    internal static unsafe void DestroyWideConverter(ATL.na* self)
    {
        // Same inline-or-heap test as DestroyAnsiConverter, applied to the wide buffer.
        char* buffer = (char*)(*(int*)self);
        if ((nint)buffer != (nint)self + 4)
        {
            free((void*)buffer);
        }
    }

    internal static unsafe ATL.na* InitWideConverter(ATL.na* self, sbyte* psz, uint nCodePage)
    {
        *(int*)self = (int)((nint)self + 4);
        dah(self, psz, nCodePage);
        return self;
    }

    internal static unsafe Poco.nh* AssignSessionPool(Poco.nh* self, Poco.Data.SessionPool* ptr)
    {
        // Assigning the pointer already held does nothing, so it is not released. Otherwise a
        // nonzero old pointer goes to cqj before the new one is stored.
        uint current = (uint)(*(int*)self);
        if (current != (uint)(nint)ptr)
        {
            if (current != 0U)
            {
                cqj(current);
            }
            *(int*)self = (int)ptr;
        }
        return self;
    }

    internal static unsafe void ReleaseSessionPool(Poco.nh* self)
    {
        // A nonzero pointer goes to cqj; the field is not cleared.
        uint current = (uint)(*(int*)self);
        if (current != 0U)
        {
            cqj(current);
        }
    }

    internal static unsafe Poco.nh* InitSessionPoolPtr(Poco.nh* self)
    {
        *(int*)self = 0;
        return self;
    }

    internal static unsafe uint GetMeCount(std.me* self)
    {
        // The count is (end - begin) / 8 using the words at 0 and 4.
        return (uint)(((*(int*)((nint)self + 4) - *(int*)self) >> 3));
    }

    internal static unsafe std.me* GetNtElement(std.nt* self, uint _Pos)
    {
        // Elements are 12 bytes apart. For example, _Pos 2 gives begin + 24.
        return (std.me*)((int)(_Pos * 12U) + *(int*)self);
    }

    internal static unsafe uint GetNtCount(std.nt* self)
    {
        // The count is (end - begin) / 12. For example, 36 bytes give 3.
        return (uint)((*(int*)((nint)self + 4) - *(int*)self) / 12);
    }

    internal static uint GetOne()
    {
        return 1U;
    }

    internal static unsafe void DestroyWithProxy(std.nx* self)
    {
        // daz runs before the proxy word is read and cleared. The proxy pointer in the first word
        // is then freed with delete as 8 bytes; the ob and oc overloads follow the same order with
        // dbp and dbs.
        daz(self);
        std._Container_proxy* proxy = (std._Container_proxy*)(*(int*)self);
        *(int*)self = 0;
        delete((void*)proxy, 8);
    }

    internal static unsafe void DestroyWithProxy(std.ob* self)
    {
        dbp(self);
        std._Container_proxy* proxy = (std._Container_proxy*)(*(int*)self);
        *(int*)self = 0;
        delete((void*)proxy, 8);
    }

    internal static unsafe void DestroyWithProxy(std.oc* self)
    {
        dbs(self);
        std._Container_proxy* proxy = (std._Container_proxy*)(*(int*)self);
        *(int*)self = 0;
        delete((void*)proxy, 8);
    }

    /// <summary>
    /// The mutex is recorded in self before cpu locks it.
    /// </summary>
    internal static unsafe Poco.oe* LockScopedMutex(Poco.oe* self, Poco.Mutex* mutex)
    {
        *(int*)self = (int)mutex;
        cpu((Poco.MutexImpl*)mutex);
        return self;
    }

    internal static unsafe std.ge* BackMp(std.mp* self)
    {
        // The last element starts 24 bytes before the end pointer, so the container must not be
        // empty.
        return (std.ge*)(*(int*)((nint)self + 4) - 24);
    }

    internal static unsafe std.ge* FrontMp(std.mp* self)
    {
        return (std.ge*)(*(int*)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsEmptyMp(std.mp* self)
    {
        // Empty when the begin word equals the end word.
        return (*(int*)self == *(int*)((nint)self + 4));
    }

    internal static unsafe std.ge* EndMp(std.mp* self)
    {
        return (std.ge*)(*(int*)((nint)self + 4));
    }

    internal static unsafe std.ge* BeginMp(std.mp* self)
    {
        return (std.ge*)(*(int*)self);
    }

    internal static unsafe void PushBackMp(std.mp* self, std.ge* _Val)
    {
        dkr(self, _Val);
    }

    internal static unsafe void EmplaceBackMp(std.mp* self, std.ge* _Val)
    {
        dks(self, _Val);
    }

    internal static unsafe void DestroyMp(std.mp* self)
    {
        dbv(self);
    }

    /// <summary>
    /// Zeroes the three words, then passes dku the element count of _Right, (end - begin) / 24,
    /// along with its begin and end fields. For example, 72 bytes give 3.
    /// </summary>
    internal static unsafe std.mp* InitMp(std.mp* self, std.mp* _Right)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        std.mp* last = (std.mp*)((nint)_Right + 4);
        uint count = (uint)((*(int*)last - *(int*)_Right) / 24);
        dku(self, count, (std.ge**)_Right, (std.ge**)last);
        return self;
    }

    internal static unsafe std.mp* InitMp(std.mp* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    internal static unsafe void TidyOk(std.ok* self)
    {
        // Passes self to dkx in both of its argument roles; TidyOm does the same with dkz.
        dkx((std.tn*)self, (std.tp*)self);
    }

    internal static unsafe void TidyOm(std.om* self)
    {
        dkz((std.rx*)self, (std.tr*)self);
    }

    /// <summary>
    /// The put-back succeeds only when fqw's position is non-null and lies past fqx's. It is then
    /// accepted when _Meta is -1, when _Meta equals the previous byte, or when bit 2 of the word at
    /// offset 60 is clear.
    /// </summary>
    internal static unsafe int PutBack(std.op* self, int _Meta)
    {
        sbyte* next = fqw((std.rj*)self);
        if (next != null && (nuint)next > (nuint)fqx((std.rj*)self))
        {
            if ((-1 == _Meta) || ((sbyte)_Meta == *(next - 1)) || ((*(int*)((nint)self + 60) & 2) == 0))
            {
                // fqt moves the position by -1. A _Meta other than -1 is then written there. For
                // example, _Meta 97 with a previous byte of 97 steps back, stores 97 and returns
                // 97.
                fqt((std.rj*)self, -1);
                if (-1 != _Meta)
                {
                    *fqw((std.rj*)self) = (sbyte)_Meta;
                }
                int result;
                // A put-back of -1 reports 0 rather than -1, so -1 stays reserved for failure.
                if (_Meta == -1)
                {
                    result = 0;
                }
                else
                {
                    result = _Meta;
                }
                return result;
            }
        }
        return -1;
    }
}
