using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Game.Tests
{
    /// <summary>
    /// Runs the start (player) as the README does, against the one server stand-in of this test
    /// run, typing commands and reading its output lines.
    /// </summary>
    public sealed class PlayerSession : IDisposable
    {
        public static readonly string Root = FindRoot();
        static readonly object s_ServerLock = new object();
        static Process s_Server;

        readonly Process m_Process;
        readonly List<string> m_Lines = new List<string>();
        int m_Read;
        public string PrefsFile { get; }

        public PlayerSession(string scene = "Login", JObject prefs = null, params (string key, string value)[] env)
        {
            StartServer();
            PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
            if (prefs != null) File.WriteAllText(PrefsFile, prefs.ToString());
            var info = new ProcessStartInfo("dotnet", $"\"{Path.Combine(Root, "player/bin", Configuration, "net10.0/player.dll")}\" \"{scene}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = Path.GetTempPath(),
            };
            info.Environment["PLAYERPREFS_FILE"] = PrefsFile;
            info.Environment["PATH"] = Path.Combine(Root, "stubs/bin") + ":" + Environment.GetEnvironmentVariable("PATH");
            foreach (var (key, value) in env) info.Environment[key] = value;
            m_Process = Process.Start(info);
            m_Process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_Lines) { m_Lines.Add(e.Data); Monitor.PulseAll(m_Lines); } };
            m_Process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (m_Lines) m_Lines.Add("stderr: " + e.Data); };
            m_Process.BeginOutputReadLine();
            m_Process.BeginErrorReadLine();
        }

        static string Configuration => AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";

        static string FindRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "player/Player.csproj"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>Starts the server stand-in once for the whole test run, unless one already listens.</summary>
        static void StartServer()
        {
            lock (s_ServerLock)
            {
                if (s_Server is { HasExited: false } || Listening()) return;
                // Its own stdin and output pipes: the server never touches the test run's terminal.
                var info = new ProcessStartInfo("node", "server.js")
                {
                    WorkingDirectory = Path.Combine(Root, "stubs/server"),
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                info.Environment["SEED"] = "7";
                s_Server = Process.Start(info);
                s_Server.OutputDataReceived += (s, e) => { };
                s_Server.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine("server: " + e.Data); };
                s_Server.BeginOutputReadLine();
                s_Server.BeginErrorReadLine();
                Process server = s_Server;
                // A plain kill: a tree kill stops the process first and can leave it stopped on the port.
                AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { server.Kill(); } catch { } };
                for (int i = 0; i < 100 && !Listening(); i++) Thread.Sleep(100);
            }
        }

        static bool Listening()
        {
            try { using var c = new TcpClient("127.0.0.1", 5055); return true; }
            catch (SocketException) { return false; }
        }

        public void Send(params string[] commands)
        {
            foreach (string c in commands) m_Process.StandardInput.WriteLine(c);
            m_Process.StandardInput.Flush();
        }

        /// <summary>Waits for the next output line (after the last one matched) that matches the pattern.</summary>
        public string WaitFor(string pattern, double seconds = 20)
        {
            Regex regex = new Regex(pattern);
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            lock (m_Lines)
            {
                while (true)
                {
                    for (; m_Read < m_Lines.Count; m_Read++)
                        if (regex.IsMatch(m_Lines[m_Read])) return m_Lines[m_Read++];
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || m_Process.HasExited && m_Read >= m_Lines.Count)
                        throw new TimeoutException($"no line matching /{pattern}/ in {seconds} s; last lines:\n" + string.Join("\n", m_Lines.TakeLast(40)));
                    Monitor.Wait(m_Lines, left < TimeSpan.FromMilliseconds(200) ? left : TimeSpan.FromMilliseconds(200));
                }
            }
        }

        /// <summary>Whether any line so far matches.</summary>
        public bool Saw(string pattern)
        {
            lock (m_Lines) return m_Lines.Any(l => Regex.IsMatch(l, pattern));
        }

        /// <summary>Runs `show` and returns the line that describes the object at this path.</summary>
        public string Show(string path) => ShowAll().FirstOrDefault(l => Regex.IsMatch(l, "^show " + Regex.Escape(path) + "( |$)"))
            ?? throw new Xunit.Sdk.XunitException("not shown: " + path);

        /// <summary>Runs `show` and returns its lines, one per active object.</summary>
        public List<string> ShowAll()
        {
            Send("show");
            var lines = new List<string>();
            for (string l = WaitFor("^(show |shown$)"); l != "shown"; l = WaitFor("^(show |shown$)")) lines.Add(l);
            return lines;
        }

        /// <summary>Waits until the condition holds, for what the screen animates or fetches.</summary>
        public static void Eventually(Func<bool> condition, double seconds = 10)
        {
            for (DateTime end = DateTime.UtcNow.AddSeconds(seconds); !condition(); Thread.Sleep(200))
                if (DateTime.UtcNow > end) throw new TimeoutException($"condition not met in {seconds} s");
        }

        public JObject Prefs => JObject.Parse(File.ReadAllText(PrefsFile));

        /// <summary>Logs in with the typed id and password on the login screen and waits for the menu.</summary>
        public void LogIn(string id, string password)
        {
            WaitFor("^scene Login");
            Send($"type exeUsernameInput {id}", $"type exePasswordInput {password}", "click loginButton");
            WaitFor("^scene MainMenu");
        }

        public void Dispose()
        {
            try
            {
                if (!m_Process.HasExited) { Send("quit"); m_Process.WaitForExit(3000); }
                if (!m_Process.HasExited) m_Process.Kill(true);
            }
            catch (Exception) { }
            File.Delete(PrefsFile);
        }
    }
}
