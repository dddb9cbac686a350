/*
 * Records one finished game: mode, difficulty, theme, layout, layout description CRC, date, state,
 * time, score and a random value, plus a check value over them. ToString writes the fields in that
 * order, separated by INNER_STRING_SEPARATOR, and appends a check value computed from the current
 * fields. CreateFromString reads the same eleven fields back and returns null unless the stored
 * check value matches ComputeCRC. CreateRandom builds valid entries for tests.
 */
using System;
using System.Text;

public class StatisticEntry
{
	public StatisticEntry()
	{
	}

    /// <summary>
    /// Unless both names are given, mode, difficulty, state, theme and layout are picked at random
    /// from two themes with two layouts each, and a single supplied name is ignored. With both
    /// names, the entry is a single-player win on normal difficulty and keeps the default layout
    /// description CRC of -1.
    /// </summary>
    public static StatisticEntry CreateRandom(string p_theme = null, string p_layout = null)
    {
        StatisticEntry returnValue = new StatisticEntry();

        int nb1 = GlobalUtils.GetRandom(0, 2);
        int nb2 = GlobalUtils.GetRandom(0, 2);
        if (p_theme == null || p_layout == null)
        {
            returnValue.SetMode((Mode)GlobalUtils.GetRandom(1, 3));
            returnValue.SetDifficulty((Difficulty)GlobalUtils.GetRandom(1, 4));
            returnValue.SetState((State)GlobalUtils.GetRandom(1, 4));

            if (nb1 == 0)
            {
                returnValue.SetThemeName("asian");
                if (nb2 == 0)
                {
                    returnValue.SetLayoutName("Yang khiong");
                    returnValue.SetLayoutDescriptionCRC(598);
                }
                else
                {
                    returnValue.SetLayoutName("Turtle");
                    returnValue.SetLayoutDescriptionCRC(924);
                }
            }
            else
            {
                returnValue.SetThemeName("halloween");
                if (nb2 == 0)
                {
                    returnValue.SetLayoutName("Dumb bat");
                    returnValue.SetLayoutDescriptionCRC(535);
                }
                else
                {
                    returnValue.SetLayoutName("Sweet");
                    returnValue.SetLayoutDescriptionCRC(799);
                }
            }
        }
        else
        {
            returnValue.SetThemeName(p_theme);
            returnValue.SetLayoutName(p_layout);
            returnValue.SetMode(Mode.MODE_SINGLE_PLAYER);
            returnValue.SetDifficulty(Difficulty.DIFFICULTY_NORMAL);
            returnValue.SetState(State.STATE_WON);
        }

        returnValue.SetDate(GlobalUtils.GetRandom(20120115, 20141215));
        returnValue.SetTime(GlobalUtils.GetRandom(1, 4000));
        returnValue.SetScore(GlobalUtils.GetRandom(0, 9234000));
        returnValue.SetRandom(GlobalUtils.GetRandom(0, 100000));

        // Stores the matching check value, so the entry passes IsCRCValid.
        returnValue.crc = returnValue.ComputeCRC();

        return returnValue;
    }

	public static StatisticEntry CreateFromString(string p_s)
	{
        StatisticEntry returnValue = null;

        // Null input returns null. Theme and layout names must not contain the separator, or every
        // later field shifts by one.
        if (p_s != null)
        {
            // reminder : the CRC is used to compute a number to make the mask invalid if someone 
            // tries to modify manually the file.
            string[] entries = p_s.Split(GlobalUtils.INNER_STRING_SEPARATOR_ARRAY, StringSplitOptions.None);

            returnValue = new StatisticEntry();
            // Fewer than eleven fields, or a field that is not numeric, throws inside the try and
            // yields null. Extra fields are ignored, and enum values are cast without range
            // checks.
            try
            {
                returnValue.SetMode((Mode)Convert.ToInt32(entries[0]));
                returnValue.SetDifficulty((Difficulty)Convert.ToInt32(entries[1]));
                returnValue.SetThemeName(entries[2]);
                returnValue.SetLayoutName(entries[3]);
                returnValue.SetLayoutDescriptionCRC(Convert.ToInt32(entries[4]));
                returnValue.SetDate(Convert.ToInt32(entries[5]));
                returnValue.SetState((State)Convert.ToInt32(entries[6]));
                returnValue.SetTime(Convert.ToInt32(entries[7]));
                returnValue.SetScore(Convert.ToInt32(entries[8]));
                returnValue.SetRandom(Convert.ToInt32(entries[9]));
                returnValue.crc = Convert.ToInt32(entries[10]);

                // A mismatch means some field differs from the values the check was computed on,
                // so the whole entry is dropped.
                if (!returnValue.IsCRCValid())
                {
                    returnValue = null;
                }
            }
            catch (Exception)
            {
                returnValue = null;
            }
        }

        return returnValue;
    }

    /// <summary>
    /// A null name appends nothing and reads back as an empty string; ComputeCRC gives the same
    /// result for both, so such entries still round-trip.
    /// </summary>
    public override string ToString()
    {
        StringBuilder strb = new StringBuilder();

        strb.Append((int)mode);
        strb.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        strb.Append((int)difficulty);
        strb.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        strb.Append(themeName);
        strb.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        strb.Append(layoutName);
        strb.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        strb.Append(layoutDescriptionCRC);
        strb.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        strb.Append(date);
        strb.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        strb.Append((int)state);
        strb.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        strb.Append(time);
        strb.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        strb.Append(score);
        strb.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        strb.Append(random);
        strb.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        // Uses a fresh ComputeCRC rather than the stored crc, so the text always validates for the
        // fields as they are now.
        strb.Append(ComputeCRC());

        return strb.ToString();
    }

