/*
 * Stores at most one object per runtime type name, which callers later fetch or remove by type.
 * The key and value lists it returns are copies.
 */
using System.Collections.Generic;

namespace VoipLiteApp.Services;

public class CacheManager
{
    private readonly Dictionary<string, object> _cacheDict = new Dictionary<string, object>();

    public CacheManager()
    {

    }

    public void Cache(object vm)
    {
        string name = vm.GetType().Name;
        // Add throws if an object with the same type name is already cached.
        _cacheDict.Add(name, vm);
    }

    public void UnCache(object vm)
    {
        string name = vm.GetType().Name;
        _cacheDict.Remove(name);
    }

    public void UnCache<T>()
    {
        string name = typeof(T).Name;
        _cacheDict.Remove(name);
    }

    public List<string> GetKeysList()
    {
        return new List<string>(_cacheDict.Keys);
    }

    public List<object> GetValuesList()
    {
        return new List<object>(_cacheDict.Values);
    }

    public T GetCacheObject<T>()
    {
        // Lookup uses the short type name, so T must name the cached object's runtime type;
        // otherwise default is returned.
        var name = typeof(T).Name;
        if (_cacheDict.TryGetValue(name, out var viewModel))
        {
            return (T)viewModel;
        }
        return default;
    }

}
