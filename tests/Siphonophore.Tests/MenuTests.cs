/*
 * Drives the main menu through the scripted player. Boot and Play run command lines such as
 * frames, click and tap, and Look reads back the visible labels. The tests check which buttons the
 * menu builds, and that Options swaps pages and returns by Back or by Escape. They also check that
 * Exit stops the player, and that the social and privacy buttons open their addresses and report
 * each one as an analytics event.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace SiphoTests
{
    public class MenuTests : GameTest
    {
        [Fact]
        public void BootBuildsTheMenuWithContinueOnlyWhenASaveExists()
        {
            Boot();
            Play("frames 3");
            string menu = Look();
            Assert.Contains("[NEW GAME]", menu);
            Assert.Contains("[Aquarium] (disabled)", menu);
            Assert.Contains("[OPTIONS]", menu);
            Assert.Contains("[EXIT]", menu);
            Assert.DoesNotContain("[CONTINUE]", menu);

            // Writing dat1.sav before a fresh boot is what makes CONTINUE appear on the rebuilt
            // menu.
            GameFile.WriteFile("dat1.sav", JsonUtility.ToJson(new GameSave { sceneIndices = new[] { 0, 0, 0 } }));
            Restart();
            Boot();
            Play("frames 3");
            Assert.Contains("[CONTINUE]", Look());
        }

        [Fact]
        public void OptionsOpensItsPageAndBackOrEscapeReturns()
        {
            Boot();
            Play("frames 3\nclick OPTIONS\nframes 1");
            string options = Look();
            // The version stamp is compared by value, so the page must show whatever
            // GameParameters holds.
            foreach (string entry in new[] { "[Gameplay]", "[Audio]", "[Graphics]", "[Privacy]", "[Back]", GameParameters.Instance.versionStamp })
                Assert.Contains(entry, options);
            Assert.DoesNotContain("[NEW GAME]", options);

            Play("click Back\nframes 1");
            Assert.Contains("[NEW GAME]", Look());

            Play("click OPTIONS\ntap Escape\nframes 2");
            Assert.Contains("[NEW GAME]", Look());
            // Escape must close the options page itself, not just show the menu over it.
            Assert.DoesNotContain("[Gameplay]", Look());
        }

        [Fact]
        public void ExitEndsThePlayer()
        {
            StringWriter output = new StringWriter();
            // Run reads commands from the reader and writes to the writer. The look command after
            // EXIT never shows up as an echo, which is how the test sees that the player stopped
            // before reaching it.
            UnityPlayer.Player.Run(new StringReader("frames 2\nclick EXIT\nframes 5\nlook\n"), output);
            Assert.True(Application.isQuitting);
            Assert.EndsWith("Application.Quit: the player stops." + Environment.NewLine, output.ToString());
            Assert.DoesNotContain("> look", output.ToString());
        }

        [Fact]
        public void SocialLinkOpensItsAddressAndSendsTheAnalyticsEvent()
        {
            Boot();
            Analytics.sent.Clear();
            // OpenURL is seen here as a printed line, so the console is captured. The finally
            // block restores the console and clears the variable so that later tests see neither.
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Play("frames 2\nclick Discord");
                // The privacy button's address is expected to match this variable, so it is set
                // before the click.
                Environment.SetEnvironmentVariable("UNITY_PRIVACY_URL", "https://privacy.example/sipho");
                Play("click Privacy");
            }
            finally
            {
                Console.SetOut(console);
                Environment.SetEnvironmentVariable("UNITY_PRIVACY_URL", null);
            }
            Assert.Contains("OpenURL: https://discordapp.com/invite/EXAMPLE", printed.ToString());
            Assert.Contains("OpenURL: https://privacy.example/sipho", printed.ToString());
            // Analytics events are compared in order: the social link first, then privacy.
            var opened = Analytics.sent.Where(e => e.name == "urlOpened").Select(e => e.data["url"]).ToList();
            Assert.Equal(new object[] { "https://discordapp.com/invite/EXAMPLE", "https://privacy.example/sipho" }, opened);
        }
    }
}
