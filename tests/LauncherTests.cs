using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using taltaTro.Launcher.NewsManagement;
using taltaTro.Launcher.Settings;
using taltaTro.Launcher.ViewModels;
using taltaTro.ultimate_launcher.Contracts;
using Xunit;

namespace taltaTro.Tests
{
    /// <summary>
    /// LauncherSettings reads LauncherHost.exe.config beside the entry assembly, this test exe; each
    /// test puts the file back as it was.
    /// </summary>
    public class LauncherSettingsTests : IDisposable
    {
        private static readonly string ConfigFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LauncherHost.exe.config");
        private readonly string _original = File.ReadAllText(ConfigFile);

        public void Dispose()
        {
            File.WriteAllText(ConfigFile, _original);
        }

        [Fact]
        public void TheNineKeysAreRead()
        {
            var settings = new LauncherSettings();

            Assert.Equal("http://localhost/radio", settings.WebStreamUrl);
            Assert.Equal("http://localhost/news.html", settings.LauncherNewsUrl);
            Assert.Equal("plugins", settings.PluginPath);
            Assert.Equal("*.plugin", settings.PluginPattern);
            Assert.Equal(@"C:\Neocron2", settings.NeocronPath);
            Assert.Equal("http://localhost/plugins/", settings.LauncherPluginPage);
            Assert.Equal("update", settings.UpdatePath);
            Assert.Equal("http://localhost/update", settings.UpdatePage);
            Assert.Equal(0, settings.UpdateLevel);
        }

        [Fact]
        public void MissingKeyGivesInvalidOperationException()
        {
            File.WriteAllText(ConfigFile, Regex.Replace(_original, "<add key=\"UpdatePage\"[^>]*>", string.Empty));

            Assert.Throws<InvalidOperationException>(() => new LauncherSettings());
        }

        [Fact]
        public void ConfigurationChangeIsNotifiedSavedAndReadBack()
        {
            SettingsManager.Initialize();
            var viewModel = new ConfigurationViewModel();
            var names = new List<string>();
            viewModel.PropertyChanged += (sender, e) => names.Add(e.PropertyName);

            viewModel.NeocronPath = "/games/neocron";
            SettingsManager.LauncherSettings.Save();
            SettingsManager.Initialize();

            Assert.Equal(new[] { "NeocronPath" }, names);
            Assert.Equal("/games/neocron", SettingsManager.LauncherSettings.NeocronPath);
            Assert.Equal("/games/neocron", new ConfigurationViewModel().NeocronPath);
        }
    }

    public class NeocronNewsManagerTests
    {
        [Fact]
        public void ScanGivesTheNewsAndAFailureKeepsThem()
        {
            SettingsManager.Initialize();
            SettingsManager.LauncherSettings.LauncherNewsUrl = new Uri(TestSupport.DataFile("news.html")).AbsoluteUri;

            NeocronNewsManager.Scan();

            var news = NeocronNewsManager.News;
            Assert.Equal(new[] { "Patch day", "Event" }, news.Select(item => item.Title));

            SettingsManager.LauncherSettings.LauncherNewsUrl = new Uri(TestSupport.DataFile("missing.html")).AbsoluteUri;
            Assert.Throws<InvalidOperationException>(() => NeocronNewsManager.Scan());
            Assert.Same(news, NeocronNewsManager.News);
        }
    }
}
