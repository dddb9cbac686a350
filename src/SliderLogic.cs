/*
 * Shows a slider's 0 to 1 value as a truncated percentage: 0.257 shows 25%.
 */
using UnityEngine;

public class SliderLogic : MonoBehaviour {
	public UILabel label = null;
	
	public void Awake() {
	}
	
	// UI functions
    private void OnSliderChange(float p_value) {
		if(label != null) {		
			label.text = (((int)(p_value*100)).ToString() + '%');
		}
	}
}
