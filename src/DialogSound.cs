/*
 * Volume dialog. Start sets the two sliders from the saved 0 to 100 volumes. Each slider change
 * converts its 0 to 1 value to a clamped whole percent, stores it in user preferences, shows it in
 * a label and applies it to the audio sources. CloseDialog saves PlayerPrefs before closing
 * through the toolbar.
 */
using UnityEngine;

public class DialogSound : MonoBehaviour
{
    public GameObject mainToolBar;
    private MainToolbarController _mainToolBar;

    public GameObject[] fxAudioSourceArray;
    public GameObject musicAudioSource;
    public GameObject sliderFx;
    public GameObject sliderMusic;
    public UILabel fxLabel;
    public UILabel musicLabel;

    private UISlider _sliderFx;
    private UISlider _sliderMusic;
    private AudioSource _musicAudioSource;
    
    private void Awake()
    {
        if (musicAudioSource != null)
        {
            _musicAudioSource = musicAudioSource.GetComponent<AudioSource>();
        }

        if (mainToolBar != null)
        {
            _mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
        }

        if (sliderFx != null)
        {
            _sliderFx = sliderFx.GetComponent<UISlider>();
        }

        if (sliderMusic != null)
        {
            _sliderMusic = sliderMusic.GetComponent<UISlider>();
        }
    }

    private void Start()
    {
        // Saved volumes are whole percents, so dividing by 100 maps them back onto the slider's 0
        // to 1 range.
        _sliderFx.sliderValue = UserPreferences.GetLastFxVolume()/100f;
        _sliderMusic.sliderValue = UserPreferences.GetLastMusicVolume()/100f;
    }

    public void OnSliderFxChange(float p_value)
    {
        // The value is truncated, not rounded: 0.457 becomes 45, which is then clamped to 0..100
        // and applied as a volume of 0.45.
        int fxVolume = (int)(p_value * 100f);
        fxVolume = Mathf.Max(0, Mathf.Min(100, fxVolume));
        UserPreferences.SetLastFxVolume(fxVolume);

        if (fxLabel != null)
        {
            fxLabel.text = fxVolume.ToString() + '%';
        }

        // Null entries are skipped; each remaining object must have an AudioSource component.
        foreach (GameObject go in fxAudioSourceArray)
        {
            if (go != null)
            {
                AudioSource source = go.GetComponent<AudioSource>();
                source.volume = fxVolume / 100f;
            }
        }
	}

    public void OnSliderMusicChange(float p_value)
    {
        int musicVolume = (int)(p_value * 100f);
        musicVolume = Mathf.Max(0, Mathf.Min(100, musicVolume));
        UserPreferences.SetLastMusicVolume(musicVolume);

        if (musicLabel != null)
        {
            musicLabel.text = musicVolume.ToString() + '%';
        }

        if (_musicAudioSource != null)
        {
            _musicAudioSource.volume = musicVolume / 100f;
        }
    }

    public void CloseDialog()
    {
        // Flushes pending PlayerPrefs changes to storage before closing.
        PlayerPrefs.Save();
        _mainToolBar.CloseTopDialog(true);
    }
}
