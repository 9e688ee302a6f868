/*
 * Tests the SLTool singleton's toast, its click action and its package listing. Show captures what
 * ShowToasterMsg writes to Console.Out: the test expects "toast <title>: " followed by an XML
 * document with an image and text elements. The click test passes a script as the command and
 * polls for the file that script writes. The package test points XDG_DATA_HOME at a temporary
 * folder and fills its Packages subfolder.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Backend.Tests
{
    public class SLToolTests
    {
        /// <summary>
        /// xunit builds a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "sltool-tests-" + Guid.NewGuid().ToString("N"));

        // what the stand-in shell writes to standard output while the toast is shown
        private static string Show(string appType, string cmdLine, string cmdLineArgs)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                SLTool.SLTool.Instance.ShowToasterMsg("/icons/notepad.png", "Notepad", "Update ready", "Notepad 11 is installed", appType, cmdLine, cmdLineArgs);
            }
            finally
            {
                // Console.Out is restored in finally, so an exception from the call doesn't leave
                // the console redirected for other tests.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void ShowToasterMsg_ShowsIconTitleMessage_AndTheClickStartsTheProgram()
        {
            Directory.CreateDirectory(folder);
            string script = Path.Combine(folder, "open.sh");
            string clicked = Path.Combine(folder, "clicked.txt");
            // The script writes to a .tmp file and then renames it, so clicked.txt appears only
            // once its whole content is written and the polling test never reads a partial file.
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > " + clicked + ".tmp && mv " + clicked + ".tmp " + clicked + "\n");
            // The execute bit is needed for the script to be started.
            File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            // The quoted "two words" must reach the script as one argument: echo "$@" joins the
            // two arguments with spaces, which gives "--from-toast two words" and a newline.
            string output = Show("desktop", script, "--from-toast \"two words\"");

            Assert.StartsWith("toast Notepad: ", output);
            XDocument toast = XDocument.Parse(output.Substring("toast Notepad: ".Length));
            Assert.Equal("/icons/notepad.png", (string)toast.Descendants("image").Single().Attribute("src"));
            // The text elements come in order: the title first, then the message.
            Assert.Equal(new[] { "Update ready", "Notepad 11 is installed" }, toast.Descendants("text").Select(text => text.Value));
            // The program starts after the toast is shown, so the test polls until the file
            // appears.
            Assert.True(AnalyticsFixture.WaitFor(() => File.Exists(clicked)));
            Assert.Equal("--from-toast two words\n", File.ReadAllText(clicked));
        }

        [Fact]
        public void ShowToasterMsg_ShowsNothingForUniversalApps()
        {
            // For the "universal" app type nothing is written to the console.
            Assert.Equal("", Show("universal", "/bin/true", ""));
        }

        [Fact]
        public void FindPackagesForUser_ListsFamilyNamesCommaSeparated()
        {
            string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            try
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
                // With no Packages folder, the list is an empty string.
                Assert.Equal("", SLTool.SLTool.Instance.FindPackagesForUser());

                Directory.CreateDirectory(Path.Combine(folder, "Packages", "Microsoft.WindowsCalculator_8wekyb3d8bbwe"));
                Directory.CreateDirectory(Path.Combine(folder, "Packages", "Microsoft.Paint_8wekyb3d8bbwe"));
                // The names are sorted by name, not by creation order, and joined with commas and
                // no spaces.
                Assert.Equal("Microsoft.Paint_8wekyb3d8bbwe,Microsoft.WindowsCalculator_8wekyb3d8bbwe", SLTool.SLTool.Instance.FindPackagesForUser());
            }
            finally
            {
                // The saved value is put back, and when it was unset this removes the variable
                // again.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            }
        }
    }
}
