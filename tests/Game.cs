using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace SyveVio.Tests
{
    // A game folder of its own and a fresh run of the built example on it, as the README's start command does.
    public sealed class Game : IDisposable
    {
        /// <summary>
        /// A fresh folder for each instance, so no test reads another's config; Dispose deletes it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SyveVio-" + Guid.NewGuid());

        public string ConfigPath => Path.Combine(folder, "BepInEx", "config", "com.jotunn.SyveVio.cfg");

        public void WriteConfig(string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            File.WriteAllText(ConfigPath, text);
        }

        public string Run(params string[] steps)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
            start.ArgumentList.Add(folder);
            foreach (var step in steps) start.ArgumentList.Add(step);
            using var process = Process.Start(start);
            // Output is read to the end before waiting, so a full pipe cannot block the child
            // process.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output;
        }

        // What the example printed under the heading "== heading", up to the next heading.
        public static string Part(string output, string heading)
        {
            int start = output.IndexOf("== " + heading + "\n");
            Assert.True(start >= 0, "no part " + heading);
            int end = output.IndexOf("\n== ", start + 1);
            // end + 1 keeps the newline that ends the part's last line.
            return end < 0 ? output[start..] : output[start..(end + 1)];
        }

        public void Dispose()
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }
}
