/*
 * Tracks which of three HUD modes is active, swaps the buy and forge button sprites to match, and
 * broadcasts each change as GENERATOR_MODE_UPDATED.
 */
using UnityEngine;
using UnityEngine.UI;

public class GeneratorModeHUD : MonoBehaviour
{
	public const int MODE_GENERATOR = 1;
	public const int MODE_BUY = 2;
	public const int MODE_FORGE = 3;
	
	[SerializeField]
	private Image buyModeButton;
	
	[SerializeField]
	private Image forgeModeButton;
	
	[SerializeField]
	private Sprite buttonOn;
	
	[SerializeField]
	private Sprite buttonOff;
	
	private int mode;
	
	private void SetMode(int mode)
	{
		this.mode = mode;
		buyModeButton.sprite = mode == MODE_BUY ? buttonOn : buttonOff;
		forgeModeButton.sprite = mode == MODE_FORGE ? buttonOn : buttonOff;
		
		Messenger<int>.Broadcast("GENERATOR_MODE_UPDATED", mode);
	}
	
	/// <summary>
	/// Tapping the active buy or forge mode again falls back to generator mode, which shows both
	/// buttons off.
	/// </summary>
	private void ToggleMode(int mode)
	{
		if (this.mode == mode)
		{
			SetMode(MODE_GENERATOR);
		}
		else
		{
			SetMode(mode);
		}
	}
	public void OnTapGeneratorMode()
	{
		SetMode(MODE_GENERATOR);
	}
	
	public void OnTapBuyMode()
	{
		ToggleMode(MODE_BUY);
	}
	
	public void OnTapForgeMode()
	{
		ToggleMode(MODE_FORGE);
	}
}
