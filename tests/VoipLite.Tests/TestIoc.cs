using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using VoipLiteTransport.Services;

namespace VoipLite.Tests
{
    /// <summary>Configures Ioc.Default once per test run, as the program's start does.</summary>
    public static class TestIoc
    {
        private static readonly Lazy<bool> _configured = new(() =>
        {
            Ioc.Default.ConfigureServices(new ServiceCollection().AddSingleton<NamedPipeClient>().BuildServiceProvider());
            return true;
        });

        public static void Ensure() => _ = _configured.Value;
    }
}
