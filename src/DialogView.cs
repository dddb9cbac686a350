/*
 * Lets the player tune a per-theme lighting offset with a slider, saving and broadcasting each
 * move; CancelInputs restores the value captured in OnEnable, and ValidateInputs commits it with
 * PlayerPrefs.Save.
 */
using UnityEngine;

public class DialogView : MonoBehaviour
{
  public GameObject mainToolBar;
  private MainToolbarController _mainToolBar;
  public GameObject sliderLighting;
  private UISlider _sliderLighting;
  /// <summary>
  /// Restored by CancelInputs.
  /// </summary>
  private float _startLightingOffsetValue;

  void Awake() {
    if (mainToolBar != null) {
      _mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
    }
    if (sliderLighting != null) {
      _sliderLighting = sliderLighting.GetComponent<UISlider>();
    }
  }

  void OnEnable() {
    _startLightingOffsetValue = UserPreferences.GetLightingForTheme(ThemeManager.Instance.GetThemeName());
    // The slider shows the offset shifted by 0.5, so a stored offset of 0.2 puts the slider at
    // 0.7.
    _sliderLighting.sliderValue = _startLightingOffsetValue + 0.5f;
  }

  void OnSliderLightingChange(float p_value) {
    // Undoes that shift and clamps to -0.5..0.5, so a slider value of 0.9 stores an offset of 0.4.
    float l_offsetValue = Mathf.Max(-0.5f, Mathf.Min(0.5f, p_value - 0.5f));
    UserPreferences.SetLightingForTheme(l_offsetValue, ThemeManager.Instance.GetThemeName());
    MessageDispatcher.Instance.postMessage(MessageLightingOffsetForBumpChanged.Create());
  }

  public void ValidateInputs() {
    PlayerPrefs.Save();
    _mainToolBar.CloseTopDialog(true);
  }


  public void CancelInputs() {
    UserPreferences.SetLightingForTheme(_startLightingOffsetValue, ThemeManager.Instance.GetThemeName());
    MessageDispatcher.Instance.postMessage(MessageLightingOffsetForBumpChanged.Create());
    _mainToolBar.CloseTopDialog(true);
  }
}
