// Stand-in for the NGUI UI kit's localization (Localization, UILocalize). A language is the text resource of
// its name (Assets/Resources/<language>.txt), one "key = value" a line, "\n" in a value standing for a new line.
// The starting language is "english". A key that the language lacks comes back as the key itself.
using System.Collections.Generic;
using UnityEngine;

public class Localization
{
	static private Localization mInstance;

	static public Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new Localization();
				mInstance.currentLanguage = "english";
			}
			return mInstance;
		}
	}

	private string mLanguage;
	private Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			TextAsset l_asset = Resources.Load(value) as TextAsset;
			if (l_asset == null) return;
			mLanguage = value;
			mDictionary.Clear();
			foreach (string l_line in l_asset.text.Split('\n'))
			{
				int l_equal = l_line.IndexOf('=');
				if (l_equal > 0) mDictionary[l_line.Substring(0, l_equal).Trim()] = l_line.Substring(l_equal + 1).Trim().Replace("\\n", "\n");
			}
		}
	}

	public string Get(string key)
	{
		string l_value;
		return key != null && mDictionary.TryGetValue(key, out l_value) ? l_value : key;
	}
}

// Puts the text of its key, in the current language, on the UILabel beside it.
public class UILocalize : MonoBehaviour
{
	public string key;

	private void Start()
	{
		Localize();
	}

	public void Localize()
	{
		UILabel l_label = GetComponent<UILabel>();
		if (l_label != null && !string.IsNullOrEmpty(key)) l_label.text = Localization.instance.Get(key);
	}
}
