/*
 * Checks the program's start-up pieces from outside. It checks that the Ioc container built by
 * TestIoc resolves every service the program asks for, and that the JSON string loader answers
 * every literal key the sources pass to GetValueByUid. It also checks that App.TryReadConfig
 * accepts only a well-formed JSON argument, and that each CImage in the XAML gets its picture
 * either from a shipped file or from code. The last two checks read the program's own .cs and
 * .xaml files, which ProgramSources finds by climbing from the test output folder to the solution.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using VoipLiteApp;
using VoipLiteApp.Models;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.ViewModels;
using VoipLiteTransport.Services;
using VoipLiteUtilities.Models;
using Xunit;

namespace VoipLite.Tests
{
    /// <summary>The start: the program's Ioc configuration, its strings, its config argument.</summary>
    public class AppTests
    {
        [Fact]
        public void Ioc_ResolvesEveryServiceTheProgramAsksFor()
        {
            TestIoc.Ensure();
            Assert.NotNull(Ioc.Default.GetService<IDispatcherQueue>());
            Assert.Same(WeakReferenceMessenger.Default, Ioc.Default.GetService<IMessenger>());
            // Each pair asks the container twice and expects one object back, so these services
            // must be registered as singletons; a transient registration would fail here.
            Assert.Same(Ioc.Default.GetService<NamedPipeClient>(), Ioc.Default.GetService<NamedPipeClient>());
            Assert.Same(Ioc.Default.GetService<VoipInfo>(), Ioc.Default.GetService<VoipInfo>());
            // Only resolution is tested: each type must come back non-null, whatever its lifetime.
            foreach (var type in new[] { typeof(ChatRoomManager), typeof(ParticipantDataMgr), typeof(ProfileManagerImpl), typeof(ProfileCard),
                typeof(ViewModelManager), typeof(WindowManager), typeof(StickerManager), typeof(MeetingStateManager), typeof(VoipLiteMonitor) })
                Assert.NotNull(Ioc.Default.GetService(type));
            // MainViewModel's constructor starts Windows' network-list COM server, which Linux lacks.
            Assert.True(Ioc.Default.GetService<IServiceProviderIsService>().IsService(typeof(MainViewModel)));
            // BackgroundSettingViewModel asks the CDN for the background list when it is made; a server of
            // this machine answers, and the request is waited for so that it does not outlive the test.
            using var cdn = LocalHttp.Json("{}");
            using (cdn.AsProgramProxy())
            {
                Assert.NotNull(Ioc.Default.GetService<BackgroundSettingViewModel>());
                cdn.WaitForRequests("/voip_bg/metaInfo");
            }
        }

        [Fact]
        public void ResourceManager_AnswersEveryKeyFromTheShippedStrings()
        {
            // MainView reads "<dir>\Strings\language.json"; on Linux that backslash is part of the file name.
            string dir = Directory.CreateTempSubdirectory().FullName;
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Strings", "language.json"), Path.Combine(dir, "Strings\\language.json"));
            ResourceJsonLoader.Load(Path.Combine(dir, "Strings"));
            // ResourceManager.GetValueByUid answers through this loader in the JSON mode MainView sets.
            foreach (var key in StringKeysTheCodeAsksFor())
                Assert.NotEqual("", ResourceJsonLoader.GetValue(key, "en-us"));
            // A format string has to keep its %s placeholder, or the caller filling it in would
            // show the bare text.
            Assert.Contains("%s", ResourceJsonLoader.GetValue("call_error_busy_format", "en-us"));
            // An unknown key gives the empty string, not null, which is why the loop above
            // compares with "".
            Assert.Equal("", ResourceJsonLoader.GetValue("no_such_key", "en-us"));
        }

        [Fact]
        public void Start_ReadsTheConfigArgumentAndRefusesAMissingOrMalformedOne()
        {
            TestIoc.Ensure();
            // Only the program name and no JSON argument: refused.
            Assert.False(App.TryReadConfig(new[] { "Voip.exe" }, out _));
            // An argument that is not JSON is refused the same way, not thrown.
            Assert.False(App.TryReadConfig(new[] { "Voip.exe", "{not json" }, out _));
            // A minimal config with each section the reader is given; two fields are then read
            // back to show it was parsed, not just accepted.
            string json = "{\"AppInfo\":{\"Target\":\"naverworks\",\"DeviceLanguage\":\"en\",\"AppVersion\":\"1.0\"},\"Hosts\":{\"ServerType\":\"alpha\"},"
                + "\"UserInfo\":{\"UserNo\":\"u1\"},\"LabSettings\":[],\"Translators\":[]}";
            Assert.True(App.TryReadConfig(new[] { "Voip.exe", json }, out var config));

            Assert.Equal("naverworks", config.AppInfo.Target);
            Assert.Equal("u1", config.UserInfo.UserNo);
        }

        [Fact]
        public void EveryCImageHasASourceThatTheBuildShips()
        {
            // CImage reads its Source path when it loads, relative to the program's folder.
            string code = string.Concat(Directory.EnumerateFiles(ProgramSources(), "*.cs", SearchOption.AllDirectories).Select(File.ReadAllText));
            var images = Directory.EnumerateFiles(ProgramSources(), "*.xaml", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"<\w+:CImage\b[^>]*>").Select(m => Path.GetFileName(f) + ": " + m.Value)).ToList();
            // A floor on the match count, so a regex that finds nothing cannot let the loop below
            // pass with no checks.
            Assert.True(images.Count > 30);
            foreach (var image in images)
            {
                var source = Regex.Match(image, @"\sSource=""([^""]*)""");
                // With no Source attribute, the image must be named and some .cs file must assign
                // "<name>.Source ="; an unnamed image gives name "" and fails.
                if (!source.Success)
                {
                    string name = Regex.Match(image, @"x:Name=""(\w+)""").Groups[1].Value;
                    Assert.True(name != "" && code.Contains(name + ".Source ="), image);
                }
                else if (!source.Groups[1].Value.StartsWith("{"))
                {
                    // Values starting with "{" are bindings and are skipped. The leading slash is
                    // trimmed because Path.Combine would treat "/Assets/a.png" as rooted and drop
                    // the base folder, so it becomes "Assets/a.png".
                    string path = source.Groups[1].Value.TrimStart('/');
                    // An image_%d_dpi path is read from the folder of the nearest DPI shipped.
                    Assert.True(Enumerable.Range(1, 960).Any(dpi => File.Exists(Path.Combine(AppContext.BaseDirectory, path.Replace("%d", dpi.ToString())))), image);
                }
            }
        }

        private static string ProgramSources()
        {
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            // Climbs from the test output folder one parent at a time until the folder holding
            // VoipLite.sln is reached.
            while (!File.Exists(Path.Combine(root.FullName, "VoipLite.sln")))
                root = root.Parent;
            return Path.Combine(root.FullName, "VoipLiteApp", "src");
        }

        private static IEnumerable<string> StringKeysTheCodeAsksFor()
        {
            var files = Directory.EnumerateFiles(ProgramSources(), "*.*", SearchOption.AllDirectories)
                .Where(f => f.EndsWith(".cs") || f.EndsWith(".xaml"));
            // Only literal keys in single or double quotes are found, such as
            // GetValueByUid("call_error_busy_format"); keys built at run time are not checked.
            var keys = files.SelectMany(f => Regex.Matches(File.ReadAllText(f), @"GetValueByUid\(\s*['""]([A-Za-z0-9_]+)['""]\s*\)").Select(m => m.Groups[1].Value))
                .Distinct().ToList();
            // Same kind of floor as the image count: an empty scan would make the string test pass
            // with nothing checked.
            Assert.True(keys.Count > 200);
            return keys;
        }
    }
}
