// The front-end jobs played through the start, each run a process of its own: boot, splash, intro, title,
// grown-ups gate, menu, missing items, back key and modals, scene changes and the sound the scenes play.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test either starts the game as a process of its own through GameRun.Play, with a fixed
    /// seed and a prefs file, and reads its log, or runs a static method in IsolatedGame; each show
    /// command prints scene lines with the shown object names indented beneath them, and Shows cuts
    /// that output into blocks.
    /// </summary>
    public class FrontEndTests
    {
        /// <summary>
        /// These command prefixes start the scripts, and GameRun.Play splits commands on ";" into
        /// lines; ToMenu adds a tap on btnPlay and two more seconds to the ToTitle wait.
        /// </summary>
        const string ToTitle = "wait 12; ";
        const string ToMenu = ToTitle + "tap btnPlay; wait 2; ";

        /// <summary>The blocks that the show command printed, in order.</summary>
        static List<string> Shows(GameRun run)
        {
            var shows = new List<string>();
            // Stripping '\r' lets EndsWith(" (loaded)") match on CRLF output as well.
            var lines = run.Output.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            bool Scene(int i) { return lines[i].StartsWith("[Scene] ") && lines[i].EndsWith(" (loaded)"); }
            for (int i = 0; i < lines.Length; i++)
            {
                if (!Scene(i)) continue;
                // A block takes the run of loaded-scene lines, then every following line that does
                // not start with "[", which are the indented object names; the next tagged log
                // line ends it.
                var block = new List<string>();
                while (i < lines.Length && Scene(i)) block.Add(lines[i++]);
                while (i < lines.Length && !lines[i].StartsWith("[")) block.Add(lines[i++]);
                shows.Add(string.Join("\n", block));
                // The inner loops leave i on the line that ended the block, and stepping back lets
                // the for loop's i++ look at that line again, since it may start the next block:
                // lines "[Scene] A (loaded)", "  splash", "[Scene] B (loaded)" leave i at 2, set
                // to 1, then back to 2, giving two blocks.
                i--;
            }
            return shows;
        }

        static void InOrder(GameRun run, params string[] texts)
        {
            // Each text must be found after the start of the previous match, and at begins at -1
            // so the first search starts at 0; a missing text gives IndexOf -1, which is never
            // greater than at, so the assert fails with the log's tail.
            int at = -1;
            foreach (var text in texts)
            {
                int next = run.Output.IndexOf(text, at + 1, StringComparison.Ordinal);
                Assert.True(next > at, "missing or out of order: " + text + "\n---\n" + run.Tail());
                at = next;
            }
        }

        [Fact]
        public void BootInitializesTheManagersInOrderCountsBootsAndCleansTheCacheOnANewBuild()
        {
            // With no prefs passed, Play deletes the new temp file, so this boot has no saved
            // state: the count is 1 and "--dpi 100" picks the sd pack.
            var first = GameRun.Play("wait 1", args: "--dpi 100").Clean();
            InOrder(first, "ActivePack=sd", "Setting framerate to 60", "Boot count is at: 1", "[GoogleAnalyticsV4] StartSession",
                "[FacebookManager] Initialized", "[BOOT] Boot sequence complete", "Loading scene: Credits showing Loader=False", "[Scene] Credits");
            Assert.DoesNotContain("Clearing cache", first.Output);

            // Reusing the first run's prefs file raises the count to 2, and without the dpi
            // argument the hd pack is chosen.
            var second = GameRun.Play("wait 1", first.Prefs).Clean();
            InOrder(second, "ActivePack=hd", "Boot count is at: 2", "[Scene] Credits");
            Assert.DoesNotContain("Clearing cache", second.Output);

            // A BUILD_VERSION that differs from the build makes the next boot clear the cache,
            // after which the file must hold the current version, escaped as the prefs file stores
            // it.
            File.WriteAllLines(first.Prefs, File.ReadAllLines(first.Prefs).Select(l => l.StartsWith("BUILD_VERSION=") ? "BUILD_VERSION=old-1" : l));
            var third = GameRun.Play("wait 1", first.Prefs).Clean();
            InOrder(third, "Clearing cache...", "Boot count is at: 3");
            Assert.Contains("BUILD_VERSION=" + Uri.EscapeDataString(Version()), File.ReadAllText(first.Prefs));
        }

        static string Version()
        {
            string Read(string name) { return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", name)); }
            // The build number goes through int.Parse, which drops surrounding whitespace such as
            // a trailing newline: a file holding "12\n" gives "-12".
            return Read("build_label.txt") + "-" + int.Parse(Read("build_number.txt"));
        }

        [Fact]
        public void SplashAndIntroLeadToTheTitleWithItsVersionLabelAndPackSprites()
        {
            // Show commands at one, four and fifteen seconds give shows[0] to shows[2]: splash,
            // intro and title.
            var run = GameRun.Play("wait 1; show; wait 3; show; wait 11; show").Clean();
            var shows = Shows(run);
            Assert.Contains("\n  splash", shows[0]);
            Assert.Contains("[Scene] Intro (loaded)", shows[1]);
            Assert.Contains("storyPanel1", shows[1]);
            InOrder(run, "[Scene] Boot", "[Scene] Credits", "  splash", "[Scene] Intro", "name=villain_music | group=Music",
                "Loading scene: Title showing Loader=True", "[Scene] Loader", "[Scene] Title", "Loaded 'hd/title' into memory with 2 sprites.");
            Assert.Contains("versionLabel \"v" + Version() + "\"", shows[2]);
            Assert.Contains("btnPlay", shows[2]);
            Assert.DoesNotContain("LoaderScene", shows[2]);
        }

        [Fact]
        public void GrownUpsGateOpensThePrivacyPageOnlyForTheRightAnswer()
        {
            // The script enters the wrong answer 0, leaves the gate by btnBack and by Escape,
            // opens and closes settings, then opens the gate once more, so shows[5] holds the
            // question read below.
            const string wrongThenBack = ToTitle + "tap btnGrownUps; wait 0.5; tap num0; tap numEnter; wait 1; show; "
                + "tap btnBack; wait 1; show; tap btnGrownUps; wait 0.5; key Escape; wait 1; show; "
                + "tap btnSettings; wait 1; show; tap btnClose; wait 1; show; tap btnGrownUps; wait 0.5; show";
            var first = GameRun.Play(wrongThenBack).Clean();
            var shows = Shows(first);
            Assert.Contains("txtAnswer \"0\"", shows[0]);
            Assert.DoesNotContain("[OpenURL]", first.Output);
            Assert.DoesNotContain("grownUpsDialog", shows[1]);
            Assert.DoesNotContain("grownUpsDialog", shows[2]);
            Assert.Contains("modalSettings(Clone)\n  panel\n  btnClose", shows[3]);
            Assert.DoesNotContain("modalSettings", shows[4]);

            // The same run again, as the game is the same for the same seed, now answering the question shown.
            var q = Regex.Match(shows[5], "txtQuestion \"(\\d+) ([+-]) (\\d+)\"");
            Assert.True(q.Success, shows[5]);
            int a = int.Parse(q.Groups[1].Value), b = int.Parse(q.Groups[3].Value);
            // For example "7 - 3" gives "4", tapped as num4 and then numEnter.
            var answer = (q.Groups[2].Value == "+" ? a + b : a - b).ToString();
            // wrongThenBack has no trailing separator, so "; " goes before the digit taps.
            var second = GameRun.Play(wrongThenBack + "; " + string.Concat(answer.Select(d => "tap num" + d + "; ")) + "tap numEnter; wait 1; show").Clean();
            Assert.Contains("[OpenURL] http://privacy.example/grown-ups/privacy-policy", second.Output);
            Assert.DoesNotContain("grownUpsDialog", Shows(second).Last());
        }

        [Fact]
        public void MenuMissingItemsAndTheQuitModalOfTheBackKey()
        {
            var prefs = Path.GetTempFileName();
            // Before the first boot, the prefs file marks only item 03 as found.
            File.WriteAllText(prefs, "missingItem_03=1\n");
            // Back on the Menu, the first Escape opens the quit modal, the second closes it, and
            // the third opens it again for btnQuit.
            var run = GameRun.Play(ToMenu + "show; tap btnMissingItems; wait 2; show; tap item3; wait 1; tap item1; wait 1; "
                + "tap btnBack; wait 2; key Escape; show; key Escape; wait 0.1; show; key Escape; tap btnQuit; wait 1", prefs).Clean();
            var shows = Shows(run);
            foreach (var name in new[] { "btnCatboy", "btnOwlette", "btnGekko", "btnMissingItems", "missingItemsIconStatic" }) Assert.Contains(name, shows[0]);
            Assert.DoesNotContain("missingItemsIconAnimated", shows[0]);
            Assert.DoesNotContain("missingItemsFoundEffect", shows[0]);

            // Found items first, then the unfound ones in their order.
            var items = Regex.Matches(shows[1], @"\n +(item\d+)\n +(found|unfound)").Select(m => m.Groups[1].Value + ":" + m.Groups[2].Value).ToArray();
            // Range(4, 9) yields item4 to item12, so twelve items are expected, with the found
            // item3 first.
            Assert.Equal(new[] { "item3:found", "item1:unfound", "item2:unfound" }.Concat(Enumerable.Range(4, 9).Select(i => "item" + i + ":unfound")), items);
            // After the return to the Menu scene, its music must be named again.
            InOrder(run, "name=menu_music | group=Music", "[Scene] MissingItems", "clip=itemFound", "clip=itemNotFound", "[Scene] Menu", "name=menu_music");

            Assert.Contains("Main Camera\n  modalQuit\n    panel\n    btnQuit\n    btnClose", shows[2]);
            Assert.DoesNotContain("modalQuit", shows[3]);
            Assert.EndsWith("[Quit]", run.Output.Trim());
        }

        [Fact]
        public void MenuMarksNewMissingItemsUntilTheMissingItemsScreenIsSeen()
        {
            // The test sets a static flag before launch, so it runs in IsolatedGame, where that
            // flag is part of the copy being played; a process of its own would not share it.
            IsolatedGame.Run(GetType(), nameof(NewItemsMarker));
        }

        static void NewItemsMarker()
        {
            PlayerStats.NewMissingItemsCollected = true; // as a run that found new items leaves it
            GamePlayer.Launch();
            GamePlayer.Wait(0.2f);
            Assert.True(GamePlayer.Shown("missingItemsFoundEffect") && GamePlayer.Shown("missingItemsIconAnimated") && !GamePlayer.Shown("missingItemsIconStatic"));
            GamePlayer.Tap("btnMissingItems");
            GamePlayer.WaitFor(() => GamePlayer.Shown("item1"), 5);
            GamePlayer.Tap("btnBack");
            GamePlayer.WaitFor(() => GamePlayer.Shown("btnGekko"), 5);
            // The short wait after the Menu comes back gives the icons time to change before they
            // are checked.
            GamePlayer.Wait(0.2f);
            Assert.True(!GamePlayer.Shown("missingItemsFoundEffect") && !GamePlayer.Shown("missingItemsIconAnimated") && GamePlayer.Shown("missingItemsIconStatic"));
        }

        [Fact]
        public void HeroButtonOpensGameplayWithThatHeroAndHoldsTheOtherSceneButtons()
        {
            // The three taps go in with no wait between them, so only the first hero tap may act,
            // and the later taps must start neither MissingItems nor a second hero.
            var run = GameRun.Play(ToMenu + "tap btnGekko; tap btnMissingItems; tap btnOwlette; wait 2").Clean();
            InOrder(run, "Hero selected and going to play game, Gekko", "clip=vo_gekko", "Loading scene: Gameplay showing Loader=True",
                "[Scene] Loader", "[Scene] Gameplay");
            Assert.DoesNotContain("going to play game, Owlette", run.Output);
            Assert.DoesNotContain("Loading scene: MissingItems", run.Output);
        }
    }
}
