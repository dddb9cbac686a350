// Stand-in for the NGUI UI kit's widgets and containers (UIWidget, UILabel, UISprite, UITexture, UIPanel,
// UIRoot, UIButton, UIInput): plain holders of the values the game sets and reads; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { Color l_color = color; l_color.a = value; color = l_color; }
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	public string text = string.Empty;
	public Effect effectStyle = Effect.None;
}

public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector4 clipRange;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class UIButton : MonoBehaviour { }

public class UIInput : MonoBehaviour
{
	public string text = string.Empty;
}
