using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Native types of the mixed assembly that Module1 and the wrapper use through pointers, declared
// the way PlanetKit/PlanetKit.cs declares them: opaque, with the native size.

/// <summary>
/// Result handler of a call. Its first 8 bytes are the GCHandle slot that Module1 reads as a
/// NativeBlock8B (the bound PlanetKitCallAPI).
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CallResultHandler
{
  private long data;
}

/// <summary>
/// Result handler of a conference. Its first 8 bytes are the GCHandle slot that Module1 reads as a
/// NativeBlock8C (the bound PlanetKitConferenceAPI).
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ConferenceResultHandler
{
  private long data;
}

/// <summary>GCHandle slot holding the AudioDeviceManager.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeBlock8A
{
  private long data;
}

/// <summary>GCHandle slot holding the PlanetKitCallAPI.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeBlock8B
{
  private long data;
}

/// <summary>GCHandle slot holding the PlanetKitConferenceAPI.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeBlock8C
{
  private long data;
}

/// <summary>GCHandle slot holding the VideoDeviceManager.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeBlock8D
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NVVideoEffect
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NVAudioEffect
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ScreenShareVideoReceiver
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct MyScreenShareReceiver
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct PeerScreenShareReceiver
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ConferenceEventDelegate
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct JoinLog
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct MessageCursor
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct MediaHint
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct MessageEnvelope
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct BufferFrame
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct SMyAudioDescription
{
  private long data;
}

namespace msclr
{
  /// <summary>gcroot slot of the AudioDeviceManager.</summary>
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  [NativeCppClass]
  internal struct cp
  {
    private long data;
  }

  /// <summary>gcroot slot of the VideoDeviceManager.</summary>
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  [NativeCppClass]
  internal struct ww
  {
    private long data;
  }
}

namespace std
{
  /// <summary>Native std::string.</summary>
  [StructLayout(LayoutKind.Sequential, Size = 32)]
  [NativeCppClass]
  internal struct js
  {
    private long data;
  }
}

namespace cliext
{
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  [NativeCppClass]
  internal struct CaptureBuffer
  {
    private long data;
  }
}

namespace PlanetKit
{
  /// <summary>Owning holders of native SDK objects (released by Module1.Release*Handle).</summary>
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  [NativeCppClass]
  internal struct ay
  {
    private long data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 8)]
  [NativeCppClass]
  internal struct az
  {
    private long data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 8)]
  [NativeCppClass]
  internal struct ba
  {
    private long data;
  }

  /// <summary>Holder of a native user id.</summary>
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  [NativeCppClass]
  internal struct bb
  {
    private long data;
  }

  /// <summary>Holder of a native subgroup name.</summary>
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  [NativeCppClass]
  internal struct ax
  {
    private long data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 32)]
  [NativeCppClass]
  internal struct SAudioData
  {
    private long data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 48)]
  [NativeCppClass]
  internal struct SVideoFrame
  {
    private long data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 8)]
  [NativeCppClass]
  internal struct IVideoInterceptorDelegate
  {
    private long data;
  }

  internal enum EVideoRotation
  {
    EVIDEOROTATION_0,
    EVIDEOROTATION_90,
    EVIDEOROTATION_180,
    EVIDEOROTATION_270,
  }

  public enum EDataSessionType
  {
    EDATASESSIONTYPE_RELIABLE_MSG,
    EDATASESSIONTYPE_RELIABLE_BYTES,
    EDATASESSIONTYPE_UNRELIABLE_BYTES,
    EDATASESSIONTYPE_UNRELIABLE_MSG,
    EDATASESSIONTYPE_UNKNOWN,
  }

  public enum ECameraControlResult
  {
    ECAMERACONTROLRESULT_NONE,
    ECAMERACONTROLRESULT_FAILED_TO_CREATE_CAMERA_DEVICE,
    ECAMERACONTROLRESULT_SELECTED_CAMERA_IS_REMOVED,
    ECAMERACONTROLRESULT_NO_CAMERA_SELECTED,
    ECAMERACONTROLRESULT_CAMERA_IS_ALREADY_USED_BY_ANOTHER_APPLICATION,
    ECAMERACONTROLRESULT_START_CAMERA_FAIL,
  }
}
