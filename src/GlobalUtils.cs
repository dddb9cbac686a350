/*
 * Gathers the game's shared constants and small helpers: folder paths under Unity's data and
 * persistent folders, the server address read from the environment, separators, display strings
 * and counts, plus score and time formatting, a character-sum checksum, a texture crop and
 * file-type tests. Every file path is built by joining strings onto the persistent data path, so
 * where a file goes depends on that folder when the call is made. One shared random generator
 * serves every GetRandom call. The file-type tests lower-case the path before checking its ending,
 * and the identifier tests rely on ThemeStructure's prefixes.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Global utilities: paths, separators, display strings, counts, formatting, random and file-type predicates.
/// </summary>
public static class GlobalUtils
{
    // Paths (read each time: Application's folders may be set per run)
    public static string APPLICATION_DATA_PATH { get { return Application.dataPath; } }
    public static string APPLICATION_PERSISTENT_DATA_PATH { get { return Application.persistentDataPath; } }

    public static readonly string UNITY_VERSION_FOR_BUNDLES = "4.6";
    /// <summary>
    /// Built once at type initialization from the version above, and it begins and ends with '/',
    /// so it is joined directly after the persistent path: persistentDataPath +
    /// "/Themes/4.6/content/" + "asian".
    /// </summary>
    public static readonly string FOLDER_OFFSET_PATH_FOR_THEMES = "/Themes/" + UNITY_VERSION_FOR_BUNDLES + "/content/";
    public static readonly string FOLDER_OFFSET_PATH_FOR_DESCRIPTIONS = "/Resources/descriptions/";
    public static readonly string NAME_OF_FILE_INDICATING_THEME_DOWNLOAD_PROGRESS = "download_in_progress";
    /// <summary>
    /// Anchored at both ends and lower-case letters only: "theme_asian_description.json" matches,
    /// while "theme_Asian_description.json" or a middle part holding digits or underscores does
    /// not.
    /// </summary>
    public static readonly Regex REGEX_THEME_DESCRIPTION_FILES = new Regex(@"^theme_[a-z]+_description\.json$");

    // The game's web server: the setting GAME_SERVER_URL points at it (this machine by default)
    public static string SERVER_PATH_FOR_STATS_PAGES
    {
        get
        {
            string l_url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            // An unset or empty variable falls back to the local default; otherwise any trailing
            // slashes are trimmed and exactly one is added back, so a value ending in two slashes
            // ends in one.
            return string.IsNullOrEmpty(l_url) ? "http://localhost:8642/" : l_url.TrimEnd('/') + "/";
        }
    }

    public static readonly string PAYPAL_REGISTRATION_URL = "http://www.game-studio.example/registration.html";
    public static readonly string WEBSITE_ADDRESS_FOR_INFORMATIONS = "http://www.game-studio.example";
    public static readonly string MAC_APP_STORE_URL = "macappstore://itunes.apple.com/app/id000000000";
    public static readonly string GOOGLE_PLAY_URL = "market://details?id=com.example.mahjong";

    // Separators
    public static readonly string INNER_STRING_SEPARATOR = "|";
    /// <summary>
    /// The same character as INNER_STRING_SEPARATOR, held as an array for string.Split; the two
    /// fields must stay in step.
    /// </summary>
    public static readonly char[] INNER_STRING_SEPARATOR_ARRAY = { '|' };
    public static readonly string INNER_STRING_SEPARATOR_REPLACEMENT = " ";
    /// <summary>
    /// Splitting on both characters handles both '\n' and "\r\n" line ends, but a "\r\n" pair
    /// leaves an empty entry between them unless empty entries are removed.
    /// </summary>
    public static readonly char[] LINE_SEPARATOR_ARRAY = { '\n', '\r' };

    // Display strings
    public static readonly string STRING_NO_DATA_AVAILABLE = "-";
    public static readonly string STRING_WAITING_FOR_DATA_AVAILABLE = "...";

    // Counts
    public const int LAYOUTS_PER_PAGE = 10;
    public const int LAYOUT_COUNT_PER_THEME = 50;
    public static readonly string[] THEME_IDENTIFIERS = { "asian", "halloween", "easter", "future", "wonderland", "christmas" };
    /// <summary>
    /// Static fields initialize in textual order, so this reads THEME_IDENTIFIERS already filled
    /// and follows any change to that array.
    /// </summary>
    public static readonly int THEME_COUNT = THEME_IDENTIFIERS.Length;

    /// <summary>
    /// Seeded from the clock when the type initializes, so the sequences differ from run to run.
    /// </summary>
    private static System.Random random = new System.Random();

    /// <summary>
    /// Random integer from p_min (inclusive) to p_max (exclusive).
    /// </summary>
    public static int GetRandom(int p_min, int p_max)
    {
        // Math.Max turns a reversed range into an empty one: GetRandom(5, 3) calls Next(5, 5) and
        // returns 5, where Next would throw on a maximum below the minimum.
        return random.Next(p_min, Math.Max(p_min, p_max));
    }

    public static string ConvertScore(int p_score)
    {
        // "N0" with the invariant culture groups thousands with commas and shows no decimals
        // whatever the player's locale: 1234567 gives "1,234,567".
        return p_score.ToString("N0", CultureInfo.InvariantCulture);
    }

    public static void ConvertToMinutesSeconds(float p_time, out int p_minutes, out int p_seconds)
    {
        // The cast truncates toward zero and negatives clamp to 0: 125.9 gives 2 minutes 5
        // seconds. Minutes are not capped, so 3725 seconds gives 62 minutes.
        int l_total = Math.Max(0, (int)p_time);
        p_minutes = l_total / 60;
        p_seconds = l_total % 60;
    }

    public static string ConvertToMinutesSeconds(float p_time, StringBuilder p_builder = null)
    {
        int l_minutes, l_seconds;
        ConvertToMinutesSeconds(p_time, out l_minutes, out l_seconds);
        // A caller may pass its own builder to reuse it; it is cleared first, so any text it held
        // is lost. 125.9 gives "02:05", and minutes past 99 print with three digits.
        StringBuilder l_builder = p_builder ?? new StringBuilder();
        l_builder.Length = 0;
        l_builder.Append(l_minutes.ToString("00")).Append(':').Append(l_seconds.ToString("00"));
        return l_builder.ToString();
    }

    public static void ConvertToHoursMinutesSeconds(int p_time, out int p_hours, out int p_minutes, out int p_seconds)
    {
        // 3725 gives 1 hour, 2 minutes, 5 seconds; minutes are taken modulo 60, while hours grow
        // without limit. Negative input gives zeros.
        int l_total = Math.Max(0, p_time);
        p_hours = l_total / 3600;
        p_minutes = (l_total / 60) % 60;
        p_seconds = l_total % 60;
    }

    /// <summary>
    /// Sum of the character codes of the string (the server computes the same).
    /// </summary>
    public static int ComputeASCIIStringCRC(string p_s)
    {
        // Null and empty strings both give 0. Each UTF-16 code unit adds its value, so "ab" gives
        // 97 + 98 = 195, and "ba" gives the same sum because order does not count.
        int l_crc = 0;
        if (p_s != null)
        {
            foreach (char l_c in p_s)
            {
                l_crc += l_c;
            }
        }
        return l_crc;
    }

    public static int GetTodayAsYYYYMMDD()
    {
        DateTime l_now = DateTime.Now;
        // Packs the local date into one decimal number, month 3 day 7 adding 307 to year × 10000,
        // so dates compare correctly as plain ints.
        return l_now.Year * 10000 + l_now.Month * 100 + l_now.Day;
    }

    public static string GetLayoutAtlasIdentifier(int p_layoutIndex)
    {
        // A zero-based index becomes a one-based, two-digit name: 0 gives "layout_01" and 9 gives
        // "layout_10".
        return "layout_" + (p_layoutIndex + 1).ToString("00");
    }

    // Files of the persistent data path
    public static string GetPlayerPhotoPath(string p_playerId)
    {
        // The id is inserted as given, so it must be valid in a file name; null yields
        // "player__photo.png".
        return APPLICATION_PERSISTENT_DATA_PATH + "/player_" + p_playerId + "_photo.png";
    }

    public static string GetPlayerStatisticsPath(string p_playerId)
    {
        return APPLICATION_PERSISTENT_DATA_PATH + "/player_" + p_playerId + "_statistics.txt";
    }

    public static string GetStatisticsToSendLatterOnPath()
    {
        return APPLICATION_PERSISTENT_DATA_PATH + "/statistics_to_send.txt";
    }

    public static string GetPersistentFullPathForTheme(string p_theme)
    {
        return APPLICATION_PERSISTENT_DATA_PATH + FOLDER_OFFSET_PATH_FOR_THEMES + p_theme;
    }

    public static string GetPlatformSubPathForThemes()
    {
        return "standalone";
    }

    public static string GetPathToStatisticCacheFor_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(int p_key2, int p_difficulty, string p_theme, string p_layout)
    {
        // Every key part goes into the name, so each combination gets its own file: 3, 1, "asian",
        // "layout_05" gives "cache_layout_3_1_asian_layout_05.txt".
        return APPLICATION_PERSISTENT_DATA_PATH + "/cache_layout_" + p_key2 + "_" + p_difficulty + "_" + p_theme + "_" + p_layout + ".txt";
    }

    public static string GetPathToStatisticCacheFor_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(int p_key2, int p_difficulty, string p_theme, int p_medal)
    {
        return APPLICATION_PERSISTENT_DATA_PATH + "/cache_medal_" + p_key2 + "_" + p_difficulty + "_" + p_theme + "_" + p_medal + ".txt";
    }

    public static string GetPathToStatisticCacheFor_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME(int p_difficulty, int p_key2)
    {
        // key2 is written before difficulty, the reverse of the parameter order: difficulty 1 with
        // key2 3 gives "cache_themes_3_1.txt".
        return APPLICATION_PERSISTENT_DATA_PATH + "/cache_themes_" + p_key2 + "_" + p_difficulty + ".txt";
    }

    public static string GetPathToStatisticCacheFor_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES(int p_difficulty)
    {
        return APPLICATION_PERSISTENT_DATA_PATH + "/cache_world_themes_" + p_difficulty + ".txt";
    }

    /// <summary>
    /// Copies the pixels of p_rect into a new texture of the given size (nearest pixel).
    /// </summary>
    public static Texture2D ExtractSubRectFromTexture(Texture2D p_texture, Rect p_rect, int p_width, int p_height)
    {
        // Reads the whole source once. Rows run upward from the bottom, as in Unity's pixel
        // arrays, so p_rect.y counts from the lower edge.
        Color32[] l_source = p_texture.GetPixels32();
        Color32[] l_pixels = new Color32[p_width * p_height];
        for (int l_y = 0; l_y < p_height; ++l_y)
        {
            for (int l_x = 0; l_x < p_width; ++l_x)
            {
                // Scales the destination column into the rectangle and truncates: a 100-wide rect
                // at x 50 read into 25 columns samples 50, 54, 58 and so on. Columns past the
                // right edge clamp to the last one.
                int l_sx = Mathf.Min(p_texture.width - 1, (int)(p_rect.x + l_x * p_rect.width / p_width));
                int l_sy = Mathf.Min(p_texture.height - 1, (int)(p_rect.y + l_y * p_rect.height / p_height));
                // Pixels outside the source, such as those of a rect starting left of or below the
                // texture, are skipped and stay default Color32, transparent black.
                if (l_sx >= 0 && l_sy >= 0 && l_source != null && l_sy * p_texture.width + l_sx < l_source.Length)
                {
                    l_pixels[l_y * p_width + l_x] = l_source[l_sy * p_texture.width + l_sx];
                }
            }
        }
        // ARGB32 with no mipmaps; Apply uploads the pixels so the new texture can be drawn.
        Texture2D l_result = new Texture2D(p_width, p_height, TextureFormat.ARGB32, false);
        l_result.SetPixels32(l_pixels);
        l_result.Apply();
        return l_result;
    }

    // File types of a theme, by name
    private static bool EndsWith(string p_path, params string[] p_endings)
    {
        if (p_path != null)
        {
            // Lower-casing with the invariant culture lets "Photo.PNG" match ".png".
            string l_lower = p_path.ToLowerInvariant();
            foreach (string l_end in p_endings)
            {
                if (l_lower.EndsWith(l_end))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The name start is tested case-sensitively on the file name as given. A name such as
    /// "layout_01_curve.txt" passes both this test and isArrivalCurveFile.
    /// </summary>
    public static bool isLayoutFile(string p_path) { return EndsWith(p_path, ".txt") && FilesUtils.ExtractFileName(p_path).StartsWith("layout_"); }
    public static bool isArrivalCurveFile(string p_path) { return EndsWith(p_path, "_curve.txt"); }
    public static bool isTextureFile(string p_path) { return EndsWith(p_path, ".png", ".jpg"); }
    public static bool isAudioFile(string p_path) { return EndsWith(p_path, ".wav", ".ogg", ".mp3"); }
    /// <summary>
    /// Leaves out ".mp3", so an mp3 file passes isAudioFile but not this test.
    /// </summary>
    public static bool isAudioFileCompatibleWithPlateform(string p_path) { return EndsWith(p_path, ".wav", ".ogg"); }
    public static bool isUIObject(string p_path) { return EndsWith(p_path, ".prefab"); }

    public static bool isIdentifierAFx(string p_identifier)
    {
        // Null is rejected first, because StartsWith on null would throw.
        return p_identifier != null && (p_identifier.StartsWith("GAMEEVENT_FX_") || p_identifier.StartsWith(ThemeStructure.BACKGROUND_FX_PREFIX));
    }

    public static bool isIdentifierAMusic(string p_identifier)
    {
        return p_identifier != null && p_identifier.StartsWith(ThemeStructure.BACKGROUND_MUSIC_PREFIX);
    }
}
