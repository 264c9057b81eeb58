/*
 * Declares the contract for a screen-share and whiteboard backend. Each start or stop request has
 * a matching success callback and failure callback. The two result events report the outcome of a
 * start as a bool. Queries expose the capture list, the current mode, whether sharing is active
 * and whether a start result has arrived. Three host checks cover the local user, a user number
 * and a user id.
 */
using System.Collections.Generic;

namespace Voip.Services.VOIP.SShare
{
    public interface IPlanetKitScreenShare
    {
        void Initialize();
        void Release();

        void StartShareScreen(long captureId);
        void OnStartShareScreenSuccess();
        void OnStartShareScreenFail();

        void StopShareScreen();
        void OnStopShareScreenSuccess();
        void OnStopShareScreenFail();

        void StartWhiteBoard();
        void OnStartWhiteBoardSuccess();
        void OnStartWhiteBoardFail();

        void StopWhiteBoard();
        void OnStopWhiteBoardSuccess();
        void OnStopWhiteBoardFail();

        void StopPlanetKitShare();

        void InitAllCaptureList();
        List<PKCaptureInfo> GetAllCaptureList();
        bool IsShareHost();
        bool IsShareHost(long userNo);
        bool IsShareHost(string userId);

        bool IsSharing();
        bool IsWhiteBoardMode();
        bool IsScreenShareMode();

        bool HasStartShareResult();
        bool IsStartShareSuccess();

        delegate void OnStartWhiteBoardResultDelegate(bool result);
        event OnStartWhiteBoardResultDelegate OnStartWhiteBoardResultEvent;

        delegate void OnStartMyScreenShareResultDelegate(bool result);
        event OnStartMyScreenShareResultDelegate OnStartMyScreenShareResultEvent;
    }
}
