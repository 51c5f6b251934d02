/*
 * Loads the remote code file through CodesFile_14 from text written into a temp folder, then
 * checks what it parses into RL and availableArray and what it writes back. Line builds a file
 * line as these tests expect it: the remote number, six codes made of the id and a suffix each,
 * and the battery, all tab-separated, while Lines ends each line with a newline. Load writes the
 * text only when it is given one, so Load(null) reads whatever an earlier step left on disk, or no
 * file at all. A bad file is judged by its backup copy, the rewritten file and whether the
 * malformed message was attempted.
 */
using System;
using System.IO;
using System.Linq;
using BriraTix.Connection;
using BriraTix.Core.Interface;
using Xunit;

namespace BriraTix.Tests.Remotes
{
    /// <summary>
    /// RF_CODES.txt, the remote code file, as RemotesModel loads it and the add and remove screens
    /// change and write it.
    /// </summary>
    public sealed class CodesFileTests : IDisposable
    {
        /// <summary>
        /// A line numbered 0; the placeholder case expects it to be dropped without the malformed
        /// message.
        /// </summary>
        private const string Placeholder = "0\tA5A5A5\tA5A5B5\tA5A5C5\tA5A5D5\tA5A5E5\tA5A5F5";
        private readonly RemotesContainer _remotes = new();
        private readonly string _file;

        public CodesFileTests()
        {
            _file = _remotes.Folder.Combine("RF_CODES.txt");
        }

        public void Dispose() => _remotes.Dispose();

        /// <summary>
        /// For example, Line(3, "12AB007F", "2") gives "3\t12AB007FA5\t…\t12AB007FF5\t2".
        /// </summary>
        private static string Line(int number, string id, string battery) =>
            number + string.Concat(new[] { "A5", "B5", "C5", "D5", "E5", "F5" }.Select(suffix => "\t" + id + suffix)) + "\t" + battery;

        private static string Lines(params string[] lines) => string.Concat(lines.Select(line => line + Environment.NewLine));

        private ICodesFile Load(string text)
        {
            if (text != null) File.WriteAllText(_file, text);
            var codes = new CodesFile_14();
            codes.CodesFile(_file, _remotes.Container);
            return codes;
        }

        private string[] Backups() => Directory.GetFiles(_remotes.Folder.Path, "Rf_CodesMALFORMED_*.txt");

        // The malformed-file message box needs WPF, which this runtime lacks: its attempt is logged.
        private bool MalformedMessageShown => _remotes.Logger.Events.Any(e => e.Contains("PresentationFramework"));

        [Fact]
        public void The_file_is_read_into_the_remotes_and_their_numbers_are_no_longer_free()
        {
            // The third remote has no battery, and TrimEnd removes the tab left before it, so its
            // line ends at its last code.
            var text = Lines(Line(3, "12AB007F", "2"), Line(7, "0C0FFEE0", "1"), Line(9, "0BADF00D", "").TrimEnd('\t'));

            var codes = Load(text);

            Assert.Equal(new[] { 3, 7, 9 }, codes.RL.Select(r => r.RemoteNumber));
            Assert.Equal(7, codes.getFriendly(codes.RL, "0C0FFEE0"));
            Assert.Equal("12AB007F", codes.getMacID(codes.RL, 3));
            // The id is given in lower case here and is still found.
            Assert.True(codes.checkIfRemoteIdInFile(codes.RL, "0badf00d"));
            // The 255 free numbers less the three taken by the file leave 252; the numbers are
            // held as strings.
            Assert.Equal(252, codes.availableArray.Count);
            Assert.DoesNotContain("7", codes.availableArray);
            // A good file is left exactly as written, and no backup is made.
            Assert.Equal(text, File.ReadAllText(_file));
            Assert.Empty(Backups());
        }

        [Theory]
        [InlineData("blank line", false)]
        [InlineData("placeholder line", false)]
        [InlineData("line without a number", true)]
        [InlineData("number out of range", true)]
        [InlineData("repeated number", true)]
        public void A_bad_file_is_kept_aside_and_rewritten_from_its_good_lines(string fault, bool malformed)
        {
            string good = Line(3, "12AB007F", "2");
            // The default arm is the repeated number: the second line reuses 3, and only the first
            // line with it is kept.
            string text = fault switch
            {
                "blank line" => Lines(good, "", Line(7, "0C0FFEE0", "1")),
                "placeholder line" => Lines(Placeholder, good),
                "line without a number" => Lines("x\t0C0FFEE0A5", good),
                "number out of range" => Lines(good, Line(300, "0C0FFEE0", "1")),
                _ => Lines(good, Line(3, "0C0FFEE0", "1")),
            };

            var codes = Load(text);

            var kept = fault == "blank line" ? Lines(good, Line(7, "0C0FFEE0", "1")) : Lines(good);
            Assert.Equal(kept, File.ReadAllText(_file));
            // Kept ends with a newline, so Split yields one empty piece after the last line; less
            // one, that is the line count, two for the blank-line case.
            Assert.Equal(kept.Split(Environment.NewLine).Length - 1, codes.RL.Count);
            Assert.Equal(text, File.ReadAllText(Assert.Single(Backups())));
            // Blank and placeholder lines are dropped quietly; the other faults also try to show
            // the message.
            Assert.Equal(malformed, MalformedMessageShown);
        }

        [Fact]
        public void Remotes_added_and_removed_are_written_and_read_back()
        {
            var codes = Load(null);
            Assert.Empty(codes.RL);
            Assert.Equal(255, codes.availableArray.Count);

            // Added as the add screen does: the pressed remote under the number chosen.
            foreach (var (id, number) in new[] { ("12AB007F", 3), ("0C0FFEE0", 5) })
            {
                // The battery is given as "02" but written back as "2".
                codes.addItemToRemoteList(id, number, "02");
                codes.deleteItemFromAvailableList(codes.availableArray, number);
            }
            codes.WriteCodesFile(codes.RL);
            Assert.Equal(Lines(Line(3, "12AB007F", "2"), Line(5, "0C0FFEE0", "2")), File.ReadAllText(_file));

            // Removed as the remove screen does with the current remote.
            codes.addItemToAvailableList(codes.availableArray, 3);
            codes.deleteItemFromRemoteList(codes.RL, 3);
            codes.GetvalidRemotes.Remove("3");
            codes.WriteCodesFile(codes.RL);

            // The freed 3 goes back between 2 and 4, while 5 stays taken.
            Assert.Equal(new[] { "1", "2", "3", "4", "6" }, codes.availableArray.Take(5));
            var again = Load(null);
            Assert.Equal(5, again.RL.Single().RemoteNumber);
            Assert.Equal("0C0FFEE0", again.getMacID(again.RL, 5));
            Assert.Equal(254, again.availableArray.Count);
            Assert.Empty(Backups());
        }

        [Fact]
        public void A_freed_number_shows_in_the_free_list_the_add_screen_holds()
        {
            var codes = Load(null);
            var shown = codes.availableArray;
            codes.deleteItemFromAvailableList(shown, 3);

            // Freed as the remove screen does.
            codes.addItemToAvailableList(codes.availableArray, 3);

            // A list the add screen already holds still shows the freed number, since the number
            // goes into that same list instance.
            Assert.Same(shown, codes.availableArray);
            Assert.Equal(Enumerable.Range(1, 255).Select(n => n.ToString()), shown);
        }
    }
}
