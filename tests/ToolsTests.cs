/*
 * Tests developer utilities. These are the on-screen log and its Clear, an animator hash dump
 * written to a text file, and the sprite manager renaming names to ids. In a match it covers the
 * FPS counter, an effect already busy, sorting layers, the anchored thumb stick and the camera's
 * minimum bound.
 */
using System.IO;
using System.Linq;
using IXTEVIO.Models;
using UnityEngine;
using Xunit;

namespace WrathOfFighters.Tests
{
    // The developer's tools and context-menu commands.
    public class ToolsTests : GameTest
    {
        [Fact]
        public void LogClearHashFileAndContextCommands()
        {
            Menu();
            LoggerUtils.Log("hello");
            Assert.Contains("gui hello", Show());
            Assert.DoesNotContain("gui hello", Run("gui Clear", "show"));

            string cwd = Directory.GetCurrentDirectory();
            // The hash file is expected in the data folder once the current directory points
            // there. The finally block restores the directory so later tests are not affected.
            Directory.SetCurrentDirectory(Data);
            try
            {
                new GameObject("Hashes").AddComponent<GetAnimatorHashes>();
                Run("wait 0.1");
                Assert.Contains("public const int Lying = 582545214;", File.ReadAllText(Directory.GetFiles(Data, "*hash.txt").Single()));
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }

            var sprites = Find<SpriteManager>("SpriteManager");
            sprites.PreloadedTopSpriteGroups[0].Name = "Qs8hVc3Xblue";
            // A name with the colour appended becomes the id, a hyphen and the colour.
            Run("call SpriteManager ReplaceNamesWithIds");
            Assert.Equal("Qs8hVc3X-blue", sprites.PreloadedTopSpriteGroups[0].Name);
        }

        [Fact]
        public void FpsInvokesSortingLayersAndAnchorsInTheArena()
        {
            Match();
            var fps = Find<UnityEngine.UI.Text>("FPSCounter");
            Assert.Equal("60.00", fps.text);
            Assert.Equal(Color.green, fps.color);

            var sparks = GameObject.Find("ElectricityStream").GetComponentsInChildren<FXItem>(true).Single();
            Assert.True(sparks.IsBusy);

            var me = GameObject.Find("Ann");
            Run("call Ann ApplySortOrder");
            // Active renderers get sorting order 1, and every renderer, inactive ones too, gets
            // the Character-1 layer.
            Assert.All(me.GetComponentsInChildren<Renderer>(), r => Assert.Equal(1, r.sortingOrder));
            Assert.All(me.GetComponentsInChildren<Renderer>(true), r => Assert.Equal("Character-1", r.sortingLayerName));

            var stick = GameObject.Find("ThumbStick").transform.position;
            // The expected x is 10000 − 0.76 × 640 = 9513.6 and y is −0.6 × 360 = −216, each to
            // within one unit.
            Assert.Equal(10000 - 0.76f * 640, stick.x, 1);
            Assert.Equal(-0.6f * 360, stick.y, 1);
            // SetMinBound stores the camera's current position as MinBound.
            Run("call \"Main Camera\" SetMinBound");
            Assert.Equal(GameObject.Find("Main Camera").transform.position, Find<CameraFollow>("Main Camera").MinBound);
        }
    }
}
