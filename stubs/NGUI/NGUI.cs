// Stand-in for the NGUI plug-in's widgets that the game uses. The widgets hold their state (sprite name,
// atlas, alpha, colour, text, checked, slider value); nothing is drawn. A bare UIImageButton gets a child
// UISprite as its target and a BoxCollider; a bare UISlider gets a background UISprite and a foreground
// UIFilledSprite. Written from the game's calls; not NGUI's code.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public void MakePixelPerfect() { }
}

public class UIAtlas : MonoBehaviour { }

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UIFilledSprite : UISprite { }

public class UILabel : UIWidget
{
	public string text;
}

public class UIPanel : MonoBehaviour { }

public class UIAnchor : MonoBehaviour { }

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour { }

public class UICheckbox : MonoBehaviour
{
	public bool isChecked;
}

public class UISlider : MonoBehaviour
{
	public float sliderValue = 1;

	internal override void OnAttach()
	{
		if (GetComponentInChildren<UISprite>() != null) return;
		foreach (UISprite part in new UISprite[] { new GameObject("Background").AddComponent<UISprite>(), new GameObject("Foreground").AddComponent<UIFilledSprite>() })
		{
			part.transform.parent = transform;
			part.transform.localPosition = Vector3.zero;
		}
	}
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	internal override void OnAttach()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
		if (target == null)
		{
			target = new GameObject("Background").AddComponent<UISprite>();
			target.transform.parent = transform;
			target.transform.localPosition = Vector3.zero;
		}
		if (collider == null) gameObject.AddComponent<BoxCollider>();
	}
}
