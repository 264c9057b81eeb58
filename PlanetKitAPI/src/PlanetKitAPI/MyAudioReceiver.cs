/*
 * Declares an internal 8-byte native-mirroring struct holding one private long.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PlanetKitAPI;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct MyAudioReceiver
{
  private long data;
}
