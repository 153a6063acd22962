// Stand-in for the NGUI user-interface plug-in: the widgets and the colour tween that the game's
// scripts use (UILabel, UISprite, UISlider, UIScrollView, UIScrollBar, TweenColor).
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
	public Color gradientBottom = Color.white;
}

public class UISprite : MonoBehaviour
{
	public enum FillDirection { Horizontal, Radial360 }
	public int width = 100;
	public int height = 100;
	public string spriteName = "";
	public FillDirection fillDirection = FillDirection.Horizontal;
}

/// <summary>The value stays within 0..1 and, with more than one step, on the nearest step.</summary>
public class UISlider : MonoBehaviour
{
	public int numberOfSteps = 0;
	float m_value = 1f;

	public float sliderValue
	{
		get { return m_value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (numberOfSteps > 1)
				v = (float)System.Math.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			m_value = v;
		}
	}
}

public class UIScrollView : MonoBehaviour { }

public class UIScrollBar : MonoBehaviour { }

/// <summary>The colour tween: nothing is drawn here, so playing it changes nothing that can be seen.</summary>
public class TweenColor : MonoBehaviour
{
	public void Play(bool forward) { }
}