    // reminder : the CRC is used to compute a number to make the mask invalid if someone 
    // tries to modify manually the file.
    public int ComputeCRC()
    {
        // Sums the enum values, the name lengths, each theme char times 16, each layout char times
        // 17, and the int fields, then applies (n * 13) % 999. Example: mode 1, difficulty 2,
        // theme "ab" (2 + (97 + 98) * 16 = 3122), no layout, description CRC 10, date 100, state
        // 1, time 103, score 500, random 1234 sum to 5073; 5073 * 13 = 65949, and 65949 % 999 =
        // 15.
        int n = 0;

        n += (int)mode;
        n += (int)difficulty;
        if (themeName != null)
        {
            n += themeName.Length;
            foreach (char c in themeName)
            {
                n += c * 16;
            }
        }
        if (layoutName != null)
        {
            n += layoutName.Length;
            foreach (char c in layoutName)
            {
                n += c * 17;
            }
        }

        n += layoutDescriptionCRC;
        n += date;
        n += (int)state;
        n += time;
        n += score;
        n += random;
        // In C#'s default unchecked context the sum and the product wrap on overflow, and % keeps
        // the dividend's sign, so results lie between -998 and 998.
        n = (n * 13) % 999;

        return n;
    }

    /// <summary>
    /// Compares the stored crc with a fresh computation over the current fields.
    /// </summary>
    public bool IsCRCValid()
    {
        return crc == ComputeCRC();
    }

    /// <summary>
    /// The numeric values of these enums are saved in the text, added into the check value and
    /// packed into 3-bit fields by PlayerStatisticsEvaluator, so members must keep their order and
    /// stay below 8.
    /// </summary>
    public enum Difficulty
    {
        DIFFICULTY_UNDEFINED,
        DIFFICULTY_NOVICE,
        DIFFICULTY_NORMAL,
        DIFFICULTY_EXPERT
    };
    public enum Mode
    {
        MODE_UNDEFINED,
        MODE_SINGLE_PLAYER,
        MODE_MULTI_PLAYER,
    };

    public enum State
    {
        STATE_UNDEFINED,
        STATE_WON,
        STATE_LOST,
        STATE_DRAW
    };

    /// <summary>
    /// Fields that are never set stay UNDEFINED, null or -1.
    /// </summary>
    private Mode mode = Mode.MODE_UNDEFINED;
    private Difficulty difficulty = Difficulty.DIFFICULTY_UNDEFINED;
    private string themeName = null;
    private string layoutName = null;
    private int layoutDescriptionCRC = -1;
    private int date = -1;
    private State state = State.STATE_UNDEFINED;
    private int time = -1;
    private int score = -1;
    private int random = -1;
    private int crc = -1;

    public int GetDate()
    {
        return date;
    }

    public void SetDate(int date)
    {
        this.date = date;
    }

    /// <summary>
    /// date is laid out as year * 10000 + month * 100 + day: the year is date / 10000, the month
    /// the next two digits, and the day what remains. For the default -1 this gives year 0, month 0
    /// and day -1.
    /// </summary>
    public int GetDay()
    {
        return date - GetYear() * 10000 - GetMonth() * 100;
    }

    public int GetMonth()
    {
        return (date - GetYear() * 10000) / 100;
    }

    public int GetYear()
    {
        return (date / 10000);
    }

    public string GetThemeName()
    {
        return themeName;
    }

    public void SetThemeName(string p_themeName)
    {
        themeName = p_themeName;
    }

    public string GetLayoutName()
    {
        return layoutName;
    }

    public void SetLayoutName(string p_layoutName)
    {
        layoutName = p_layoutName;
    }

    public int GetLayoutDescriptionCRC()
    {
        return layoutDescriptionCRC;
    }

    public void SetLayoutDescriptionCRC(int p_layoutDescriptionCRC)
    {
        layoutDescriptionCRC = p_layoutDescriptionCRC;
    }

    public Mode GetMode()
    {
        return mode;
    }

    public void SetMode(Mode mode)
    {
        this.mode = mode;
    }

    public Difficulty GetDifficulty()
    {
        return difficulty;
    }

    public void SetDifficulty(Difficulty difficulty)
    {
        this.difficulty = difficulty;
    }

    public int GetRandom()
    {
        return random;
    }

    public void SetRandom(int random)
    {
        this.random = random;
    }

    public int GetScore()
    {
        return score;
    }

    public void SetScore(int score)
    {
        this.score = score;
    }

    /// <summary>
    /// Each of these three checks state alone; STATE_UNDEFINED makes all three false.
    /// </summary>
    public bool isGameWon()
    {
        return state == State.STATE_WON;
    }

    public bool isGameLost()
    {
        return state == State.STATE_LOST;
    }

    public bool isGameDraw()
    {
        return state == State.STATE_DRAW;
    }

    public int GetTime()
    {
        return time;
    }

    public void SetTime(int time)
    {
        this.time = time;
    }

    public State GetState()
    {
        return state;
    }

    public void SetState(State state)
    {
        this.state = state;
    }
}
