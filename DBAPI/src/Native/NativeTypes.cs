// Opaque native types of the DB layer's native half (32-bit layout), declared as
// PlanetKitAPI/src/PlanetKit/PlanetKit.cs declares such types.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Size = 4 fixes sizeof(StickerPackageData) at 4 whatever the native object holds, so stepping a
/// StickerPackageData* by one moves 4 bytes; Module1's dtf takes two such pointers. It shares no
/// fields with DBAPI.StickerPackageDataAdt, the managed class with the package's strings and
/// numbers.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct StickerPackageData
{
  /// <summary>
  /// The only field: it gives the struct its 4 bytes and, being private with no member reading it,
  /// is never read from C#. Every struct below has this same shape.
  /// </summary>
  private int data;
}

/// <summary>
/// Declared in the global namespace, so code in any namespace can name type_info without a using
/// directive unless a closer type of the same name hides it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct type_info
{
  private int data;
}

/// <summary>
/// A struct despite the interface-style name, so no class can implement it and it can't serve as an
/// interface constraint.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct IDBVersion
{
  private int data;
}

/// <summary>
/// VariantCopy in Module1 takes two tagVARIANT*, destination first; a Windows VARIANT spans more
/// than 4 bytes, so these pointers must address native VARIANT storage rather than a C# tagVARIANT
/// local.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct tagVARIANT
{
  private int data;
}

/// <summary>
/// HKEY__ and HINSTANCE__ follow the Windows handle pattern: HKEY__* and HINSTANCE__* are distinct
/// pointer types, so passing one where the other is expected needs an explicit cast.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HKEY__
{
  private int data;
}

/// <summary>
/// Module1's ctd takes a DBDBStore*, and ctf takes one together with two std.ge* and returns a bool
/// read as a 4-byte BOOL.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct DBDBStore
{
  private int data;
}

