/*
 * Drives the lobby's server settings panel. A host can load defaults from server_settings.ini,
 * edit the sliders and toggles, and send them to NetworkedGameManagerScript, while clients see the
 * same controls locked. On the host, Awake schedules the file load, which fills the controls,
 * picks a win condition and calls ApplySettings. ApplySettings validates the choices, overlays the
 * chosen mode's preset through CheckGamemodeRelatedParameters, then hands off to the network
 * manager. UpdateSettings later copies the synced values back into the controls, locks them for
 * clients, and for the host unlocks only what the current mode leaves free. selectedGamemode
 * indexes winCondsToggles and is shared by the file load, ProceedSelectedGamemode and the preset
 * switch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class MenuCanvasServerSettingsScript : MonoBehaviour
{
	/// <summary>
	/// Hint strings come from the "serversettings" localization table, indexed directly by the id
	/// wired on each control, so an id past the end of the table throws.
	/// </summary>
	public void ShowHint(int id)
	{
		this.hintsText.text = UITextLocScript.GetLocalizationText("serversettings", true)[id];
	}

	/// <summary>
	/// Uses the same table as ShowHint, but writes to the win-condition panel's own hint box.
	/// </summary>
	public void ShowWinCondHint(int id)
	{
		this.WC_hintsText.text = UITextLocScript.GetLocalizationText("serversettings", true)[id];
	}

	public void ToggleWinCondWindow()
	{
		this.winCond_panel.SetActive(!this.winCond_panel.activeInHierarchy);
	}

	/// <summary>
	/// Keeps the last toggle that is on, so when several are on the highest index wins. With none
	/// on, lastOn stays null and IndexOf gives -1 (as long as the list holds no null entry), which
	/// CheckGamemodeRelatedParameters treats as no preset.
	/// </summary>
	public void ProceedSelectedGamemode()
	{
		Toggle lastOn = null;
		foreach (Toggle toggle in this.winCondsToggles)
		{
			if (toggle.isOn)
			{
				lastOn = toggle;
			}
		}
		this.selectedGamemode = this.winCondsToggles.IndexOf(lastOn);
	}

	public void StartGameManually()
	{
		// Only the server may start the game; on a client the click does nothing.
		if (NetworkedGameManagerScript._instance.isServer)
		{
			LobbyNetworkManagerScript._instance.StartGame();
		}
	}

	private void Awake()
	{
		// A later Awake on another instance replaces this static handle.
		MenuCanvasServerSettingsScript.inst = this;
		// In singleplayer no file is read. The load runs 1.5 s later through Invoke by method
		// name, so renaming InvokeServerSettingsFileLoad would stop it from running. The load also
		// returns early when this side is not the server.
		if (!SettingsManagerScript.Singleplayer)
		{
			base.Invoke("InvokeServerSettingsFileLoad", 1.5f);
		}
	}

	/// <summary>
	/// Maps a file value to a toggle state: 0 gives false, 1 gives true, and any other number, such
	/// as 2, picks at random, since Range(0, 2) returns 0 or 1. Text that does not parse leaves
	/// number at 0, so it reads as false, not random.
	/// </summary>
	private bool ReturnSettingsBoolean(string value)
	{
		int number;
		int.TryParse(value, out number);
		if (number == 0)
		{
			return false;
		}
		if (number != 1)
		{
			return UnityEngine.Random.Range(0, 2) == 1;
		}
		return true;
	}

	/// <summary>
	/// Falls back to 0 when str is not a whole number.
	/// </summary>
	private int StringToInt(string str)
	{
		int result;
		int.TryParse(str, out result);
		return result;
	}

	/// <summary>
	/// Reads the file as one setting per line, split on either line ending, and uses fixed line
	/// indexes. Values seem to sit on even lines. A file with fewer than 65 lines throws on an
	/// index, and the settings are then left partly applied.
	/// </summary>
	private void InvokeServerSettingsFileLoad()
	{
		// Only the server reads the file; clients are shown the network manager's values in
		// UpdateSettingsInvoke.
		if (!NetworkedGameManagerScript._instance.isServer)
		{
			return;
		}
		// The file sits directly in Application.dataPath. With no file, the controls keep their
		// scene values and ApplySettings is not called.
		string path = Application.dataPath + "/server_settings.ini";
		StreamReader streamReader;
		if (File.Exists(path))
		{
			streamReader = new StreamReader(path);
		}
		else
		{
			return;
		}
		// StringSplitOptions.None keeps empty lines, so blank lines still count toward the fixed
		// indexes.
		string[] lines = streamReader.ReadToEnd().Split(new string[]
		{
			"\r\n",
			"\n"
		}, StringSplitOptions.None);
		streamReader.Close();
		int number;
		// A value that does not parse becomes 0, and setting a Slider's value clamps it to the
		// slider's range.
		int.TryParse(lines[6], out number);
		this.interval.value = number;
		int.TryParse(lines[8], out number);
		this.restart.value = number;
		int.TryParse(lines[56], out number);
		this.docsAmnt.value = number;
		int.TryParse(lines[54], out number);
		this.forceStart.value = number;
		// Only the interval label is rebuilt directly here.
		this.IntervalSliderChanged();
		// HazardPerk and SessionGame are not read from the file and keep the state they already
		// have.
		this.Recon.isOn = this.ReturnSettingsBoolean(lines[12]);
		this.Force.isOn = this.ReturnSettingsBoolean(lines[10]);
		this.Medic.isOn = this.ReturnSettingsBoolean(lines[14]);
		this.SpecOp.isOn = this.ReturnSettingsBoolean(lines[16]);
		this.CatPerk.isOn = this.ReturnSettingsBoolean(lines[18]);
		this.DogPerk.isOn = this.ReturnSettingsBoolean(lines[20]);
		this.HarePerk.isOn = this.ReturnSettingsBoolean(lines[22]);
		this.FoxPerk.isOn = this.ReturnSettingsBoolean(lines[24]);
		this.MousePerk.isOn = this.ReturnSettingsBoolean(lines[26]);
		this.RaccoonPerk.isOn = this.ReturnSettingsBoolean(lines[28]);
		this.FriendlyFire.isOn = this.ReturnSettingsBoolean(lines[32]);
		this.BotMonsters.isOn = this.ReturnSettingsBoolean(lines[60]);
		this.RandomClass.isOn = this.ReturnSettingsBoolean(lines[34]);
		this.RandomCharacter.isOn = this.ReturnSettingsBoolean(lines[36]);
		this.RandomItems.isOn = this.ReturnSettingsBoolean(lines[40]);
		this.RandomSpawns.isOn = this.ReturnSettingsBoolean(lines[38]);
		this.VoiceChat.isOn = this.ReturnSettingsBoolean(lines[62]);
		this.Gamemods.isOn = this.ReturnSettingsBoolean(lines[64]);
		this.PlayerInfection.isOn = this.ReturnSettingsBoolean(lines[42]);
		this.SelfRevivals.isOn = this.ReturnSettingsBoolean(lines[44]);
		this.Deployments.isOn = this.ReturnSettingsBoolean(lines[46]);
		// A seed of exactly "0" is replaced by a random one from 0 to 999,999,998. Any other text,
		// even non-numeric text, is copied as is.
		this.mapSeed.text = ((lines[50] == "0") ? UnityEngine.Random.Range(0, 999999999).ToString() : lines[50]);
		this.mapSize.value = this.StringToInt(lines[48]);
		this.messageOfTheDay.text = lines[52];
		// All win-condition toggles are cleared first, so only the one from the file ends up on.
		foreach (Toggle toggle in this.winCondsToggles)
		{
			toggle.isOn = false;
		}
		// The -1 start is overwritten by TryParse, which stores 0 on failure, so unreadable text
		// selects index 0. A 10 picks one of indexes 0 to 4 at random, and any other value outside
		// the list throws at the indexer.
		int gamemode = -1;
		int.TryParse(lines[58], out gamemode);
		gamemode = ((gamemode == 10) ? UnityEngine.Random.Range(0, 5) : gamemode);
		this.winCondsToggles[gamemode].isOn = true;
		this.selectedGamemode = gamemode;
		// Validates and sends the loaded settings, just as the apply button does.
		this.ApplySettings();
	}

	/// <summary>
	/// Sets every settings control at once. The win-condition toggles and the apply button are not
	/// included.
	/// </summary>
	private void ClientToggleSettings(bool state)
	{
		this.interval.interactable = state;
		this.restart.interactable = state;
		this.docsAmnt.interactable = state;
		this.forceStart.interactable = state;
		this.Recon.interactable = state;
		this.Force.interactable = state;
		this.Medic.interactable = state;
		this.SpecOp.interactable = state;
		this.HazardPerk.interactable = state;
		this.CatPerk.interactable = state;
		this.DogPerk.interactable = state;
		this.HarePerk.interactable = state;
		this.FoxPerk.interactable = state;
		this.MousePerk.interactable = state;
		this.RaccoonPerk.interactable = state;
		this.FriendlyFire.interactable = state;
		this.BotMonsters.interactable = state;
		this.RandomClass.interactable = state;
		this.RandomCharacter.interactable = state;
		this.RandomItems.interactable = state;
		this.RandomSpawns.interactable = state;
		this.VoiceChat.interactable = state;
		this.Gamemods.interactable = state;
		this.PlayerInfection.interactable = state;
		this.SelfRevivals.interactable = state;
		this.Deployments.interactable = state;
		this.SessionGame.interactable = state;
		this.mapSeed.interactable = state;
		this.mapSize.interactable = state;
		this.messageOfTheDay.interactable = state;
	}

	public void ToggleServerSettings()
	{
		// The apply button's visibility is reset on every toggle, whether the menu opens or
		// closes, and it is shown only on the server.
		this.serverSettingsMenu.SetActive(!this.serverSettingsMenu.activeInHierarchy);
		if (NetworkedGameManagerScript._instance.isServer)
		{
			this.applyButton.SetActive(true);
			return;
		}
		this.applyButton.SetActive(false);
	}

	/// <summary>
	/// Validation order matters: each failed check posts its alert and stops the apply. The mode
	/// presets are applied on top of the user's choices before the last check, so that it sees what
	/// the network manager then applies.
	/// </summary>
	public void ApplySettings()
	{
		if (!this.Recon.isOn && !this.Force.isOn && !this.Medic.isOn && !this.SpecOp.isOn)
		{
			// Alerts go to the GameCanvasScript on this same GameObject.
			base.GetComponent<GameCanvasScript>().alertText.text = "At least one class should be available to start the game.";
			return;
		}
		if (!this.HazardPerk.isOn && !this.CatPerk.isOn && !this.DogPerk.isOn && !this.HarePerk.isOn && !this.FoxPerk.isOn && !this.MousePerk.isOn && !this.RaccoonPerk.isOn)
		{
			base.GetComponent<GameCanvasScript>().alertText.text = "At least one character should be available to start the game.";
			return;
		}
		// The mode preset comes first, so all three random options together are refused even where
		// the preset turns RandomSpawns on.
		this.CheckGamemodeRelatedParameters();
		if (this.RandomCharacter.isOn && this.RandomClass.isOn && this.RandomSpawns.isOn)
		{
			base.GetComponent<GameCanvasScript>().alertText.text = "Random spawns won't work with both random classes and characters turned on.";
			return;
		}
		NetworkedGameManagerScript._instance.ApplySettings();
	}

	/// <summary>
	/// Forces the toggles that a win condition requires. The DocumentFetchPlus case also resets
	/// almost everything, including 18 documents and a map size of 60. Indexes must stay in step
	/// with the order of winCondsToggles.
	/// </summary>
	private void CheckGamemodeRelatedParameters()
	{
		switch (this.selectedGamemode)
		{
		case (int)NetworkedGameManagerScript.GameMode.DocumentFetch:
			this.BotMonsters.isOn = true;
			return;
		case (int)NetworkedGameManagerScript.GameMode.DocumentFetchPlus:
			this.docsAmnt.value = 18f;
			this.Recon.isOn = true;
			this.Force.isOn = true;
			this.Medic.isOn = true;
			this.SpecOp.isOn = true;
			this.HazardPerk.isOn = true;
			this.CatPerk.isOn = true;
			this.DogPerk.isOn = true;
			this.HarePerk.isOn = true;
			this.FoxPerk.isOn = true;
			this.MousePerk.isOn = true;
			this.RaccoonPerk.isOn = true;
			this.FriendlyFire.isOn = true;
			this.BotMonsters.isOn = true;
			this.RandomClass.isOn = false;
			this.RandomCharacter.isOn = false;
			this.RandomItems.isOn = false;
			this.RandomSpawns.isOn = false;
			this.VoiceChat.isOn = true;
			this.Gamemods.isOn = false;
			this.PlayerInfection.isOn = false;
			this.SelfRevivals.isOn = true;
			this.Deployments.isOn = false;
			this.mapSize.value = 60f;
			return;
		case (int)NetworkedGameManagerScript.GameMode.LastStand:
			this.FriendlyFire.isOn = true;
			this.RandomSpawns.isOn = true;
			return;
		case (int)NetworkedGameManagerScript.GameMode.DemoSquad:
			this.SelfRevivals.isOn = false;
			this.Deployments.isOn = false;
			return;
		case (int)NetworkedGameManagerScript.GameMode.Hardcore:
			this.HazardPerk.isOn = true;
			this.CatPerk.isOn = true;
			this.DogPerk.isOn = true;
			this.HarePerk.isOn = true;
			this.FoxPerk.isOn = true;
			this.MousePerk.isOn = true;
			this.RaccoonPerk.isOn = true;
			this.FriendlyFire.isOn = true;
			this.BotMonsters.isOn = true;
			this.RandomClass.isOn = true;
			this.RandomCharacter.isOn = false;
			this.RandomItems.isOn = true;
			this.RandomSpawns.isOn = true;
			this.SelfRevivals.isOn = false;
			return;
		default:
			return;
		}
	}

	public void IntervalSliderChanged()
	{
		// Shows seconds as mm:ss. seconds / 60 is integer division, so the Floor changes nothing.
		// For 125, minutes are 2 and seconds are 5, giving "02:05".
		int seconds = (int)this.interval.value;
		string minutesText = Mathf.Floor((float)(seconds / 60)).ToString("00");
		string secondsText = (seconds % 60).ToString("00");
		this.cureInterval.text = minutesText + ":" + secondsText;
	}

	public void RestartSliderChanged()
	{
		// Values up to 14 show OFF. Above that, minutes use one-digit format: 75 gives "1:15" and
		// 600 gives "10:00".
		if (this.restart.value <= 14f)
		{
			this.restartInterval.text = "OFF";
			return;
		}
		int seconds = (int)this.restart.value;
		string minutesText = Mathf.Floor((float)(seconds / 60)).ToString("0");
		string secondsText = (seconds % 60).ToString("00");
		this.restartInterval.text = minutesText + ":" + secondsText;
	}

	public void DocumentAmountChanged()
	{
		// Zero or less shows RND. Otherwise the label is two more than the slider, so 18 shows
		// "20".
		if (this.docsAmnt.value <= 0f)
		{
			this.docsAmntInterval.text = "RND";
			return;
		}
		this.docsAmntInterval.text = (this.docsAmnt.value + 2f).ToString();
	}

	public void ForceStartSliderChanged()
	{
		// Values up to 29 show OFF; 90 gives "1:30".
		if (this.forceStart.value <= 29f)
		{
			this.forceStartInterval.text = "OFF";
			return;
		}
		int seconds = (int)this.forceStart.value;
		string minutesText = Mathf.Floor((float)(seconds / 60)).ToString("0");
		string secondsText = (seconds % 60).ToString("00");
		this.forceStartInterval.text = minutesText + ":" + secondsText;
	}

	public void MapSizeSliderChanged()
	{
		// Buckets by lower bound, checked from the largest. For example, 60 is below 64 but at
		// least 32, so it takes entry 19. Entries 17 to 21 of the table supply the five names.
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
		// The label is the bucket name followed, in parentheses, by the raw slider value and entry
		// 22 of the table.
		this.mapSizeText.text = string.Format("{0}({1} {2})", sizeName, this.mapSize.value, UITextLocScript.GetLocalizationText("serversettings", true)[22]);
	}

	public void UpdateSettings()
	{
		// Reads the synced values one second later through Invoke by method name.
		base.Invoke("UpdateSettingsInvoke", 1f);
	}

	public void UpdateSettingsInvoke()
	{
		// Every control is overwritten from the network manager, including on the host.
		this.interval.value = NetworkedGameManagerScript._instance.InfectionInterval;
		this.restart.value = NetworkedGameManagerScript._instance.RestartInterval;
		this.docsAmnt.value = NetworkedGameManagerScript._instance.DocsAmount;
		this.forceStart.value = NetworkedGameManagerScript._instance.ForceStartInterval;
		this.IntervalSliderChanged();
		this.Recon.isOn = NetworkedGameManagerScript._instance.ClassInfo[0];
		this.Force.isOn = NetworkedGameManagerScript._instance.ClassInfo[1];
		this.Medic.isOn = NetworkedGameManagerScript._instance.ClassInfo[2];
		this.SpecOp.isOn = NetworkedGameManagerScript._instance.ClassInfo[3];
		// PerkInfo holds Cat through Raccoon as entries 0 to 5 and HazardPerk as entry 6, which
		// differs from the order of the controls.
		this.HazardPerk.isOn = NetworkedGameManagerScript._instance.PerkInfo[6];
		this.CatPerk.isOn = NetworkedGameManagerScript._instance.PerkInfo[0];
		this.DogPerk.isOn = NetworkedGameManagerScript._instance.PerkInfo[1];
		this.HarePerk.isOn = NetworkedGameManagerScript._instance.PerkInfo[2];
		this.FoxPerk.isOn = NetworkedGameManagerScript._instance.PerkInfo[3];
		this.MousePerk.isOn = NetworkedGameManagerScript._instance.PerkInfo[4];
		this.RaccoonPerk.isOn = NetworkedGameManagerScript._instance.PerkInfo[5];
		this.FriendlyFire.isOn = NetworkedGameManagerScript._instance.FriendlyFire;
		this.BotMonsters.isOn = NetworkedGameManagerScript._instance.BotMonsters;
		this.RandomClass.isOn = NetworkedGameManagerScript._instance.RandomClass;
		this.RandomCharacter.isOn = NetworkedGameManagerScript._instance.RandomChar;
		this.RandomItems.isOn = NetworkedGameManagerScript._instance.RandomItems;
		this.RandomSpawns.isOn = NetworkedGameManagerScript._instance.RandomSpawns;
		this.VoiceChat.isOn = NetworkedGameManagerScript._instance.VoiceChat;
		this.Gamemods.isOn = NetworkedGameManagerScript._instance.GameModificators;
		this.PlayerInfection.isOn = NetworkedGameManagerScript._instance.PlayerInfection;
		this.SelfRevivals.isOn = NetworkedGameManagerScript._instance.SelfRevivals;
		this.Deployments.isOn = NetworkedGameManagerScript._instance.Deployments;
		this.SessionGame.isOn = NetworkedGameManagerScript._instance.SessionGame;
		// The seed is shown as the number the network manager holds, so a seed picked at random
		// during the load appears here.
		this.mapSeed.text = NetworkedGameManagerScript._instance.RandomGenerationSeed.ToString();
		this.mapSize.value = NetworkedGameManagerScript._instance.MapSize;
		this.messageOfTheDay.text = NetworkedGameManagerScript._instance.MessageOfTheDay;
		// Only clients are locked here. The mode update below unlocks controls for the host alone.
		if (!NetworkedGameManagerScript._instance.isServer)
		{
			this.ClientToggleSettings(false);
		}
		// The manual start button is offered only on the server, matching the check in
		// StartGameManually.
		this.manualStartButton.SetActive(NetworkedGameManagerScript._instance.isServer);
		this.ButtonsInteractableGamemodeUpdate();
	}

	/// <summary>
	/// On the host, each mode first sets every control on or off, then locks or unlocks the ones its
	/// preset decides. The settings it locks match those forced in CheckGamemodeRelatedParameters.
	/// </summary>
	private void ButtonsInteractableGamemodeUpdate()
	{
		if (!NetworkedGameManagerScript._instance.isServer)
		{
			return;
		}
		// Uses currentGameMode from the network manager, not selectedGamemode, so the locks follow
		// the applied mode.
		switch (NetworkedGameManagerScript._instance.currentGameMode)
		{
		case NetworkedGameManagerScript.GameMode.DocumentFetch:
			this.ClientToggleSettings(true);
			this.BotMonsters.interactable = false;
			return;
		case NetworkedGameManagerScript.GameMode.DocumentFetchPlus:
			this.ClientToggleSettings(false);
			this.interval.interactable = true;
			this.restart.interactable = true;
			this.forceStart.interactable = true;
			this.mapSeed.interactable = true;
			this.messageOfTheDay.interactable = true;
			return;
		case NetworkedGameManagerScript.GameMode.LastStand:
			this.ClientToggleSettings(true);
			this.FriendlyFire.interactable = false;
			this.RandomSpawns.interactable = false;
			return;
		case NetworkedGameManagerScript.GameMode.DemoSquad:
			this.ClientToggleSettings(true);
			this.SelfRevivals.interactable = false;
			this.Deployments.interactable = false;
			return;
		case NetworkedGameManagerScript.GameMode.Hardcore:
			this.ClientToggleSettings(true);
			this.HazardPerk.interactable = false;
			this.CatPerk.interactable = false;
			this.DogPerk.interactable = false;
			this.HarePerk.interactable = false;
			this.FoxPerk.interactable = false;
			this.MousePerk.interactable = false;
			this.RaccoonPerk.interactable = false;
			this.FriendlyFire.interactable = false;
			this.BotMonsters.interactable = false;
			this.RandomClass.interactable = false;
			this.RandomCharacter.interactable = false;
			this.RandomItems.interactable = false;
			this.RandomSpawns.interactable = false;
			this.SelfRevivals.interactable = false;
			return;
		default:
			return;
		}
	}

	public static MenuCanvasServerSettingsScript inst;

	[SerializeField]
	private GameObject serverSettingsMenu;

	[SerializeField]
	private GameObject adminServerSettingsPanel;

	[SerializeField]
	private Text cureInterval;

	[SerializeField]
	private Text restartInterval;

	[SerializeField]
	private Text serverSettingsText;

	[SerializeField]
	private Text mapSizeText;

	[SerializeField]
	private Text docsAmntInterval;

	[SerializeField]
	private Text forceStartInterval;

	[SerializeField]
	private Text hintsText;

	public Text motd;

	[SerializeField]
	private GameObject applyButton;

	[SerializeField]
	private GameObject manualStartButton;

	public InputField mapSeed;

	public InputField messageOfTheDay;

	/// <summary>
	/// Seconds, shown as mm:ss by IntervalSliderChanged.
	/// </summary>
	public Slider interval;

	/// <summary>
	/// Seconds; 14 or less shows OFF in the label.
	/// </summary>
	public Slider restart;

	/// <summary>
	/// Shown in five size buckets by MapSizeSliderChanged.
	/// </summary>
	public Slider mapSize;

	/// <summary>
	/// The label shows the value plus 2; 0 or less shows RND.
	/// </summary>
	public Slider docsAmnt;

	/// <summary>
	/// Seconds; 29 or less shows OFF in the label.
	/// </summary>
	public Slider forceStart;

	public Toggle Recon;

	public Toggle Force;

	public Toggle Medic;

	public Toggle SpecOp;

	public Toggle HazardPerk;

	public Toggle CatPerk;

	public Toggle DogPerk;

	public Toggle HarePerk;

	public Toggle FoxPerk;

	public Toggle MousePerk;

	public Toggle RaccoonPerk;

	public Toggle FriendlyFire;

	public Toggle BotMonsters;

	public Toggle RandomClass;

	public Toggle RandomCharacter;

	public Toggle RandomItems;

	public Toggle RandomSpawns;

	public Toggle VoiceChat;

	public Toggle Gamemods;

	public Toggle PlayerInfection;

	public Toggle SelfRevivals;

	public Toggle Deployments;

	public Toggle SessionGame;

	[SerializeField]
	private GameObject winCond_panel;

	[SerializeField]
	private Text WC_hintsText;

	[SerializeField]
	private ToggleGroup WC_tg;

	/// <summary>
	/// Index into winCondsToggles, or -1 when no toggle is on. CheckGamemodeRelatedParameters reads
	/// it as a GameMode value.
	/// </summary>
	public int selectedGamemode;

	/// <summary>
	/// List order defines mode indexes: position i is the mode with value i, as the file load,
	/// ProceedSelectedGamemode and CheckGamemodeRelatedParameters all assume.
	/// </summary>
	public List<Toggle> winCondsToggles = new List<Toggle>();
}
