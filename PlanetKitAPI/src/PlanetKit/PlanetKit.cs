/*
 * Declares fixed-size value types whose managed layout mirrors native C++ types. Each is marked
 * with NativeCppClass so the runtime treats it as an unmanaged type. Each struct holds one private
 * field and no members, so managed code can only pass, copy or point at these values, never
 * inspect them. The Size in each StructLayout, not the field, sets the byte size. Most are 8
 * bytes, matching one long, while a few reserve more space than their field. Public ones can
 * appear in the assembly's exposed signatures; internal ones stay within it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PlanetKit;

/// <summary>
/// Size 12 pads the struct past its 4-byte int field: Marshal.SizeOf and sizeof both report 12, and
/// a by-value copy moves all 12 bytes, the last 8 of which have no named field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
public struct ScreenShareStateResult
{
  /// <summary>
  /// Only the first 4 bytes are named; changing Size or the field type would change the layout
  /// native code sees.
  /// </summary>
  private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct SendVoiceProcessor
{
  /// <summary>
  /// Field and Size both give 8 bytes, so nothing is padded; this holds for every long-field 8-byte
  /// struct below.
  /// </summary>
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct SharedContents
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct SendAudioStream
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct SendVideoStream
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ScreenShareSession
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct VideoSession
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct AudioSession
{
  private long data;
}

/// <summary>
/// With only a long and no references, these structs are blittable, so arrays of them and pointers
/// to them need no marshaling conversion.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CallHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct RoomHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct PeerHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct SubgroupHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ConferenceHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct MediaTrack
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct DeviceHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ChannelHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct StreamHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct FrameBuffer
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct PacketBuffer
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct TimerHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct SocketHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ContextHandle
{
  private long data;
}

/// <summary>
/// From here the Info structs are public, unlike the internal structs above, yet they share the
/// same 8-byte single-long layout.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
public struct ProfileInfo
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
public struct RoomInfo
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
public struct PeerInfo
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
public struct MediaInfo
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
public struct NetworkInfo
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
public struct SessionInfo
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
public struct ParticipantInfo
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
public struct SubgroupInfo
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
public struct TrackInfo
{
  private long data;
}

/// <summary>
/// Visibility returns to internal, so these 8-byte structs can only be used inside this assembly.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CertificateHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ScreenShareHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct VideoCaptureHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct AudioCaptureHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ShortDataParam
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct Speaker
{
  private long data;
}

/// <summary>
/// The Statistics structs likewise keep one long each, so a value copy moves exactly 8 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct Statistics
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct StatisticsAudioRecv
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct StatisticsAudioSend
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct StatisticsNetwork
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct StatisticsScreenShareRecv
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct StatisticsScreenShareSend
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct StatisticsVideo
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct StatisticsVideoRecv
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct StatisticsVideoSend
{
  private long data;
}

/// <summary>
/// Inside namespace PlanetKit an unqualified String resolves to this struct rather than
/// System.String; the string keyword still means System.String, so use the keyword or the full name
/// for managed text here.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct String
{
  /// <summary>
  /// Size 24 reserves the space of three longs while naming only the first: 8 bytes are named and
  /// 16 are padding.
  /// </summary>
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct Subgroup
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct SubgroupAttribute
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct SubgroupManager
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct UserId
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct UserTypeContainer
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct VerifyCallParam
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct VideoFrame
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct VideoRender
{
  private long data;
}

/// <summary>
/// VideoStatus is 8 bytes with a 4-byte int field, so 4 trailing bytes are padding.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
public struct VideoStatus
{
  private int data;
}

/// <summary>
/// Size 16 with a 4-byte field leaves 12 bytes unnamed; keep Size in step with the native type if
/// that type changes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
public struct VideoStatusResult
{
  private int data;
}

/// <summary>
/// Same 24-byte layout as String, but public, so it can appear in the assembly's public signatures.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
public struct WString
{
  private long data;
}
