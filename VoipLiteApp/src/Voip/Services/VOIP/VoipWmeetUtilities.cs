/*
 * Static pass-throughs to the WmeetModelAdapter singleton, covering version and screen-sharing
 * statistics queries, usage-statistic reporting, language setting and annotation settings. Each
 * method fetches the adapter through GetInstance on every call, so callers never hold it. This
 * class keeps no state of its own.
 */
using WmeetAdapter;

namespace Voip.Services.VOIP;

public static class VoipWmeetUtilities
{
    //-----Voip Wmeet API-----
    public static string GetWmeetVersion()
    {
        return WmeetModelAdapter.GetInstance().GetWmeetVersion();
    }

    public static bool GetScreenSharingStats(ref ScreenSharingStatsAdt stats)
    {
        // The adapter fills the caller's struct through ref, and the bool reports success.
        return WmeetModelAdapter.GetInstance().GetScreenSharingStats(ref stats);
    }

    //-----Voip Wmeet Statistic API-----
    public static void WmeetStatisticVoipDeviceOpen(string clientDevice, string clientDeviceType)
    {
        WmeetModelAdapter.GetInstance().WmeetStatisticVoipDeviceOpen(clientDevice, clientDeviceType);
    }

    public static void WmeetStatisticInitialize(Wmeet_Statistics_Brand_Adt brand, string version, bool isEnvAlpha, bool isEnvWorks)
    {
        // Initialize and UnInitialize are forwarded as they are; nothing here checks the order of
        // the statistics calls.
        WmeetModelAdapter.GetInstance().WmeetStatisticInitialize(brand, version, isEnvAlpha, isEnvWorks);
    }

    public static void WmeetStatisticUserLogin(string serviceLoc, string domainId, string domain, string userId, string userName)
    {
        WmeetModelAdapter.GetInstance().WmeetStatisticUserLogin(serviceLoc, domainId, domain, userId, userName);
    }

    public static void WmeetStatisticFeatureClick(FeatureTypeAdt type)
    {
        // VoipService calls this after enabling Nvidia audio and after every reaction it sends.
        WmeetModelAdapter.GetInstance().WmeetStatisticFeatureClick(type);
    }

    public static void WmeetStatisticUnInitialize()
    {
        WmeetModelAdapter.GetInstance().WmeetStatisticUnInitialize();
    }
    public static void SetLanguage(string language)
    {
        WmeetModelAdapter.GetInstance().SetLanguage(language);
    }

    public static void SetPathAnnotation(string path)
    {
        WmeetModelAdapter.GetInstance().SetPathAnnotation(path);
    }
    public static void SetAnnotationEnable(bool enable)
    {
        WmeetModelAdapter.GetInstance().SetAnnotationEnable(enable);
    }
    public static bool IsAnnotationEnable()
    {
        return WmeetModelAdapter.GetInstance().IsAnnotationEnable();
    }
}