/// <summary>
/// LoggedUser has no field beyond data, so no user details can be read through it from C#.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct LoggedUser
{
  private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HINSTANCE__
{
  private int data;
}

/// <summary>
/// DeleteCriticalSection, EnterCriticalSection, LeaveCriticalSection and fqb take it by pointer;
/// the Windows structure spans more than 4 bytes, so the pointer must address native storage of
/// full size, not a C# local of this type.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct _RTL_CRITICAL_SECTION
{
  private int data;
}

/// <summary>
/// __std_type_info_compare takes two pointers to this type.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct __std_type_info_data
{
  private int data;
}

namespace ATL
{
  /// <summary>
  /// Namespaces only group names: the ATL structs are unrelated in C#, with no inheritance between
  /// them, since structs can't derive from one another.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CAtlBaseModule
  {
    private int data;
  }

  /// <summary>
  /// A struct, not a System.Exception subclass, so it can't be thrown or caught in C#.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CAtlException
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CAtlReleaseManagedClassFactories
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CAtlStringMgr
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CComBSTR
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CComCriticalSection
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CComVariant
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CFileTimeSpan
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CHandle
  {
    private int data;
  }

  /// <summary>
  /// Nesting declares CImage.CDCCache and CImage.CInitGDIPlus as separate types; they add no field
  /// to CImage, whose sizeof stays 4.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CImage
  {
    private int data;

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [NativeCppClass]
    internal struct CDCCache
    {
      private int data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [NativeCppClass]
    internal struct CInitGDIPlus
    {
      private int data;
    }
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CNilStringData
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CRegKey
  {
    private int data;
  }

  /// <summary>
  /// Module1's dfo takes a CStringData* and returns nint, a pointer-sized integer that is 4 bytes
  /// in a 32-bit process.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CStringData
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CWin32Heap
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct IAtlStringMgr
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct _ATL_WIN_MODULE70
  {
    private int data;
  }

  /// <summary>
  /// ATL.gq through ATL.pv have the same 4-byte shape, but each is its own type: a pointer to one
  /// needs an explicit cast to act as a pointer to another, so the compiler catches a mix-up.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct gq
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct gs
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct gu
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct gw
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct gy
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ha
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct hc
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct he
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct hg
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct hi
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct hk
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct hm
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ho
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct hq
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ht
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct hv
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct hx
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct hz
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ib
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ie
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ih
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ij
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct il
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ji
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct jk
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct mz
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct na
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct pv
  {
    private int data;
  }
}

namespace ATL.ATLImplementationDetails
{
  /// <summary>
  /// These structs declare no constructors or static members, so nothing runs when C# code touches
  /// the type.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CAtlStringMgrStaticInitializer
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct CImageStaticInitializer
  {
    private int data;
  }
}

namespace DBAPI
{
  /// <summary>
  /// Shares the DBAPI namespace with StoreHelperAdapter but not its code: the adapter is a static
  /// managed class over SQLite, this a 4-byte opaque struct. Code in the global namespace, such as
  /// Module1, must write DBAPI.StoreHelper.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct StoreHelper
  {
    private int data;
  }
}

namespace Gdiplus
{
  /// <summary>
  /// Inside namespace Gdiplus, simple names such as Point, PointF, Size and SizeF bind to these
  /// structs before any System.Drawing type brought in by a file-level using directive, because the
  /// enclosing namespace is searched first.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct GpPath
  {
    private int data;
  }

  /// <summary>
  /// GdipCloneStringFormat takes a GpStringFormat* source and a GpStringFormat** that receives the
  /// clone, so the caller passes the address of a GpStringFormat* variable.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct GpStringFormat
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct GraphicsPath
  {
    private int data;
  }

  /// <summary>
  /// Has no X or Y field, so coordinates can't be read or set through it from C#; the same holds
  /// for PointF, Size and SizeF.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct Point
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct PointF
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct Size
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct SizeF
  {
    private int data;
  }

  /// <summary>
  /// Ok takes the implicit value 0 and the enum is int-based, matching the int status
  /// GdipCloneStringFormat returns; casting another code still works, and (Status)2 prints as 2
  /// because no member has that value.
  /// </summary>
  internal enum Status
  {
    Ok,
  }

  /// <summary>
  /// StringFormat and GpStringFormat are separate types; GdipCloneStringFormat's signature names
  /// GpStringFormat.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct StringFormat
  {
    private int data;
  }
}

namespace Json
{
  /// <summary>
  /// Reader.ErrorInfo is nested only by name and leaves Reader at 4 bytes; inside namespace Json,
  /// the simple names Reader and Value resolve to these structs.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct Reader
  {
    private int data;

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [NativeCppClass]
    internal struct ErrorInfo
    {
      private int data;
    }
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct Value
  {
    private int data;
  }
}

namespace Poco
{
  /// <summary>
  /// Module1's frq takes an AtomicCounter* with an int, and frr takes the pointer alone.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct AtomicCounter
  {
    private int data;
  }

  /// <summary>
  /// Module1's fti takes a pointer to this type.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct DigestOutputStream
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct Event
  {
    private int data;
  }

  /// <summary>
  /// frs takes an EventImpl*; Event and EventImpl are separate types, so one pointer type can't
  /// stand in for the other without a cast.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct EventImpl
  {
    private int data;
  }

  /// <summary>
  /// Inside namespace Poco the simple name Exception means this struct, not System.Exception; the
  /// same goes for File and Mutex against System.IO.File and System.Threading.Mutex, so code there
  /// must qualify the System types. Being a struct, it can't be thrown.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct Exception
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct File
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct FileImpl
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct Mutex
  {
    private int data;
  }

  /// <summary>
  /// Module1's cpu takes a MutexImpl*.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct MutexImpl
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ReferenceCounter
  {
    private int data;
  }

  /// <summary>
  /// cqn takes a Timestamp* with a long, a 64-bit value, and returns a bool read as a 4-byte BOOL.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct Timestamp
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct amj
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct amk
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct amm
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct jl
  {
    private int data;
  }

  /// <summary>
  /// crt takes two Poco.lr* and returns one.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct lr
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct mu
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct nh
  {
    private int data;
  }

  /// <summary>
  /// cvk and fvp each take a Poco.np* and return void*.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct np
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct oe
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct sp
  {
    private int data;
  }
}

namespace Poco.Data
{
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct AbstractBinder
  {
    private int data;

    /// <summary>
    /// Members take values in declaration order, PD_IN 0, PD_OUT 1 and PD_IN_OUT 2, so reordering
    /// them changes their numbers; the nested enum adds nothing to AbstractBinder's 4 bytes.
    /// </summary>
    internal enum Direction
    {
      PD_IN,
      PD_OUT,
      PD_IN_OUT,
    }
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct AbstractBinding
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct MetaColumn
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct Position
  {
    private int data;
  }

  /// <summary>
  /// RecordSet, Session and Statement are separate types, so a Session* can't be passed to fsn
  /// without a cast.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct RecordSet
  {
    private int data;
  }

  /// <summary>
  /// csv takes a Session* and a uint.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct Session
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct SessionPool
  {
    private int data;
  }

  /// <summary>
  /// fsn takes a Statement* and a bool; as a parameter, bool is marshalled by default as a 4-byte
  /// BOOL, so true arrives as 1.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct Statement
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct StatementImpl
  {
    private int data;
  }
}

namespace Poco.Dynamic
{
  /// <summary>
  /// Var and VarHolder are distinct types, and nothing in C# relates a Var to a VarHolder.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct Var
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct VarHolder
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct kf
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct kp
  {
    private int data;
  }
}

namespace a
{
  /// <summary>
  /// Each struct in namespace a is a separate type of the same shape; naming one from outside needs
  /// the a. prefix, such as a.akf, unless a using directive for a is in scope.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct akf
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct aki
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ala
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ale
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ali
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct alk
  {
    private int data;
  }

  /// <summary>
  /// all is a valid C# identifier, not a keyword, so it needs no @ prefix.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct all
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct alm
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct aln
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct alo
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct alp
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct alq
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct alr
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct als
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct alt
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct alu
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct alv
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct alz
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct bj
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct br
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct bw
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct bx
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct bz
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ck
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct cv
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct de
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct dg
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct di
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct dk
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct dm
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct dp
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct dq
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct dr
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct dv
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ef
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct fh
  {
    private int data;
  }
}

namespace c
{
  /// <summary>
  /// The same type name appears in namespaces c, d, l and q; each is distinct, so code must write
  /// the qualified name, such as c.__clr_placement_new_t, and a pointer to one needs a cast to
  /// serve as a pointer to another.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct __clr_placement_new_t
  {
    private int data;
  }
}

namespace d
{
  /// <summary>
  /// Distinct from c.__clr_placement_new_t despite the identical declaration.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct __clr_placement_new_t
  {
    private int data;
  }
}

namespace l
{
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct __clr_placement_new_t
  {
    private int data;
  }
}

namespace q
{
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct __clr_placement_new_t
  {
    private int data;
  }
}

namespace std
{
  /// <summary>
  /// std is an ordinary C# namespace here; Module1 reaches its types with qualified names such as
  /// std.ge and std.go, and the compiler treats each as unrelated to the others.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct _Container_base0
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct _Container_base12
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct _Container_proxy
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct _Fake_allocator
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct _Fake_proxy_ptr_impl
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct _Iterator_base0
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct _Iterator_base12
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct _One_then_variadic_args_t
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct _Ref_count_base
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct _Zero_then_variadic_args_t
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct afd
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ajv
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct aml
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct amn
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct amo
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct aon
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct aoo
  {
    private int data;
  }

  /// <summary>
  /// fkk takes a std.aqv*, and fml and fmm each take one with a std.go* and return a std.go*; fmm
  /// also takes a uint.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct aqv
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct aqx
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct aqy
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ara
  {
    private int data;
  }

  /// <summary>
  /// dsp takes two std.dw by value, so this Size of 4 decides how many bytes each argument copies
  /// onto the call stack.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct dw
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct dx
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct es
  {
    private int data;
  }

  /// <summary>
  /// __ExceptionPtrCopy and __ExceptionPtrDestroy take void*, so a std.exception_ptr* converts to
  /// void* implicitly when passed to them.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct exception_ptr
  {
    private int data;
  }

  /// <summary>
  /// Module1 passes std.ge* to ctf, dcs, dcu, dcw, dkr, dks and fjr, and std.ge** to dku, whose
  /// caller supplies the address of a std.ge* variable.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ge
  {
    private int data;
  }

  /// <summary>
  /// Taken as std.go* by dcm, dcn, fjl, fml and fmm; fml and fmm also return one.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct go
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct gp
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct lc
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct lf
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct lh
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct li
  {
    private int data;
  }

  /// <summary>
  /// csp takes a void* and returns a std.me*.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct me
  {
    private int data;
  }

  /// <summary>
  /// cup takes a std.mo*.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct mo
  {
    private int data;
  }

  /// <summary>
  /// dbv takes a std.mp* alone; dkr and dks take one with a std.ge*, and dku takes one with a uint
  /// and two std.ge**.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct mp
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct mq
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct mr
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ms
  {
    private int data;
  }

  /// <summary>
  /// dka takes a std.mt* and a std.ms*, and ffa a std.mt* alone.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct mt
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct mv
  {
    private int data;
  }

  /// <summary>
  /// fec takes two ints and a std.mw*.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct mw
  {
    private int data;
  }

  /// <summary>
  /// daf takes a std.mx*.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct mx
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct my
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct nt
  {
    private int data;
  }

  /// <summary>
  /// den takes a std.nx* alone; dsp takes one followed by two std.dw by value.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct nx
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct oa
  {
    private int data;
  }

  /// <summary>
  /// dex and dey both take a std.ob*.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ob
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct oc
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ok
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct om
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct op
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct oq
  {
    private int data;
  }

  /// <summary>
  /// diy takes a std.qz* and an sbyte*, and dsr adds a uint and returns a std.qz*; the nested
  /// sentry adds no bytes to qz.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct qz
  {
    private int data;

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [NativeCppClass]
    internal struct sentry
    {
      private int data;
    }
  }

  /// <summary>
  /// fqi takes a std.rb*.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct rb
  {
    private int data;
  }

  /// <summary>
  /// fqt takes a std.rj* with an int, fqw returns an sbyte*, and fqx returns nuint, which is 4
  /// bytes in a 32-bit process.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct rj
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct rw
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct rx
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct sb
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct sc
  {
    private int data;
  }

  /// <summary>
  /// dcp and fwh take a std.sf* and return char*, 16-bit units; dda and fwj do the same for std.sg*
  /// with sbyte*, 8-bit units.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct sf
  {
    private int data;

    /// <summary>
    /// sf._Bxty and sg._Bxty share a simple name but are distinct types, told apart by their outer
    /// struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [NativeCppClass]
    internal struct _Bxty
    {
      private int data;
    }
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct sg
  {
    private int data;

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [NativeCppClass]
    internal struct _Bxty
    {
      private int data;
    }
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct sq
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct sr
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct sv
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct sy
  {
    private int data;
  }

  /// <summary>
  /// dhz takes a std.ta*, and dia a std.tc*.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ta
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct tc
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct td
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct te
  {
    private int data;
  }

  /// <summary>
  /// dhe takes a std.tf* with a uint, and dhj a std.tx*.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct tf
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct tg
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct th
  {
    private int data;
  }

  /// <summary>
  /// dkx takes a std.tn* and a std.tp*; dkz likewise takes a std.rx* and a std.tr*.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct tn
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct tp
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct tr
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct tx
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ty
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct uc
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ue
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct um
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct uw
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct uz
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct va
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct vb
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct vd
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct ve
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct vf
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct vg
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct vh
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct vl
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct vq
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct vt
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct vu
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct wb
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct we
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct wg
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct wh
  {
    private int data;
  }

  /// <summary>
  /// Like each struct in this file, zo exposes no members, so C# code can only pass it along, by
  /// value or by pointer.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct zo
  {
    private int data;
  }
}

namespace strUtil
{
  /// <summary>
  /// fjr takes a strUtil.aqu* and a std.ge*, and fjl a strUtil.aqw* and a std.go*; both return a
  /// bool read as one byte.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct aqu
  {
    private int data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  internal struct aqw
  {
    private int data;
  }
}
