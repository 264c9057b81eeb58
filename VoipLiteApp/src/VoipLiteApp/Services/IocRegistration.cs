/*
 * Builds the service provider behind CommunityToolkit's Ioc.Default: the UI dispatcher and the
 * shared weak-reference messenger as given instances, a fixed list of singleton services, and each
 * assembly type marked RegisterWithIoc, added as singleton or transient by its mode.
 */
using System.Reflection;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using VoipLiteApp.Models;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using VoipLiteTransport.Services;
using VoipLiteUtilities.Models;

namespace VoipLiteApp.Services
{
    /// <summary>
    /// The program's services in Ioc.Default. The start calls Configure once, before anything
    /// resolves a service, with the dispatcher of the UI thread.
    /// </summary>
    public static class IocRegistration
    {
        public static void Configure(IDispatcherQueue dispatcherQueue)
        {
            // The provider builds each listed service when it is first resolved, and then shares
            // that one instance.
            var services = new ServiceCollection()
                .AddSingleton(dispatcherQueue)
                .AddSingleton<IMessenger>(WeakReferenceMessenger.Default)
                .AddSingleton<NamedPipeClient>()
                .AddSingleton<VoipInfo>()
                .AddSingleton<ChatRoomManager>()
                .AddSingleton<ParticipantDataMgr>()
                .AddSingleton<ProfileManagerImpl>()
                .AddSingleton<ProfileCard>()
                .AddSingleton<ViewModelManager>()
                .AddSingleton<WindowManager>()
                .AddSingleton<StickerManager>()
                .AddSingleton<MeetingStateManager>()
                .AddSingleton<VoipLiteMonitor>();

            // The view models say their lifetime through [RegisterWithIoc].
            foreach (var type in typeof(IocRegistration).Assembly.GetTypes())
            {
                // A type without the attribute yields a null mode and is left out, as is any mode
                // value other than the two below.
                var mode = type.GetCustomAttribute<RegisterWithIocAttribute>()?.Mode;
                if (mode == InstanceMode.Singleton)
                    services.AddSingleton(type);
                else if (mode == InstanceMode.Transient)
                    services.AddTransient(type);
            }

            // Ioc.Default accepts a provider only once, so a second Configure call throws.
            Ioc.Default.ConfigureServices(services.BuildServiceProvider());
        }
    }
}
