using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Xunit;
using Breed = ZooidInfo.ZooidBreed;

namespace SiphoTests
{
    // Death and its consequences, and the wild colonies' choices.
    public class CombatTests : GameTest
    {
        [Fact]
        public void ThePlayersDeathReportsItDeletesTheSaveAndRetryReturnsToHeadSelection()
        {
            Siphonophore player = StartRun();
            Play("tap Space\nframes 40\ntap Space\nframes 40");
            Assert.True(File.Exists(Path.Combine(dataPath, "dat1.sav")));
            Analytics.sent.Clear();
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                player.Head.Damage(100);
                Play("frames 150");
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.DoesNotContain("Exception", log.ToString());
            Assert.Contains(Analytics.sent, e => e.name == "siphoDied");
            Assert.False(File.Exists(Path.Combine(dataPath, "dat1.sav")));
            string screen = Look();
            Assert.Contains("Your colony has died", screen);
            Assert.Contains("Nutrition collected: 0 / Zooids killed: 0", screen);

            Play("click Retry\nframes 5");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Contains("[Begin]", Look());
        }

        [Fact]
        public void ZooidsCutOffFromTheHeadDieWithTheZooidTheyHungOn()
        {
            Boot();
            Siphonophore colony = Colony("Colony", Vector2.zero, ZooidAssets.heads[Breed.Sea]);
            Zooid stem = colony.AddZooid(ZooidAssets.structureZooids[Breed.Sea], new List<Zooid> { colony.Head }, new Vector2(1.1f, 0f), 0f);
            Zooid swimmer = colony.AddZooid(ZooidAssets.movementZooids[Breed.Sea], new List<Zooid> { stem }, new Vector2(2.1f, 0f), 0f);
            Zooid feeder = colony.AddZooid(ZooidAssets.utilityZooids[Breed.Sea], new List<Zooid> { colony.Head }, new Vector2(-1.1f, 0f), 0f);
            Play("frames 2");

            stem.Damage(100);
            Play("frames 2");

            Assert.False(swimmer.Alive);
            Assert.True(feeder.Alive);
            Assert.Equal(new[] { colony.Head, feeder }, colony.zooids);
        }
    }
}
