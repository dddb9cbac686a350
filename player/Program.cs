// The host: what the Unity player does for this game. It registers the game's two scenes with the
// engine stand-in, starts scene 0, runs the frame loop at a fixed step and reads typed commands
// from standard input, one a line (see README).
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public const float STEP = 1f / 30f;

    public static int Main(string[] p_args)
    {
        Process l_server = StartServer();
        Start();
        string l_line;
        while (!Host.QuitRequested && (l_line = Console.ReadLine()) != null)
        {
            try
            {
                Execute(l_line);
            }
            catch (Exception l_e)
            {
                Console.WriteLine("error: " + l_e.Message);
            }
        }
        if (!Host.QuitRequested)
        {
            Application.Quit();
        }
        if (l_server != null)
        {
            l_server.Kill();
        }
        return 0;
    }

    /// <summary>
    /// Starts the game's web server stand-in (GameServer.dll, built beside the player) on the port of
    /// GAME_SERVER_URL when that is this machine and nothing answers there; returns it once it listens, or null.
    /// </summary>
    public static Process StartServer()
    {
        Uri l_url = new Uri(GlobalUtils.SERVER_PATH_FOR_STATS_PAGES);
        if (!l_url.IsLoopback)
        {
            return null;
        }
        try
        {
            new System.Net.Sockets.TcpClient(l_url.Host, l_url.Port).Dispose();
            return null;
        }
        catch (System.Net.Sockets.SocketException)
        {
        }
        ProcessStartInfo l_info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
        l_info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
        l_info.Environment["GAME_SERVER_PORT"] = l_url.Port.ToString();
        l_info.RedirectStandardOutput = true;
        Process l_server = Process.Start(l_info);
        l_server.StandardOutput.ReadLine(); // its start line: it listens from then on
        l_server.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        return l_server;
    }

    /// <summary>
    /// Registers the scenes, loads scene 0 and runs its first frame.
    /// </summary>
    public static void Start()
    {
        Host.RegisterScene(0, Scenes.BuildScene0);
        Host.RegisterScene(1, Scenes.BuildScene1);
        Host.LoadLevel(0);
        Host.Frame(STEP);
    }

    /// <summary>
    /// Runs one typed command; every command but show and quit lets at least one frame pass.
    /// </summary>
    public static void Execute(string p_line)
    {
        string[] l_words = p_line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (l_words.Length == 0)
        {
            return;
        }
        switch (l_words[0])
        {
            case "wait":
                Wait(Number(l_words[1]));
                break;
            case "click":
                Input.SetMousePosition(new Vector3(Number(l_words[1]), Number(l_words[2].Split(' ')[0]), 0f));
                Input.SetMouseButton(0, true);
                Host.Frame(STEP);
                Input.SetMouseButton(0, false);
                Host.Frame(STEP);
                break;
            case "tap":
                Input.SetTouches(new Touch { position = new Vector2(Number(l_words[1]), Number(l_words[2].Split(' ')[0])), phase = TouchPhase.Began, tapCount = 1 });
                Host.Frame(STEP);
                break;
            case "drag":
                Input.SetMouseButton(1, true);
                Input.SetAxis("Mouse X", Number(l_words[1]));
                Input.SetAxis("Mouse Y", Number(l_words[2].Split(' ')[0]));
                Host.Frame(STEP);
                Input.SetMouseButton(1, false);
                Host.Frame(STEP);
                break;
            case "scroll":
                Input.SetAxis("Mouse ScrollWheel", Number(l_words[1]));
                Host.Frame(STEP);
                break;
            case "key":
                KeyCode l_key = (KeyCode)Enum.Parse(typeof(KeyCode), l_words[1]);
                Input.SetKey(l_key, true);
                Host.Frame(STEP);
                Input.SetKey(l_key, false);
                Host.Frame(STEP);
                break;
            case "send":
                Send(l_words);
                Host.Frame(STEP);
                break;
            case "type":
                ScreenView.Type(Find(l_words[1]), l_words.Length > 2 ? l_words[2] : string.Empty);
                Host.Frame(STEP);
                break;
            case "show":
                Console.Write(ScreenView.Describe());
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("unknown command: " + l_words[0]);
                break;
        }
    }

    /// <summary>
    /// SendMessage to the named object, its argument converted to the type that the receiving method takes
    /// (an object's name for a GameObject).
    /// </summary>
    private static void Send(string[] p_words)
    {
        string[] l_rest = p_words[2].Split(new[] { ' ' }, 2);
        GameObject l_target = Find(p_words[1]);
        object l_argument = null;
        if (l_rest.Length > 1)
        {
            Type l_type = typeof(string);
            foreach (MonoBehaviour l_behaviour in l_target.GetComponents<MonoBehaviour>())
            {
                System.Reflection.MethodInfo l_method = l_behaviour.GetType().GetMethod(l_rest[0], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (l_method != null && l_method.GetParameters().Length == 1)
                {
                    l_type = l_method.GetParameters()[0].ParameterType;
                    break;
                }
            }
            l_argument = typeof(UnityEngine.Object).IsAssignableFrom(l_type) ? Find(l_rest[1])
                : l_type.IsEnum ? Enum.Parse(l_type, l_rest[1])
                : Convert.ChangeType(l_rest[1], l_type, CultureInfo.InvariantCulture);
        }
        l_target.SendMessage(l_rest[0], l_argument, SendMessageOptions.RequireReceiver);
    }

    private static GameObject Find(string p_name)
    {
        GameObject l_object = Scenes.Find(p_name);
        if (l_object == null)
        {
            throw new ArgumentException("no object named " + p_name);
        }
        return l_object;
    }

    /// <summary>
    /// Frames at the fixed step, paced by the clock as the player runs them (web answers come in real time).
    /// </summary>
    private static void Wait(float p_seconds)
    {
        Stopwatch l_clock = Stopwatch.StartNew();
        for (float l_time = STEP; l_time <= p_seconds + STEP / 2f; l_time += STEP)
        {
            Host.Frame(STEP);
            int l_ahead = (int)(l_time * 1000f - l_clock.ElapsedMilliseconds);
            if (l_ahead > 0)
            {
                System.Threading.Thread.Sleep(l_ahead);
            }
        }
    }

    private static float Number(string p_text)
    {
        return float.Parse(p_text, CultureInfo.InvariantCulture);
    }
}
