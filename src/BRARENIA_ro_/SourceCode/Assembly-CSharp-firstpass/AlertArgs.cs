/*
 * Holds the settings for one alert popup: its type, texts, optional icon, prices and text
 * alignment.
 */
using UnityEngine;

public class AlertArgs
{
	public AlertPanelType Type;

	public string Title;

	public string ContentText;

	public Texture2D Texture;

	public string PriceStr;

	public string OriginalPriceStr;

	public TextAnchor TextAnchor = TextAnchor.MiddleCenter;
}
