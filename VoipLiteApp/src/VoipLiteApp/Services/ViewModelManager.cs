
namespace VoipLiteApp.Services;

/// <summary>
/// ViewModel manager
/// </summary>
public class ViewModelManager
{
    private readonly CacheManager _cacheManager;
    /// <summary>
    /// Constructor
    /// </summary>
    public ViewModelManager()
    {
        _cacheManager = new CacheManager();
    }

    /// <summary>
    /// Cache ViewModel
    /// </summary>
    /// <param name="vm">ViewModel</param>
    public void CacheViewModel(object vm)
    {
        _cacheManager.Cache(vm);
    }

    /// <summary>
    /// Release ViewModel from cache
    /// </summary>
    /// <param name="vm">ViewModel</param>
    public void UnCacheViewModel(object vm)
    {
        _cacheManager.UnCache(vm);
    }

    /// <summary>
    /// Release ViewModel from cache
    /// </summary>
    /// <typeparam name="TViewModel">ViewModel</typeparam>
    public void UnCacheViewModel<TViewModel>() where TViewModel : new()
    {
        _cacheManager.UnCache<TViewModel>();
    }

    /// <summary>
    /// Get ViewModel
    /// </summary>
    /// <typeparam name="TViewModel">ViewModel</typeparam>
    /// <returns>ViewModel</returns>
    public TViewModel GetViewModel<TViewModel>() where TViewModel : new()
    {
        // Only one instance per type is kept, so repeated calls return the same view model until
        // it is uncached.
        var vm = _cacheManager.GetCacheObject<TViewModel>();
        if (vm == null)
        {
            // Created lazily on first request and cached at once, so later calls share this
            // instance.
            vm = new TViewModel();
            CacheViewModel(vm);
        }

        return vm;
    }
}
