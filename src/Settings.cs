/*
 * Holds the game's user options as one persistent singleton: audio toggles, mouse sensitivities,
 * screen shake, a debug flag and an info level. When saveSettings is on, OnFirstLoadOrSwitch reads
 * stored values from PlayerPrefs and uses the current field values as defaults. The setters of
 * these stored options write each new value back, and the audio and info-level setters also raise
 * change events. Update turns keyboard hotkeys into setter calls and sets a short message, which
 * OnGUI draws at screen center until infoCountdown runs out.
 */
using System;
using UnityEngine;

public class Settings : PersistentSingletonMonoBehaviour<Settings>
{
	private const string KeyMusic = "Music";
	private const string KeySfx = "Sfx";
	private const string KeyMouseWheelSensitivity = "MouseWheelSensitivity";
	private const string KeyMouseSensitivityWhenLocked = "MouseSensitivityWhenLocked";
	private const string KeyMouseSensitivityWhenLockedSet = "MouseSensitivityWhenLockedSet";
	private const string KeyScreenShakeIntensity = "ScreenShakeIntensity";
	private const string KeyShowDebugData = "ShowDebugData";
	private const string KeyInfoLevel = "InfoLevel";

	#region Editor data

	[SerializeField] private float infoFontSize;
	[SerializeField] private float infoDisplayTime;
	[SerializeField] private bool saveSettings;
	[SerializeField] private bool boothMode;
	[SerializeField] private bool internetActiveMode = true;

	#endregion

	public event Action<bool> EventMusicChanged;
	public event Action<bool> EventSfxChanged;
	public event Action EventInfoLevelChanged;

	[SerializeField] private bool _music;
	[SerializeField] private bool _sfx;
	[SerializeField] private float _screenShakeIntensity = 1.0f;
	[SerializeField] private int _mouseWheelSensitivity = 3;
	[SerializeField] private int _mouseSensitivityWhenLocked = 10;
	private bool _mouseSensitivityWhenLockedSet;
	[SerializeField] private bool _showDebugData;
	[SerializeField] private int _infoLevel;
	private VisualSettings visualSettings;
	private string infoMessage;
	private Countdown infoCountdown;


	public bool ShowMouseSpeedChangedInfoMessage { get; set; }

	public bool BoothMode { get { return boothMode; } set { boothMode = value; } }
	public bool InternetActiveMode { get { return internetActiveMode; } set { internetActiveMode = value; } }

	protected override void OnFirstLoad()
	{
		// infoDisplayTime is passed in once here, so the countdown length is fixed at first load.
		infoCountdown = new Countdown(infoDisplayTime);
		ShowMouseSpeedChangedInfoMessage = true;
		InternetActiveMode = true;
	}

	protected override void OnFirstLoadOrSwitch()
	{
		visualSettings = SingletonMonoBehaviour<VisualSettings>.Instance;
		// Fields are assigned directly, not through the setters, so loading raises no change
		// events and skips the minimum-of-1 clamp on the sensitivities. Each getter returns the
		// inspector value, and that value is the default for a key that was never stored. The
		// setters write PlayerPrefs whether or not saveSettings is on; the flag only controls
		// reading the values back.
		if (saveSettings)
		{
			_music = UnityHelper.PlayerPrefsGetBool(KeyMusic, Music);
			_sfx = UnityHelper.PlayerPrefsGetBool(KeySfx, Sfx);
			_mouseWheelSensitivity = PlayerPrefs.GetInt(KeyMouseWheelSensitivity, MouseWheelSensitivity);
			_mouseSensitivityWhenLocked = PlayerPrefs.GetInt(KeyMouseSensitivityWhenLocked, MouseSensitivityWhenLocked);
			_mouseSensitivityWhenLockedSet = UnityHelper.PlayerPrefsGetBool(KeyMouseSensitivityWhenLockedSet, MouseSensitivityWhenLockedSet);
			_screenShakeIntensity = PlayerPrefs.GetFloat(KeyScreenShakeIntensity, ScreenShakeIntensity);
			_showDebugData = UnityHelper.PlayerPrefsGetBool(KeyShowDebugData, ShowDebugData);
			_infoLevel = PlayerPrefs.GetInt(KeyInfoLevel, InfoLevel);
		}
	}

