// Stands in for the NGUI widgets that the game's panels use; they draw nothing here.
using UnityEngine;

public class UISprite : MonoBehaviour
{
	float fill = 1f;
	/// <summary>Kept within 0 to 1, as NGUI keeps it.</summary>
	public float fillAmount { get => fill; set => fill = Mathf.Clamp(value, 0f, 1f); }
}

public class UILabel : MonoBehaviour
{
	public string text = "";
	public Color gradientTop = new Color(1, 1, 1);
}

public class UISlider : MonoBehaviour
{
	float current = 1f;
	public float value { get => current; set => current = Mathf.Clamp(value, 0f, 1f); }
}

public class UIButton : MonoBehaviour { }
