using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using taltaTro.Hurricane.Extensions;
using taltaTro.Hurricane.Games.Neocron.NCON;
using taltaTro.Hurricane.Games.Neocron.Parser;
using taltaTro.Hurricane.InterOp.Reflection;
using taltaTro.Hurricane.IO.Parser;
using taltaTro.Hurricane.Net.Web;
using taltaTro.Hurricane.Xaml;
using taltaTro.ultimate_launcher.Contracts;
using Xunit;

namespace taltaTro.Tests
{
    public class ViewModelTests
    {
        private class SampleViewModel : ViewModel<SampleViewModel>
        {
            public string Prop { get; set; }

            public void NotifyProp() { Notify(x => x.Prop); }

            public void NotifyConstant() { Notify(x => 1); }
        }

        [Fact]
        public void NotifyRaisesThePropertyNameAndRejectsOtherSelectors()
        {
            var viewModel = new SampleViewModel();
            var names = new List<string>();
            viewModel.PropertyChanged += (sender, e) => names.Add(e.PropertyName);

            viewModel.NotifyProp();

            Assert.Equal(new[] { "Prop" }, names);
            Assert.Throws<InvalidOperationException>(() => viewModel.NotifyConstant());
        }
    }

    public class HostCommunicationTests
    {
        [Fact]
        public void EachPushReachesItsSubscribersAndWithoutAnyDoesNothing()
        {
            var host = new HostCommunication(null, null);
            host.PushConsole(new ConsoleLogItem());
            host.PushCharacterInformation(new CharacterInformation());
            host.PushCharacterDamage(new CharacterDamageInformation("a", null, null));
            host.PushExternalDamageInformation(new ExternalDamageInformation("b", 0, 0, 0, 0, "", "", "", null, null));

            var received = new List<object>();
            host.OnNeocronConsoleHasChanged += item => received.Add(item);
            host.OnCharacterInformationChange += item => received.Add(item);
            host.OnCharacterDamageInformationReceived += item => received.Add(item);
            host.OnExternalDamageInformationReceived += item => received.Add(item);
            var console = new ConsoleLogItem();
            var character = new CharacterInformation();
            var damage = new CharacterDamageInformation("a", null, null);
            var external = new ExternalDamageInformation("b", 0, 0, 0, 0, "", "", "", null, null);
            host.PushConsole(console);
            host.PushCharacterInformation(character);
            host.PushCharacterDamage(damage);
            host.PushExternalDamageInformation(external);

            Assert.Equal(new object[] { console, character, damage, external }, received);
        }
    }

    public class ExternalTypeLoaderTests
    {
        private static readonly string ParserAssembly = typeof(ConsoleLogParser).Assembly.Location;

        [Fact]
        public void FolderAndPatternCreateEveryTypeDerivedFromTAndSkipNonAssemblies()
        {
            var folder = TestSupport.NewTempFolder();
            File.Copy(ParserAssembly, Path.Combine(folder, "parsers.dll"));
            File.WriteAllText(Path.Combine(folder, "broken.dll"), "no assembly");

            var loader = new ExternalTypeLoader<TailParser>(folder, "*.dll", Path.Combine(folder, "console.log"));

            var types = loader.LoadedTypeInstances.Select(instance => instance.GetType().Name).OrderBy(name => name);
            Assert.Equal(new[] { "ConsoleLogParser", "DamageLogParser" }, types);
        }

        [Fact]
        public void TryLoadFromFileAddsToLoadedTypeInstances()
        {
            var folder = TestSupport.NewTempFolder();
            var loader = new ExternalTypeLoader<TailParser>(ParserAssembly, new object[] { folder });
            Assert.Equal(2, loader.LoadedTypeInstances.Count);

            var found = loader.TryLoadFromFile(ParserAssembly).ToList();

            Assert.Equal(2, found.Count);
            Assert.Equal(4, loader.LoadedTypeInstances.Count);
        }

        [Fact]
        public void IndirectSubclassLoadsAndAnAbstractOneIsSkipped()
        {
            var loader = new ExternalTypeLoader<TailParser>(typeof(IndirectTestParser).Assembly.Location, new object[] { "console.log" });

            Assert.Equal(new[] { "IndirectTestParser" }, loader.LoadedTypeInstances.Select(instance => instance.GetType().Name));
        }
    }

    public abstract class AbstractTestParser : TailParser
    {
        protected AbstractTestParser(string fileName) : base(fileName) { }
    }

    public class IndirectTestParser : ConsoleLogParser
    {
        public IndirectTestParser(string fileName) : base(fileName) { }
    }

    public class IIS6DirectoryTests
    {
        [Fact]
        public void ListingGivesFilesWithUrlSizeAndTimeStamp()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var url = new Uri(TestSupport.DataFile("listing.html")).AbsoluteUri;

                var items = new IIS6Directory(url).DirectoryItems.ToList();

                Assert.Equal(new[] { "ux!_Radar.1_0.plugin", "Notes.2_1.plugin" }, items.Select(item => item.Filename));
                Assert.All(items, item => Assert.Equal(url, item.Url));
                Assert.Equal(12345, items[0].Size);
                Assert.Equal(new DateTime(2013, 5, 13, 14, 31, 0), items[0].TimeStamp);
                Assert.Equal(new DateTime(2013, 5, 14, 10, 2, 0), items[1].TimeStamp);
                Assert.Equal(678, items[1].Size);
                Assert.Equal(string.Empty, " 5/14/2013 10:02 AM 678 <A HREF=".Extract("<br>", "<A HREF="));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
