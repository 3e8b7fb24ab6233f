/*
 * Tests the console, damage, character damage and launcher news parsers against real files in
 * throwaway temp folders. The polled parsers are switched on through IsEnabled, and the test then
 * writes or appends a file. Their handlers add each raised item to a list under a lock.
 * TestSupport.WaitFor takes the same lock while polling that list, because the items arrive off
 * the test thread. The news parser is called directly, and its results are checked at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using taltaTro.Hurricane.Games.Neocron.Parser;
using Xunit;

namespace taltaTro.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own folder, log file and
    /// parser. Dispose stops polling before it deletes the folder the parser reads.
    /// </summary>
    public class ConsoleLogParserTests : IDisposable
    {
        private readonly string _folder = TestSupport.NewTempFolder();
        private readonly string _logFile;
        private readonly List<ConsoleLogItem> _items = new List<ConsoleLogItem>();
        private readonly ConsoleLogParser _parser;

        public ConsoleLogParserTests()
        {
            _logFile = Path.Combine(_folder, "console.log");
            // The log already holds a line when the parser is created. Each test sees only what it
            // appends afterwards, so this line must never be raised; Assert.Single in the first
            // test checks that.
            File.WriteAllText(_logFile, "12-05-2013 12:30:00 > /before" + Environment.NewLine);
            _parser = new ConsoleLogParser(_logFile);
            _parser.OnChange += item => { lock (_items) _items.Add(item); };
        }

        public void Dispose()
        {
            _parser.IsEnabled = false;
            Directory.Delete(_folder, true);
        }

        private void Append(string lines)
        {
            File.AppendAllText(_logFile, lines + Environment.NewLine);
        }

        [Fact]
        public void AppendedLocalCommandIsRaisedAndEarlierLinesAreNot()
        {
            _parser.IsEnabled = true;
            // The stamp is day-month-year: "13-05-2013 12:31:14" becomes 13 May 2013, 12:31:14. A
            // bare "/radio" after "> " gives a local-only command with no writer.
            Append("13-05-2013 12:31:14 > /radio");

            Assert.True(TestSupport.WaitFor(_items, 1));
            var item = Assert.Single(_items);
            Assert.True(item.IsLocalOnly);
            Assert.True(item.IsCommand);
            Assert.Equal("/radio", item.Text);
            Assert.Equal(new DateTime(2013, 5, 13, 12, 31, 14), item.TimeStamp);
        }

        [Fact]
        public void ChatLineHasWriterAndLineThatDoesNotFitIsDropped()
        {
            _parser.IsEnabled = true;
            // The first line has no time stamp and is dropped. Only the second line yields an
            // item: the writer is the part before " : " and the text is the part after it.
            Append("no time stamp here" + Environment.NewLine + "13-05-2013 12:31:49 > Player_Two : Test Text");

            Assert.True(TestSupport.WaitFor(_items, 1));
            var item = Assert.Single(_items);
            Assert.False(item.IsLocalOnly);
            Assert.False(item.IsCommand);
            Assert.Equal("Player_Two", item.Writer);
            Assert.Equal("Test Text", item.Text);
        }

        [Fact]
        public void ChannelLineWithEqualDayAndMonthAndEqualHourAndMinuteIsParsed()
        {
            _parser.IsEnabled = true;
            // Day and month are both 05, and hour and minute are both 12. The word after the first
            // " > " becomes the channel, and everything up to " : " becomes the writer, even with
            // its own " > ". So "21-12-99 > SYSTEM" stays whole as the writer.
            Append("05-05-2013 12:12:14 > zone > 21-12-99 > SYSTEM : perk ReworksCost");

            Assert.True(TestSupport.WaitFor(_items, 1));
            var item = Assert.Single(_items);
            Assert.Equal(new DateTime(2013, 5, 5, 12, 12, 14), item.TimeStamp);
            Assert.Equal("zone", item.Channel);
            Assert.Equal("21-12-99 > SYSTEM", item.Writer);
            Assert.Equal("perk ReworksCost", item.Text);
        }

        [Fact]
        public void DisabledParserRaisesNothing()
        {
            // One line is written before enabling and one after disabling again. The half-second
            // sleep gives the poller time, and no item may appear.
            Append("13-05-2013 12:31:14 > /never enabled");
            _parser.IsEnabled = true;
            _parser.IsEnabled = false;
            Append("13-05-2013 12:31:15 > /disabled again");

            Thread.Sleep(500);
            Assert.Empty(_items);
        }

        [Fact]
        public void ShorterFileIsReadFromItsStart()
        {
            _parser.IsEnabled = true;
            // Rewriting the file leaves it shorter than the first content. The parser then reads
            // it from its start and raises "/x".
            File.WriteAllText(_logFile, "14-05-2013 08:00:00 > /x" + Environment.NewLine);

            Assert.True(TestSupport.WaitFor(_items, 1));
            Assert.Equal("/x", _items[0].Text);
        }
    }

    public class DamageLogParserTests
    {
        [Fact]
        public void DamageLogGivesValuesPerChannel()
        {
            TestSupport.UseEnglishCulture();
            var folder = TestSupport.NewTempFolder();
            var parser = new DamageLogParser(folder);
            var updates = new List<ExternalDamageInformation>();
            parser.OnDamageLogUpdate += update => { lock (updates) updates.Add(update); };
            parser.IsEnabled = true;
            var lines = File.ReadAllLines(TestSupport.DataFile("Damage_00.log"));
            // The lines are rejoined with a bare "\n", so the parser has to split on LF alone. The
            // test waits for at least as many updates as there are lines.
            File.WriteAllText(Path.Combine(folder, "Damage_00.log"), string.Join("\n", lines));

            Assert.True(TestSupport.WaitFor(updates, lines.Length));
            parser.IsEnabled = false;
            // The update at the last line's index carries the values from the data file's final
            // line.
            var last = updates[lines.Length - 1];
            Assert.Equal(3, last.WeaponId);
            Assert.Equal(12, last.EnergyValue, 4);
            Assert.Equal("Ambience", last.DamageCause);
            Assert.Equal("Regular", last.DamageType);
            Assert.Equal("INS - FUL", last.DamageKind);
            Assert.Equal(0.0113333333, last.DamageOverTime.Psi.Value, 6);
            Assert.Equal(327690, last.DamageOverTime.Psi.Duration, 1);
            Assert.Equal(0.018, last.DamageOverTime.XRay.Value, 6);
            Assert.Equal(4599960, last.DamageOverTime.XRay.Duration, 1);
            Assert.Equal(0.01, last.DamageOverTime.Heat.Value, 6);
            Assert.Equal(360000, last.DamageOverTime.Heat.Duration, 1);
            Assert.Equal(0.003, last.DamageOverTime.Pierce.Value, 6);
            Assert.Equal(14, last.InstantDamage.Psi, 4);
            Assert.Equal(1.5, last.InstantDamage.Force, 4);
            Assert.Equal(0, last.InstantDamage.XRay, 4);
        }
    }

    public class CharacterDamageLogParserTests
    {
        /// <summary>
        /// One block yields one update: a signed damage line with the kind and the hit zone, then
        /// four "Reduced by" lines, then a closing line. The leading "-7.80" becomes Modification,
        /// and its negative sign is read as Damage.
        /// </summary>
        private const string TargetResult =
            "Damage: -7.80 Target healthBarHWB,HealthBar HitZone 2 - Damage: 3.31\n" +
            "Reduced by Psi Damage: 5.00 (Reduction: 1.50 - 30.00 Percentage)\n" +
            "Reduced by Shield Damage: 4.00 (Reduction: 1.00 - 20.00 Percentage)\n" +
            "Reduced by Player Armor Damage: 3.00 (Reduction: 0.75 - 25.00 Percentage)\n" +
            "Reduced by Player Skills Damage: 2.00 (Reduction: 0.20 - 10.00 Percentage)\n" +
            "Results of this target\n";

        [Fact]
        public void TargetResultIsRaisedAndChangeCharacterFollowsTheOtherFile()
        {
            TestSupport.UseEnglishCulture();
            var folder = TestSupport.NewTempFolder();
            // The file written below is named after the character, "Alpha_00.log", and the
            // update's Name matches it.
            var parser = new CharacterDamageLogParser("Alpha", folder);
            var updates = new List<CharacterDamageInformation>();
            parser.OnCharDamageLogUpdate += update => { lock (updates) updates.Add(update); };
            parser.IsEnabled = true;
            File.WriteAllText(Path.Combine(folder, "Alpha_00.log"), TargetResult);

            Assert.True(TestSupport.WaitFor(updates, 1));
            var first = updates[0];
            Assert.Equal("Alpha", first.Name);
            Assert.Equal(-7.8, first.Damage.Modification, 4);
            Assert.Equal(ModificationKind.Damage, first.Damage.ModificationKind);
            Assert.Equal("healthBarHWB,HealthBar", first.Damage.Kind);
            Assert.Equal(2, first.Damage.Target);
            Assert.Equal(5, first.Damage.Psi.Damage, 4);
            Assert.Equal(1.5, first.Damage.Psi.Reduction, 4);
            Assert.Equal(30, first.Damage.Psi.Percentage, 4);
            Assert.Equal(4, first.Damage.Shield.Damage, 4);
            Assert.Equal(0.75, first.Damage.Armor.Reduction, 4);
            Assert.Equal(10, first.Damage.Skill.Percentage, 4);

            // The short sleep comes first, and the count is taken under the lock. Any late Alpha
            // updates are then included before the switch.
            Thread.Sleep(300);
            int alphaUpdates;
            lock (updates) alphaUpdates = updates.Count;
            parser.ChangeCharacter("Beta");
            parser.IsEnabled = true;
            // Alpha's file grows after the switch. The assertion below requires every later update
            // to be Beta's, so the old file must no longer be followed.
            File.AppendAllText(Path.Combine(folder, "Alpha_00.log"), TargetResult);
            // A positive value, 4.20, turns the same block into a Heal.
            File.WriteAllText(Path.Combine(folder, "Beta_00.log"), TargetResult.Replace("-7.80", "4.20"));

            Assert.True(TestSupport.WaitFor(updates, alphaUpdates + 1));
            // The extra wait gives any stray Alpha update time to arrive, so the assertion below
            // would catch it.
            Thread.Sleep(300);
            parser.IsEnabled = false;
            var later = updates.Skip(alphaUpdates).ToList();
            Assert.All(later, update => Assert.Equal("Beta", update.Name));
            Assert.Equal(ModificationKind.Heal, later[0].Damage.ModificationKind);
        }
    }

    public class LauncherNewsParserTests
    {
        [Fact]
        public void NewsPageGivesItemsWithBothDateForms()
        {
            // This Parse overload takes a path. The two items carry their stamps in different date
            // forms, yet both read to 18:30. Every item shares the patch level 42 taken from the
            // page's "Server version: 42".
            var items = new LauncherNewsParser().Parse(TestSupport.DataFile("news.html")).ToList();

            Assert.Equal(2, items.Count);
            Assert.Equal("Patch day", items[0].Title);
            Assert.Equal("Line one" + Environment.NewLine + "Line two", items[0].Content);
            Assert.Equal(new DateTime(2010, 12, 24, 18, 30, 0), items[0].TimeStamp);
            Assert.Equal("Event", items[1].Title);
            Assert.Equal("Come along", items[1].Content);
            Assert.Equal(new DateTime(2013, 5, 5, 18, 30, 0), items[1].TimeStamp);
            Assert.All(items, item => Assert.Equal(42, item.PatchLevel));
        }

        [Fact]
        public void PageWithoutServerVersionOrMissingFileFails()
        {
            // Removing the server version text makes Parse on the bytes throw
            // InvalidOperationException.
            var page = File.ReadAllText(TestSupport.DataFile("news.html")).Replace("Server version: 42", "");

            Assert.Throws<InvalidOperationException>(() => new LauncherNewsParser().Parse(Encoding.Default.GetBytes(page)));
            // A brand-new temp folder is empty, so the path cannot exist and Parse throws
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => new LauncherNewsParser().Parse(Path.Combine(TestSupport.NewTempFolder(), "news.html")));
        }
    }
}
