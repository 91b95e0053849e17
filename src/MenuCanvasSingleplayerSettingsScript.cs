/*
 * Backs the singleplayer setup screen, a reduced copy of the server panel with map size, document
 * count, four toggles and the win-condition list. StartSinglePlayer copies these into static
 * SettingsManagerScript fields and starts a host. The Singleplayer flag set there is the one
 * MenuCanvasServerSettingsScript.Awake checks before scheduling its file load.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuCanvasSingleplayerSettingsScript : MonoBehaviour
{
	public void ShowHint(int id)
	{
		this.hintsText.text = UITextLocScript.GetLocalizationText("serversettings", true)[id];
	}

	public void ShowWinCondHint(int id)
	{
		this.WC_hintsText.text = UITextLocScript.GetLocalizationText("serversettings", true)[id];
	}

	public void ToggleWinCondWindow()
	{
		this.winCond_panel.SetActive(!this.winCond_panel.activeInHierarchy);
	}

	private void Awake()
	{
		MenuCanvasSingleplayerSettingsScript.inst = this;
	}

	/// <summary>
	/// Locks these six controls; nothing in this class turns them back on.
	/// </summary>
	private void ClientToggleOffSettings()
	{
		this.docsAmnt.interactable = false;
		this.RandomItems.interactable = false;
		this.RandomSpawns.interactable = false;
		this.Gamemods.interactable = false;
		this.SelfRevivals.interactable = false;
		this.mapSize.interactable = false;
	}

	/// <summary>
	/// Forwards straight to the network manager, without the class, character or random-option
	/// checks the server panel runs.
	/// </summary>
	public void ApplySettings()
	{
		NetworkedGameManagerScript._instance.ApplySettings();
	}

	public void StartSinglePlayer()
	{
		// The flag and all SP_ values are set before StartHost, so they are in place when the host
		// begins.
		SettingsManagerScript.Singleplayer = true;
		SettingsManagerScript.SP_revivals = this.SelfRevivals.isOn;
		SettingsManagerScript.SP_randItems = this.RandomItems.isOn;
		SettingsManagerScript.SP_randSpawns = this.RandomSpawns.isOn;
		SettingsManagerScript.SP_gamemods = this.Gamemods.isOn;
		SettingsManagerScript.SP_mapSize = (int)this.mapSize.value;
		// The last toggle that is on gives the mode, or -1 if none is, following the same rule as
		// ProceedSelectedGamemode.
		SettingsManagerScript.SP_gamemode = this.winCondsToggles.FindLastIndex(toggle => toggle.isOn);
		// Stores the raw slider value, not the value plus 2 shown in the label.
		SettingsManagerScript.SP_docsAmount = (int)this.docsAmnt.value;
		LobbyNetworkManagerScript._instance.StartHost();
	}

	public void DocumentAmountChanged()
	{
		// 0 or less shows RND; otherwise, for example, 18 shows "20".
		if (this.docsAmnt.value <= 0f)
		{
			this.docsAmntInterval.text = "RND";
			return;
		}
		this.docsAmntInterval.text = (this.docsAmnt.value + 2f).ToString();
	}

	public void MapSizeSliderChanged()
	{
		string sizeName;
		if (this.mapSize.value >= 128f)
		{
			sizeName = UITextLocScript.GetLocalizationText("serversettings", true)[21];
		}
		else if (this.mapSize.value >= 64f)
		{
			sizeName = UITextLocScript.GetLocalizationText("serversettings", true)[20];
		}
		else if (this.mapSize.value >= 32f)
		{
			sizeName = UITextLocScript.GetLocalizationText("serversettings", true)[19];
		}
		else if (this.mapSize.value >= 16f)
		{
			sizeName = UITextLocScript.GetLocalizationText("serversettings", true)[18];
		}
		else
		{
			sizeName = UITextLocScript.GetLocalizationText("serversettings", true)[17];
		}
		this.mapSizeText.text = string.Format("{0}({1} {2})", sizeName, this.mapSize.value, UITextLocScript.GetLocalizationText("serversettings", true)[22]);
	}

	public static MenuCanvasSingleplayerSettingsScript inst;

	[SerializeField]
	private Text mapSizeText;

	[SerializeField]
	private Text docsAmntInterval;

	[SerializeField]
	private Text hintsText;

	public Slider mapSize;

	public Slider docsAmnt;

	public Toggle RandomItems;

	public Toggle RandomSpawns;

	public Toggle Gamemods;

	public Toggle SelfRevivals;

	[SerializeField]
	private GameObject winCond_panel;

	[SerializeField]
	private Text WC_hintsText;

	public List<Toggle> winCondsToggles = new List<Toggle>();
}
