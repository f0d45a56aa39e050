using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GameModel;
using GameSerializer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The host run as a process of its own, with its own data folder, fed typed commands.
    /// </summary>
    public sealed class HostProcess : IDisposable
    {
        private readonly Process process;
        private readonly List<string> lines = new List<string>();

        public HostProcess(string dataPath = null, string locale = null)
        {
            DataPath = dataPath ?? NewDataPath();
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            start.Environment["PERSISTENT_DATA_PATH"] = DataPath;
            if (locale != null) start.Environment["ANDROID_LOCALE"] = locale;
            process = Process.Start(start);
        }

        public string DataPath { get; private set; }

        /// <summary>Everything the host printed so far.</summary>
        public string Output
        {
            get { return string.Join("\n", lines); }
        }

        /// <summary>A later launch, run to the main menu, on a saved profile that edit sets up.</summary>
        public static HostProcess Launch(Action<PlayerModel> edit, string locale = null)
        {
            var model = new PlayerModel(true);
            model.Social.GooglePlusAutoLoginOnce = true;
            edit(model);
            var path = NewDataPath();
            Directory.CreateDirectory(path);
            using (var file = File.Create(Path.Combine(path, "thief.data"))) new GameModelSerializer().Serialize(file, model);
            var host = new HostProcess(path, locale);
            host.Send("frames 120");
            return host;
        }

        public static string NewDataPath()
        {
            return Path.Combine(Path.GetTempPath(), "runner-tests", Guid.NewGuid().ToString("N"));
        }

        /// <summary>Sends the commands and returns what the host printed for them; a click that finds no widget fails.</summary>
        public string Send(params string[] commands)
        {
            var output = Exchange(commands);
            Assert.DoesNotContain("nothing to click", output);
            return output;
        }

        /// <summary>Clicks the widget and tells whether the host found none to click.</summary>
        public bool Missing(string widget)
        {
            return Exchange("click " + widget).Contains("nothing to click: " + widget);
        }

        private string Exchange(params string[] commands)
        {
            var from = lines.Count;
            try
            {
                foreach (var command in commands) process.StandardInput.WriteLine(command);
                process.StandardInput.WriteLine("show");
            }
            catch (IOException)
            {
                // The host has already ended, as when the game quit.
            }
            ReadUntil(l => l.StartsWith("run: "));
            return string.Join("\n", lines.Skip(from));
        }

        /// <summary>The screen as `show` prints it: panels, labels, sprites, crossroads, run.</summary>
        public Dictionary<string, string> Show()
        {
            return Screen(Send());
        }

        /// <summary>The last screen in printed output, by its keys.</summary>
        public static Dictionary<string, string> Screen(string output)
        {
            return output.Split('\n').Where(l => l.Contains(": ") && !l.StartsWith(">"))
                .Select(l => l.Split(new[] { ": " }, 2, StringSplitOptions.None))
                .GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.Last()[1]);
        }

        /// <summary>Ends the host with quit and returns its whole output.</summary>
        public string Quit()
        {
            try
            {
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
            }
            catch (IOException)
            {
                // The host has already ended, as when the game quit.
            }
            ReadUntil(l => false);
            process.WaitForExit();
            return Output;
        }

        public PlayerModel ReadSave()
        {
            using (var stream = File.OpenRead(Path.Combine(DataPath, "thief.data")))
            {
                return (PlayerModel) new GameModelSerializer().Deserialize(stream, null, typeof(PlayerModel));
            }
        }

        private void ReadUntil(Func<string, bool> end)
        {
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                lines.Add(line);
                if (end(line)) return;
            }
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.Dispose();
        }
    }
}
