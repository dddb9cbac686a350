// Stand-in for the game's web server, which can't be had: the statistics pages the game posts its forms to
// (AddNewPlayer.php, UpdateExistingPlayerInformations.php, AddAGameStatistics.php, NewGameSession.php,
// GetLayoutsStatistics.php, GetThemesStatistics.php) and the download of the themes' asset bundles.
// A plain HttpListener program written from the game's callers (GlobalWebServerBehaviour, WebServerStats*),
// not the real server. Replies are tokens separated by '|' (GlobalUtils.INNER_STRING_SEPARATOR) and contain
// DB_ACTIONS_OK on success. Players, sessions and game statistics are kept in memory and appended to one
// plain file (data.txt under GAME_SERVER_DATA), which is read again at start.
// Each theme of Assets/Resources/descriptions that names an asset_bundle gets a zip built at start: one entry
// per file of its description, named by its path, holding the "asian" theme's file of the same id.
// Settings: GAME_SERVER_PORT (default 8642), GAME_SERVER_DATA (default <temp>/game-server),
// UNITY_DATA_PATH (the Assets folder; default the nearest Assets up from the current folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Web;

static class GameServer
{
    const string OK = "DB_ACTIONS_OK";
    const string SEP = "|";
    const int STATE_WON = 1;
    const int LAYOUTS_PER_PAGE = 10;
    static readonly string[] THEMES = { "asian", "halloween", "easter", "future", "wonderland", "christmas" };

    sealed class Player { public int key1, key2, key3; public string name, device, email, password, country; }
    sealed class Statistic { public int key2, layoutCRC, score, time, state, difficulty; public string theme, layout; }

    static readonly List<Player> players = new List<Player>();
    static readonly List<Statistic> statistics = new List<Statistic>();
    static int sessions;
    static readonly Dictionary<string, List<string>> layoutsOfTheme = new Dictionary<string, List<string>>();
    static readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();
    static readonly Random random = new Random();
    static string dataFile;

    static void Main()
    {
        string l_port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
        if (string.IsNullOrEmpty(l_port)) l_port = "8642";
        string l_folder = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
        if (string.IsNullOrEmpty(l_folder)) l_folder = Path.Combine(Path.GetTempPath(), "game-server");
        Directory.CreateDirectory(l_folder);
        dataFile = Path.Combine(l_folder, "data.txt");
        if (File.Exists(dataFile))
        {
            foreach (string l_line in File.ReadAllLines(dataFile)) Apply(l_line.Split(SEP));
        }
        LoadThemes(FindAssets());

        HttpListener l_listener = new HttpListener();
        l_listener.Prefixes.Add("http://127.0.0.1:" + l_port + "/");
        l_listener.Prefixes.Add("http://localhost:" + l_port + "/");
        l_listener.Start();
        Console.WriteLine("Game server stand-in on http://127.0.0.1:" + l_port + "/, data in " + dataFile + " (" + players.Count + " players, "
            + statistics.Count + " statistics, " + sessions + " sessions), bundles: " + string.Join(", ", bundles.Keys));
        while (true)
        {
            HttpListenerContext l_context = l_listener.GetContext();
            try { Answer(l_context); }
            catch (Exception e) { Console.WriteLine(e); l_context.Response.StatusCode = 500; }
            l_context.Response.Close();
        }
    }

