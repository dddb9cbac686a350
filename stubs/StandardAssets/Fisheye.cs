// Stand-in for the Fisheye image effect of Unity's Standard Assets: a camera component holding the strengths
// that CameraEffects animates; no image is drawn, so nothing is distorted.
using UnityEngine;

public class Fisheye : MonoBehaviour
{
	public float strengthX;
	public float strengthY;
}
