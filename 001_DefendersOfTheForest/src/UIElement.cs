/*
 * Pairs a screen rectangle with a label or a texture and draws it as an IMGUI button.
 */
using UnityEngine;

public class UIElement 
{
	public Rect Area;
	public string text;
	public Texture2D texture;
	
	public UIElement(Rect sArea, string sText)
	{
		Area = sArea;
		text = sText;
	}
	
	public UIElement(Rect sArea, Texture2D sTexture)
	{
		Area = sArea;
		texture = sTexture;
	}
	
	public bool Show()
	{
		// A non-empty text wins; otherwise the texture is drawn. The result is true on the frame
		// the button is clicked.
		if(!string.IsNullOrEmpty(text))
			return GUI.Button(Area , text);
		else
			return GUI.Button(Area , texture);	
	}
}