	private void Update()
	{
		// Booth mode turns off every hotkey in this block; the mouse-speed keys below still work
		// in windowed mode.
		if (!BoothMode)
		{
			if (Input.GetKeyDown(KeyCode.M))
			{
				Music = !Music;
				SetInfoMessage("Music: " + (Music ? "On" : "Off"));
			}
			if (Input.GetKeyDown(KeyCode.N))
			{
				Sfx = !Sfx;
				SetInfoMessage("Sound Effects: " + (Sfx ? "On" : "Off"));
			}
			if (Input.GetKeyDown(KeyCode.S))
			{
				// This flips between 1 and 0 only when the value is 0 or 1. For example, 0.3
				// becomes 0.7 and then shows as "Off". The setter saves it, as the other hotkeys do.
				ScreenShakeIntensity = 1.0f - ScreenShakeIntensity;
				SetInfoMessage("Screen Shake: " + (_screenShakeIntensity == 1.0f ? "On" : "Off"));
			}
			if (Input.GetKeyDown(KeyCode.F))
			{
				Screen.fullScreen = !Screen.fullScreen;
			}
			if (Input.GetKeyDown(KeyCode.I))
			{
				InfoLevel--;
				if (InfoLevel < -3) { InfoLevel = 0; }
				string additionalText = "Info Level: " + InfoLevel + ":\n";
				switch (_infoLevel)
				{
					case 0:
						additionalText += "Show all";
						break;
					case -1:
						additionalText += "No helpers";
						break;
					case -2:
						additionalText += "No helpers / score display";
						break;
					case -3:
						additionalText += "No helpers / score display + addition";
						break;
				}
				SetInfoMessage(additionalText);
			}
			if (Input.GetKeyDown(KeyCode.F5) && Input.GetKey(KeyCode.LeftShift))
			{
				ShowDebugData = !ShowDebugData;
			}
		}

		// Plus and minus work only when not fullscreen. The setter clamps at 1, so pressing minus
		// at 1 leaves the value unchanged and writes nothing.
		if (!Screen.fullScreen)
		{
			if (Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus))
			{
				MouseSensitivityWhenLocked++;
				// The mouse speed menu shows the speed itself and turns the message off.
				if (ShowMouseSpeedChangedInfoMessage) { SetInfoMessage("Mouse Speed: " + MouseSensitivityWhenLocked + "\n(Only when not in Fullscreen)"); }
			}
			if (Input.GetKeyDown(KeyCode.KeypadMinus) || Input.GetKeyDown(KeyCode.Minus))
			{
				MouseSensitivityWhenLocked--;
				if (ShowMouseSpeedChangedInfoMessage) { SetInfoMessage("Mouse Speed: " + MouseSensitivityWhenLocked + "\n(Only when not in Fullscreen)"); }
			}
		}

