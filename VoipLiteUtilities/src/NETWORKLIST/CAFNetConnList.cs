/*
 * Declares two COM interfaces, cut down to the members used here: a connectivity query and a
 * callback that receives connectivity changes.
 */
namespace NETWORKLIST
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B"), TypeIdentifier]
    public interface INetworkListManager
    {
        /// <summary>
        /// Stands for six earlier vtable slots, so GetConnectivity binds to the seventh entry;
        /// member order must match the native interface or calls land on the wrong method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName]
        void _VtblGap1_6();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        NLM_CONNECTIVITY GetConnectivity();
    }

    /// <summary>
    /// IUnknown-based callback interface: an implementer receives ConnectivityChanged with the new
    /// connectivity value.
    /// </summary>
    [ComImport, Guid("DCB00001-570F-4A9B-8D69-199FDBA5723B"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INetworkListManagerEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ConnectivityChanged([In] NLM_CONNECTIVITY newConnectivity);
    }
}
