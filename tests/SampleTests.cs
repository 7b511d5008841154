/*
 * Drives the samples scene through scripted panel answers and checks what each sample leaves
 * behind: files written, text shown, outline state and cube rotations. Run builds the scene in a
 * fresh data folder, feeds the answers through Player.Input, runs one frame, then the test's
 * action, and quits. Each test gives its answers as a function of that folder, so a save answer
 * can name a file inside it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using cakeslice;
using DorriVia.Start;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DorriVia.Tests
{
    /// <summary>The samples scene (`--scene samples`): the file-browser canvas samples and the outline samples.</summary>
    public class SampleTests
    {
        // Builds the samples scene on a fresh data folder with the panels' answers typed in advance, runs the action, quits.
        static void Run(Func<string, string> answers, Action<string> action)
        {
            string dir = AppRun.NewDataFolder();
            Player.Echo = false;
            Player.DataPath = dir;
            Player.Input = new StringReader(answers(dir));
            try
            {
                SampleScene.Build();
                Player.Frame();
                action(dir);
            }
            finally
            {
                Player.Quit();
                // Restored in finally, so later tests don't read from this test's string even
                // after a failure.
                Player.Input = Console.In;
            }
        }

        // The signed turn from angle a to angle b, in -180..180.
        static float Turn(float a, float b) => ((b - a) % 360f + 540f) % 360f - 180f;

        [Fact]
        public void OpenPutsTheFileTextInTheText()
        {
            // A GUID in the name keeps repeated or parallel runs from sharing the file.
            string path = Path.Combine(Path.GetTempPath(), "sample open " + Guid.NewGuid() + ".txt");
            File.WriteAllText(path, "opened text");
            Run(_ => path, _ =>
            {
                AppRun.Do("click OpenButton");
                Assert.True(Player.WaitFor(() => GameObject.Find("Text").GetComponent<Text>().text == "opened text"));
            });
            File.Delete(path);
        }

        [Fact]
        public void SaveTextWritesTheExampleTextAndNothingWhenCancelled()
        {
            // The first answer is an empty line, which cancels the first save; the second click
            // gets the real path. The emptiness check needs the fresh folder to hold no files yet.
            Run(dir => "\n" + Path.Combine(dir, "out.txt"), dir =>
            {
                AppRun.Do("click SaveTextButton");
                Assert.Empty(Directory.GetFiles(dir));
                AppRun.Do("click SaveTextButton");
                Assert.Equal("Example text created by StandaloneFileBrowser", File.ReadAllText(Path.Combine(dir, "out.txt")));
            });
        }

        [Fact]
        public void SaveImageWritesARedSquarePng()
        {
            Run(dir => Path.Combine(dir, "out.png"), dir =>
            {
                AppRun.Do("click SaveImageButton");
                byte[] png = File.ReadAllBytes(Path.Combine(dir, "out.png"));
                // The ten bytes from offset 16 must equal the expected header values.
                Assert.Equal(new byte[] { 0, 0, 0, 100, 0, 0, 0, 100, 8, 2 }, png.Skip(16).Take(10));
                var pixels = new MemoryStream();
                // The data length is read big-endian from bytes 35 and 36 (its low 16 bits only),
                // and the data starts at byte 41; bytes 0x01, 0x2C would give 300.
                new ZLibStream(new MemoryStream(png, 41, png[36] | png[35] << 8), CompressionMode.Decompress).CopyTo(pixels);
                byte[] raw = pixels.ToArray();
                Assert.Equal(100 * 301, raw.Length);
                // Each 301-byte row starts with a byte that is skipped; the rest come in threes
                // whose first is 255 and others 0: i = 1 gives 255, i = 2 and 3 give 0, i = 4
                // gives 255 again.
                Assert.All(Enumerable.Range(0, raw.Length).Where(i => i % 301 != 0), i => Assert.Equal(i % 301 % 3 == 1 ? 255 : 0, raw[i]));
            });
        }

        [Fact]
        public void OutlineTogglesSwitchesFadesAndTheCubesTurn()
        {
            Run(_ => "", _ =>
            {
                OutlineEffect effect = GameObject.Find("Camera").GetComponent<OutlineEffect>();
                GameObject cube = GameObject.Find("OutlineCube"), other = GameObject.Find("RotateCube");
                Outline outline = cube.GetComponent<Outline>();
                Assert.Equal(new[] { outline }, effect.outlines);
                // K switches the outline off, which also takes it out of the effect's list; a
                // second K puts it back.
                AppRun.Do("key K");
                Assert.False(outline.enabled);
                Assert.Empty(effect.outlines);
                AppRun.Do("key K");
                Assert.Equal(new[] { outline }, effect.outlines);

                MaterialSwitcher switcher = cube.GetComponent<MaterialSwitcher>();
                AppRun.Do("key M");
                Assert.Same(switcher.target, cube.GetComponent<Renderer>().sharedMaterials[switcher.index]);

                // The line colour's alpha must fall to 0 and then climb back to 1, each within 1.1
                // seconds.
                Assert.True(Player.WaitFor(() => effect.lineColor0.a == 0f, 1.1f));
                Assert.True(Player.WaitFor(() => effect.lineColor0.a == 1f, 1.1f));

                float y = cube.transform.eulerAngles.y, otherY = other.transform.eulerAngles.y;
                Player.Wait(1f);
                // Turn copes with eulerAngles wrapping at 360: from 350 to 10, (-340 % 360 + 540)
                // % 360 - 180 = 20.
                Assert.Equal(20f, Turn(y, cube.transform.eulerAngles.y), 0.01f);
                Assert.Equal(-40f, Turn(otherY, other.transform.eulerAngles.y), 0.01f);
            });
        }
    }
}