		// The message is cleared once infoCountdown.Update() returns true. SetInfoMessage resets
		// the countdown, so a message that replaces an older one gets the full display time.
		if (infoMessage != null)
		{
			if (infoCountdown.Update())
			{
				infoMessage = null;
			}
		}
	}

	private void OnGUI()
	{
		if (infoMessage != null)
		{
			// visualSettings is fetched in OnFirstLoadOrSwitch, which must have run before a
			// message is drawn.
			UnityHelper.SetFont(visualSettings.FontDefault, infoFontSize);
			UnityHelper.ShowText(infoMessage, new Vector2(Screen.width / 2.0f, Screen.height / 2.0f), UnityHelper.AnchorCenter, Color.white, TextAlignment.Center, false, false);
		}
	}

	private void SetInfoMessage(string message)
	{
		infoMessage = message;
		infoCountdown.Reset();
	}

	public bool Music
	{
		get { return _music; }
		set
		{
			// The early return means an equal assignment neither writes PlayerPrefs nor raises
			// EventMusicChanged; listeners receive the new value. Sfx follows the same pattern.
			if (_music == value) { return; }
			_music = value;
			UnityHelper.PlayerPrefsSetBool(KeyMusic, Music);
			if (EventMusicChanged != null) { EventMusicChanged(_music); }
		}
	}

	public bool Sfx
	{
		get { return _sfx; }
		set
		{
			if (_sfx == value) { return; }
			_sfx = value;
			UnityHelper.PlayerPrefsSetBool(KeySfx, Sfx);
			if (EventSfxChanged != null) { EventSfxChanged(_sfx); }
		}
	}

	public int MouseWheelSensitivity
	{
		get
		{
			return _mouseWheelSensitivity;
		}
		set
		{
			// Values below 1 are raised to 1 before the equality check, so setting 0 or -5 stores
			// 1.
			value = Mathf.Max(1, value);
			if (_mouseWheelSensitivity == value) { return; }
			_mouseWheelSensitivity = value;
			PlayerPrefs.SetInt(KeyMouseWheelSensitivity, _mouseWheelSensitivity);
		}
	}

	public int MouseSensitivityWhenLocked
	{
		get
		{
			return _mouseSensitivityWhenLocked;
		}
		set
		{
			value = Mathf.Max(1, value);
			if (_mouseSensitivityWhenLocked == value) { return; }
			_mouseSensitivityWhenLocked = value;
			PlayerPrefs.SetInt(KeyMouseSensitivityWhenLocked, _mouseSensitivityWhenLocked);
		}
	}

	public bool MouseSensitivityWhenLockedSet
	{
		get
		{
			return _mouseSensitivityWhenLockedSet;
		}
		set
		{
			if (_mouseSensitivityWhenLockedSet == value) { return; }
			_mouseSensitivityWhenLockedSet = value;
			UnityHelper.PlayerPrefsSetBool(KeyMouseSensitivityWhenLockedSet, _mouseSensitivityWhenLockedSet);
		}
	}

	public float ScreenShakeIntensity
	{
		get
		{
			return _screenShakeIntensity;
		}
		set
		{
			if (_screenShakeIntensity == value) { return; }
			_screenShakeIntensity = value;
			PlayerPrefs.SetFloat(KeyScreenShakeIntensity, _screenShakeIntensity);
		}
	}

	public bool ShowDebugData
	{
		get { return _showDebugData; }
		set
		{
			if (_showDebugData == value) { return; }
			_showDebugData = value;
			UnityHelper.PlayerPrefsSetBool(KeyShowDebugData, _showDebugData);
		}
	}

	public int InfoLevel
	{
		get { return _infoLevel; }
		set
		{
			if (_infoLevel == value) { return; }
			_infoLevel = value;
			PlayerPrefs.SetInt(KeyInfoLevel, _infoLevel);
			if (EventInfoLevelChanged != null) { EventInfoLevelChanged(); }
		}
	}

	/// <summary>
	/// The info level hides features in steps. At 0 all are shown. At -1 helpers and introduction
	/// help are hidden, at -2 the score display is hidden as well, and at -3 the score addition
	/// too. Any level below -3 hides all four.
	/// </summary>
	public bool InfoLevelShowHelpers
	{
		get { return InfoLevel > -1; }
	}

	public bool InfoLevelShowIntroductionHelp
	{
		get { return InfoLevel > -1; }
	}

	public bool InfoLevelShowScoreDisplay
	{
		get { return InfoLevel > -2; }
	}

	public bool InfoLevelShowScoreAddition
	{
		get { return InfoLevel > -3; }
	}
}