    // ---------------------------------------------------------------- themes
    static string FindAssets()
    {
        string l_path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
        if (!string.IsNullOrEmpty(l_path)) return l_path;
        foreach (string l_start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo d = new DirectoryInfo(l_start); d != null; d = d.Parent)
            {
                string l_candidate = Path.Combine(d.FullName, "Assets");
                if (Directory.Exists(Path.Combine(l_candidate, "Resources", "descriptions"))) return l_candidate;
            }
        }
        throw new DirectoryNotFoundException("No Assets folder with Resources/descriptions found; set UNITY_DATA_PATH.");
    }

    // The files of a description as (id, path), in their order.
    static List<KeyValuePair<string, string>> ReadFiles(JsonElement p_description)
    {
        return p_description.GetProperty("files").EnumerateArray()
            .Select(f => new KeyValuePair<string, string>(f.GetProperty("id").GetString(), f.GetProperty("path").GetString())).ToList();
    }

    static void LoadThemes(string p_assets)
    {
        Dictionary<string, JsonElement> l_descriptions = new Dictionary<string, JsonElement>();
        foreach (string l_file in Directory.GetFiles(Path.Combine(p_assets, "Resources", "descriptions"), "theme_*_description.json"))
        {
            string l_theme = Path.GetFileName(l_file).Split('_')[1];
            l_descriptions[l_theme] = JsonDocument.Parse(File.ReadAllText(l_file)).RootElement.GetProperty("theme description");
        }
        // The shared content: the asian theme's files, by id.
        string l_content = Path.Combine(p_assets, "Resources", "content", "asian");
        Dictionary<string, string> l_shared = ReadFiles(l_descriptions["asian"])
            .ToDictionary(f => f.Key, f => Directory.GetFiles(l_content, f.Value, SearchOption.AllDirectories).First());
        foreach (KeyValuePair<string, JsonElement> t in l_descriptions)
        {
            List<KeyValuePair<string, string>> l_files = ReadFiles(t.Value);
            // A layout's name is its file name without extension, after the first '_' (FilesUtils.ExtractLayoutNameFromPath).
            layoutsOfTheme[t.Key] = l_files.Where(f => f.Key.StartsWith("LAYOUT_"))
                .Select(f => Path.GetFileNameWithoutExtension(f.Value)).Select(n => n.Substring(n.IndexOf('_') + 1)).ToList();
            string l_bundle = t.Value.GetProperty("asset_bundle").GetString();
            if (string.IsNullOrEmpty(l_bundle)) continue;
            MemoryStream l_zip = new MemoryStream();
            using (ZipArchive l_archive = new ZipArchive(l_zip, ZipArchiveMode.Create, true))
            {
                foreach (KeyValuePair<string, string> f in l_files)
                {
                    using (Stream s = l_archive.CreateEntry(f.Value).Open())
                    {
                        byte[] l_bytes = File.ReadAllBytes(l_shared[f.Key]);
                        s.Write(l_bytes, 0, l_bytes.Length);
                    }
                }
            }
            bundles[l_bundle] = l_zip.ToArray();
        }
    }

    // ---------------------------------------------------------------- requests
    static void Answer(HttpListenerContext p_context)
    {
        HttpListenerResponse l_response = p_context.Response;
        string l_name = WebUtility.UrlDecode(p_context.Request.Url.AbsolutePath.Split('/').Last());
        byte[] l_body;
        if (bundles.TryGetValue(l_name, out l_body))
        {
            l_response.ContentType = "application/octet-stream";
            Console.WriteLine("GET " + p_context.Request.Url.AbsolutePath + " -> " + l_body.Length + " bytes");
        }
        else
        {
            string l_answer = l_name.EndsWith(".php") ? Page(l_name, ReadForm(p_context.Request)) : null;
            if (l_answer == null)
            {
                l_response.StatusCode = 404;
                l_answer = "Not found";
            }
            Console.WriteLine(p_context.Request.HttpMethod + " " + l_name + " -> " + l_answer);
            l_response.ContentType = "text/plain; charset=utf-8";
            l_body = Encoding.UTF8.GetBytes(l_answer);
        }
        l_response.ContentLength64 = l_body.Length;
        l_response.OutputStream.Write(l_body, 0, l_body.Length);
    }

    // The posted fields: url-encoded, or multipart when the game adds binary data (a player's photo).
    static Dictionary<string, string> ReadForm(HttpListenerRequest p_request)
    {
        MemoryStream l_body = new MemoryStream();
        p_request.InputStream.CopyTo(l_body);
        Dictionary<string, string> l_form = new Dictionary<string, string>();
        string l_type = p_request.ContentType ?? string.Empty;
        int l_boundary = l_type.IndexOf("boundary=");
        if (l_type.StartsWith("multipart/form-data") && l_boundary >= 0)
        {
            string l_text = Encoding.Latin1.GetString(l_body.ToArray());
            foreach (string l_part in l_text.Split("--" + l_type.Substring(l_boundary + 9).Trim('"')))
            {
                int l_headerEnd = l_part.IndexOf("\r\n\r\n");
                Match l_name = Regex.Match(l_part.Substring(0, Math.Max(0, l_headerEnd)), "[; ]name=\"?([^\";\r\n]+)");
                if (l_headerEnd < 0 || !l_name.Success) continue;
                string l_value = l_part.Substring(l_headerEnd + 4);
                if (l_value.EndsWith("\r\n")) l_value = l_value.Substring(0, l_value.Length - 2);
                l_form[l_name.Groups[1].Value] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(l_value));
            }
        }
        else
        {
            var l_fields = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(l_body.ToArray()));
            foreach (string l_key in l_fields.AllKeys) if (l_key != null) l_form[l_key] = l_fields[l_key];
        }
        return l_form;
    }

    static string Field(Dictionary<string, string> p_form, string p_name)
    {
        string l_value;
        return p_form.TryGetValue(p_name, out l_value) ? l_value.Replace(SEP, " ").Replace("\n", " ").Replace("\r", " ") : string.Empty;
    }

    static int Int(Dictionary<string, string> p_form, string p_name)
    {
        int l_value;
        return int.TryParse(Field(p_form, p_name), out l_value) ? l_value : 0;
    }

    // GlobalUtils.ComputeASCIIStringCRC: the sum of the character codes.
    static int ComputeASCIIStringCRC(string p_s)
    {
        int l_crc = 0;
        foreach (char c in p_s) l_crc += c;
        return l_crc;
    }

    // The player whose three keys were posted, or null.
    static Player Authenticate(Dictionary<string, string> p_form)
    {
        return players.FirstOrDefault(p => p.key2 == Int(p_form, "key2") && p.key1 == Int(p_form, "key1") && p.key3 == Int(p_form, "key3"));
    }

    static string Page(string p_page, Dictionary<string, string> p_form)
    {
        switch (p_page)
        {
            case "AddNewPlayer.php":
            {
                string l_device = Field(p_form, "deviceUniqueIdentifier");
                if (ComputeASCIIStringCRC(l_device) != Int(p_form, "deviceCRC")) return "DB_ERROR_BAD_DEVICE_CRC";
                if (Int(p_form, "isOnlyDeviceUpdate") == 1) return OK;
                int l_key1 = random.Next(1, 1000000), l_key2 = players.Count + 1, l_key3 = random.Next(1, 1000000);
                Record("P", l_key1, l_key2, l_key3, Field(p_form, "playerName"), l_device);
                return string.Join(SEP, OK, l_key1, l_key2, l_key3);
            }
            case "UpdateExistingPlayerInformations.php":
            {
                Player l_player = Authenticate(p_form);
                if (l_player == null) return "DB_ERROR_UNKNOWN_PLAYER";
                Record("U", l_player.key2, Field(p_form, "newPlayerName"), Field(p_form, "email"), Field(p_form, "password_for_sync"), Field(p_form, "country"));
                return OK;
            }
            case "AddAGameStatistics.php":
            {
                Player l_player = Authenticate(p_form);
                if (l_player == null) return "DB_ERROR_UNKNOWN_PLAYER";
                string l_theme = Field(p_form, "theme"), l_layout = Field(p_form, "layout");
                int l_layoutCRC = Int(p_form, "layoutCRC"), l_score = Int(p_form, "score"), l_time = Int(p_form, "time");
                int l_state = Int(p_form, "state"), l_difficulty = Int(p_form, "difficulty");
                // The statisticCRC the game computes (WebServerStatsADD_A_GAME_STATISTICS), in the same int arithmetic.
                int l_crc = l_player.key1 + l_player.key2 + l_player.key3;
                l_crc = l_crc + ComputeASCIIStringCRC(l_theme) + ComputeASCIIStringCRC(l_layout) + l_layoutCRC;
                l_crc = l_crc + (l_score + 1) * (l_time + 1);
                l_crc = l_crc + (l_time + 1) * (l_state + 1);
                l_crc = l_crc + (l_state + 1) * (l_difficulty + 1) * l_score;
                l_crc = l_crc % 7249;
                if (l_crc != Int(p_form, "statisticCRC")) return "DB_ERROR_BAD_STATISTIC_CRC";
                Record("S", l_player.key2, l_theme, l_layout, l_layoutCRC, l_score, l_time, l_state, l_difficulty);
                return OK;
            }
            case "NewGameSession.php":
                Record("G", Int(p_form, "plateform"), Int(p_form, "isregistered"));
                return OK;
            case "GetLayoutsStatistics.php":
            {
                Player l_player = Authenticate(p_form);
                if (l_player == null) return "DB_ERROR_UNKNOWN_PLAYER";
                string l_theme = Field(p_form, "theme");
                int l_difficulty = Int(p_form, "difficulty");
                if (Int(p_form, "requestType") == 11) return LayoutPerformances(l_theme, Field(p_form, "layout"), l_difficulty, l_player.key2);
                // requestType 12: the ten layouts of a medal page, in the theme's order.
                List<string> l_layouts;
                int l_page = Int(p_form, "layoutsPage");
                if (!layoutsOfTheme.TryGetValue(l_theme, out l_layouts) || l_page < 0 || (l_page + 1) * LAYOUTS_PER_PAGE > l_layouts.Count) return "DB_ERROR_UNKNOWN_LAYOUTS_PAGE";
                return string.Join(SEP, l_layouts.Skip(l_page * LAYOUTS_PER_PAGE).Take(LAYOUTS_PER_PAGE)
                    .Select(l => LayoutPerformances(l_theme, l, l_difficulty, l_player.key2)));
            }
            case "GetThemesStatistics.php":
            {
                int l_difficulty = Int(p_form, "difficulty");
                if (Int(p_form, "requestType") == 3)
                {
                    // The world's best score of each theme (-1 where none): id|difficulty|count|theme|score|...
                    return string.Join(SEP, OK, l_difficulty, THEMES.Length, string.Join(SEP, THEMES.Select(t =>
                        t + SEP + Won(t, null, l_difficulty).Select(s => s.score).DefaultIfEmpty(-1).Max())));
                }
                Player l_player = Authenticate(p_form);
                if (l_player == null) return "DB_ERROR_UNKNOWN_PLAYER";
                return string.Join(SEP, THEMES.Select(t => string.Join(SEP, OK, t, l_difficulty, l_player.key2,
                    Performances(Won(t, null, l_difficulty), s => s.score, true, l_player.key2))));
            }
        }
        return null;
    }

    // ---------------------------------------------------------------- statistics
    static IEnumerable<Statistic> Won(string p_theme, string p_layout, int p_difficulty)
    {
        return statistics.Where(s => s.state == STATE_WON && s.theme == p_theme && s.difficulty == p_difficulty && (p_layout == null || s.layout == p_layout));
    }

    // id|layout|difficulty|key2|bestScore|playerScore|rankScore|bestTime|playerTime|rankTime
    static string LayoutPerformances(string p_theme, string p_layout, int p_difficulty, int p_key2)
    {
        List<Statistic> l_won = Won(p_theme, p_layout, p_difficulty).ToList();
        return string.Join(SEP, OK, p_layout, p_difficulty, p_key2,
            Performances(l_won, s => s.score, true, p_key2), Performances(l_won, s => s.time, false, p_key2));
    }

    // best|player's own|player's rank: each player counts with his best value; -1 where there is none.
    static string Performances(IEnumerable<Statistic> p_won, Func<Statistic, int> p_value, bool p_isHigherBetter, int p_key2)
    {
        Dictionary<int, int> l_bests = new Dictionary<int, int>();
        foreach (Statistic s in p_won)
        {
            int l_best, l_value = p_value(s);
            if (!l_bests.TryGetValue(s.key2, out l_best) || (p_isHigherBetter ? l_value > l_best : l_value < l_best)) l_bests[s.key2] = l_value;
        }
        int l_world = l_bests.Count == 0 ? -1 : p_isHigherBetter ? l_bests.Values.Max() : l_bests.Values.Min();
        int l_own;
        if (!l_bests.TryGetValue(p_key2, out l_own)) return string.Join(SEP, l_world, -1, -1);
        int l_rank = 1 + l_bests.Values.Count(v => p_isHigherBetter ? v > l_own : v < l_own);
        return string.Join(SEP, l_world, l_own, l_rank);
    }

    // ---------------------------------------------------------------- data
    // A change is one line: applied to the memory and appended to the data file.
    static void Record(params object[] p_fields)
    {
        string l_line = string.Join(SEP, p_fields);
        Apply(l_line.Split(SEP));
        File.AppendAllText(dataFile, l_line + "\n");
    }

    static void Apply(string[] p_f)
    {
        switch (p_f[0])
        {
            case "P":
                players.Add(new Player { key1 = int.Parse(p_f[1]), key2 = int.Parse(p_f[2]), key3 = int.Parse(p_f[3]), name = p_f[4], device = p_f[5] });
                break;
            case "U":
                Player l_player = players.First(p => p.key2 == int.Parse(p_f[1]));
                l_player.name = p_f[2]; l_player.email = p_f[3]; l_player.password = p_f[4]; l_player.country = p_f[5];
                break;
            case "S":
                statistics.Add(new Statistic { key2 = int.Parse(p_f[1]), theme = p_f[2], layout = p_f[3], layoutCRC = int.Parse(p_f[4]),
                    score = int.Parse(p_f[5]), time = int.Parse(p_f[6]), state = int.Parse(p_f[7]), difficulty = int.Parse(p_f[8]) });
                break;
            case "G":
                sessions++;
                break;
        }
    }
}
