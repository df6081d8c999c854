/*
 * Builds and draws the main menu: a column of navigation buttons chosen by build flags, a
 * fullscreen and mouse-calibration pair near the screen bottom, an update button, and a feedback
 * form whose mail and message text live in persistent player data. Awake creates every button
 * once. OnGUI then draws the title, the build string and the feedback fields on each GUI pass, and
 * it enables the send button from the trimmed message and the mail status. Sending posts a form,
 * and a coroutine moves the status from Sending to Sent or Error. Each enable asks the data server
 * for per-platform download links and the latest build date, and the update button appears only
 * once both are known and the date is newer than this build.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuMain : Menu {
	[SerializeField]
	private float fontSizeTitle = 0.21f;
	[SerializeField]
	private float titlePositionY = 0.01f;
	[SerializeField]
	private Color titleColor = Color.white;
	[SerializeField]
	private Color buildInfoColor = Color.white;
	[SerializeField]
	private float menuButtonsStartY = 0.1f;
	[SerializeField]
	private float menuButtonsOffsetY = 0.1f;
	[SerializeField]
	private float menuCenterOffsetX = 0;
	[SerializeField]
	private float fontSizeButtons = 0.05f;
	[SerializeField]
	private float fontSizeBuildInfo = 0.02f;
	[SerializeField]
	private float fullScreenButtonOffsetYFromBottom = 0.01f;
	[SerializeField]
	private float updateButtonOffsetYFromBottom = 0.01f;
	[SerializeField]
	private Color textColor = Color.white;
	[SerializeField]
	private Color textColorPositive = Color.green;
	[SerializeField]
	private Color textColorNegative = Color.red;
	[SerializeField]
	private float fontSizeFeedbackTitle = 0.03f;
	[SerializeField]
	private float fontSizeFeedbackInfo = 0.03f;
	[SerializeField]
	private float fontSizeFeedbackLabel = 0.03f;
	[SerializeField]
	private float fontSizeFeedbackText = 0.03f;
	[SerializeField]
	private float feedbackTitleOffsetY = -0.08f;
	[SerializeField]
	private float feedbackInfoOffsetY = -0.08f;
	[SerializeField]
	private float feedbackTextFieldPositionOffsetX = 0.08f;
	[SerializeField]
	private float feedbackTextFieldPositionY = 0.35f;
	[SerializeField]
	private float feedbackTextFieldsWidth = 0.5f;
	[SerializeField]
	private float feedbackTextFieldBodyHeight = 0.05f;
	[SerializeField]
	private float feedbackTextFieldMailHeight = 0.05f;
	[SerializeField]
	private float feedbackTextFieldOffset = 0.05f;
	[SerializeField]
	private float feedbackButtonsY = 0.8f;
	[SerializeField]
	private float feedbackStatusY = 0.8f;
	[SerializeField]
	private string feedbackSubject = "Catcher Feedback ({0})";
	[SerializeField]
	private string feedbackTo = "feedback@studio.example";

	/// <summary>
	/// When set and running in the editor, this replaces Application.platform in the update-link
	/// lookup and in the visibility check. It is null by default, so the real platform is used.
	/// </summary>
	private static RuntimePlatform? pretendPlatform = null;

	private MainMenuManager mainMenuManager;
	private BuildInfo buildInfo;
	private PersistentPlayerData persistentPlayerData;
	private DataServerManager dataServerManager;
	/// <summary>
	/// Running Y for the next stacked button. Awake sets it to menuButtonsStartY and each
	/// two-argument AddButton call adds menuButtonsOffsetY, so with start 0.1 and offset 0.1 the
	/// third stacked button sits at 0.3.
	/// </summary>
	private float menuButtonsY;
	private GuiButton buttonFullscreen;
	private GuiButton buttonCalibrateMouseSpeed;
	private GuiButton buttonUpdate;
	private GuiButton buttonFeedbackSend;
	/// <summary>
	/// Controls the status line and whether send is enabled. OnEnable resets it to Waiting, so an
	/// earlier Sent or Error message is hidden when the menu is shown again.
	/// </summary>
	private MailStatus currentMailStatus;
	/// <summary>
	/// RefreshLink fills this per platform, and only for non-empty server values.
	/// RefreshUpdateButton needs the current platform's key before it shows the update button.
	/// </summary>
	private Dictionary<RuntimePlatform, string> downloadUrls;
	/// <summary>
	/// Stays null until the server returns a build date, and while it is null the update button
	/// stays hidden.
	/// </summary>
	private DateTime? latestBuildDate;

	/// <summary>
	/// Waiting draws no status line. Every other value is drawn through a localization key built
	/// from its name, e.g. MenuMain.FeedbackStatusSent.
	/// </summary>
	public enum MailStatus { Waiting, Sending, Sent, Error }

	protected override void Awake() {
		base.Awake();

		// These references are cached before any button is added because the conditions below read
		// buildInfo and mainMenuManager.
		mainMenuManager = MainMenuManager.Instance;
		buildInfo = BuildInfo.Instance;
		persistentPlayerData = PersistentPlayerData.Instance;
		dataServerManager = DataServerManager.Instance;

		// Must be set before the first stacked AddButton call, which reads and then advances it.
		menuButtonsY = menuButtonsStartY;

		// The order of the stacked calls fixes the vertical order: Play comes first and is
		// highlighted, then only the optional entries whose build flags hold, so a skipped entry
		// leaves no gap.
		GuiButton buttonPlay = AddButton("MenuMain.Play", OnClickedPlay);
		buttonPlay.Highlighted = true;

		if (mainMenuManager.ShowcaseMenuHasOptions)
			AddButton("MenuMain.Showcase", OnClickedShowcase);

		if (buildInfo.FullPublicBuild)
			AddButton("MenuMain.Tournament", OnClickedTournament);

		AddButton("MenuMain.Bestiary", OnClickedBestiary);

		if (buildInfo.SpecialShowcaseBuild || buildInfo.BoothBuild)
			AddButton("MenuMain.BoothModeConfig", OnClickedBoothModeConfig);

		if (buildInfo.DesktopVersion)
			AddButton("MenuMain.Exit", OnClickedExit);
		
		// Both feedback buttons sit at feedbackButtonsY. Mail-program is left-anchored at the
		// field offset and send is right-anchored at offset plus field width, so together they
		// span the field. Only send is kept in a field, because OnGUI toggles its Activated state.
		AddButton("MenuMain.FeedbackMailProgram", 0.5f, new Vector2(feedbackTextFieldPositionOffsetX, feedbackButtonsY), UnityHelper.AnchorUpperLeft, fontSizeFeedbackLabel, OnClickedOpenInMailProgram);
		buttonFeedbackSend = AddButton("MenuMain.FeedbackSend", 0.5f, new Vector2(feedbackTextFieldPositionOffsetX + feedbackTextFieldsWidth, feedbackButtonsY), UnityHelper.AnchorUpperRight, fontSizeFeedbackLabel, OnClickedSend);
		
		if (buildInfo.MobileVersion)
			AddButton("MenuMain.SwitchOrientation", 0.5f, new Vector2(menuCenterOffsetX, 1 - fullScreenButtonOffsetYFromBottom), UnityHelper.AnchorLowerCenter, fontSizeButtons, OnClickedSwitchOrientation);
		
		// Calibration sits one menuButtonsOffsetY above the fullscreen button, and both are
		// anchored by their lower edge. UpdateButtonFullscreenVisibility gives them the same
		// visibility.
		buttonCalibrateMouseSpeed = AddButton("MenuMain.CalibrateMouseSpeed", 0.5f, new Vector2(menuCenterOffsetX, 1 - fullScreenButtonOffsetYFromBottom - menuButtonsOffsetY), UnityHelper.AnchorLowerCenter, fontSizeButtons, OnClickedCalibrateMouseSpeed);
		buttonFullscreen = AddButton("MenuMain.FullScreen", 0.5f, new Vector2(menuCenterOffsetX, 1 - fullScreenButtonOffsetYFromBottom), UnityHelper.AnchorLowerCenter, fontSizeButtons, OnClickedFullScreen);
		UpdateButtonFullscreenVisibility();

		buttonUpdate = AddButton("MenuMain.Update", 0.5f, new Vector2(0, 1 - updateButtonOffsetYFromBottom), UnityHelper.AnchorLowerCenter, fontSizeButtons, OnClickedUpdate);
		// Stays hidden until RefreshUpdateButton finds a newer build and a link for this platform.
		buttonUpdate.Draw = false;
		downloadUrls = new Dictionary<RuntimePlatform, string>();
		latestBuildDate = null;

		// The build string fills the template's {0}, and the result overwrites the field for this
		// instance.
		feedbackSubject = string.Format(feedbackSubject, buildInfo.BuildInfoString);
	}

	private void OnEnable() {
		// Each enable resets the status and fetches the update data again, so links and the build
		// date are requested every time the menu is shown.
		currentMailStatus = MailStatus.Waiting;
		RefreshUpdateData();

		// UpdateButtonFullscreenVisibility dereferences buttonFullscreen, so it is called only
		// once that button is assigned.
		if (buttonFullscreen != null)
			UpdateButtonFullscreenVisibility();
	}

	private void Start() {
		MusicPlayer.Instance.PlayMenuSong();
	}

	private void Update() {
		// Polled every frame so both bottom buttons follow Screen.fullScreen whenever it changes.
		UpdateButtonFullscreenVisibility();
	}

	private void OnGUI() {
		UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
		// Y positions are UI units multiplied by screenManager.UIScaling, while X uses half of the
		// raw Screen.width to centre the title.
		ShowTextLocalized("MenuMain.Title", new Vector2(Screen.width / 2f, titlePositionY * screenManager.UIScaling), UnityHelper.AnchorUpperCenter, titleColor);

		UnityHelper.SetFont(visualSettings.FontDefault, fontSizeBuildInfo);
		// The build string is pinned by its lower-right corner to the lower-right screen corner.
		UnityHelper.ShowText(buildInfo.BuildInfoString, new Vector2(Screen.width, Screen.height), UnityHelper.AnchorLowerRight, buildInfoColor);

		GuiShowSendMessageField();
	}


	/// <summary>
	/// Lays out the whole form around one rect. The mail field is drawn first, then the same rect
	/// is moved down and resized for the message area. Labels sit on the rect's top edge, and the
	/// title and info are shifted from that edge by subtracting their offsets, so a positive offset
	/// moves them up.
	/// </summary>
	private void GuiShowSendMessageField() {
		// These lines change the alignment of the current GUI skin's text field and text area
		// styles, not styles local to this form.
		GUI.skin.textField.alignment = TextAnchor.MiddleCenter;
		GUI.skin.textArea.alignment = TextAnchor.UpperLeft;

		Rect textFieldRect = new Rect();
		textFieldRect.width = feedbackTextFieldsWidth * screenManager.UIScaling;
		textFieldRect.height = feedbackTextFieldMailHeight * screenManager.UIScaling;
		// The field's left edge lies right of screen centre: a screen width of 1000 with UIScaling
		// 500 and offset 0.08 gives x = 500 + 40 = 540.
		textFieldRect.x = Screen.width / 2f + feedbackTextFieldPositionOffsetX * screenManager.UIScaling;
		textFieldRect.y = feedbackTextFieldPositionY * screenManager.UIScaling;

		UnityHelper.SetFont(visualSettings.FontTitle, fontSizeFeedbackTitle);
		ShowTextLocalized("MenuMain.FeedbackTitle", new Vector2(textFieldRect.center.x, textFieldRect.yMin - feedbackTitleOffsetY * screenManager.UIScaling), UnityHelper.AnchorLowerCenter, textColor);

		UnityHelper.SetFont(visualSettings.FontDefault, fontSizeFeedbackInfo);
		ShowTextLocalized("MenuMain.FeedbackInfo", new Vector2(textFieldRect.center.x, textFieldRect.yMin - feedbackInfoOffsetY * screenManager.UIScaling), UnityHelper.AnchorLowerCenter, textColor, TextAlignment.Center);

		UnityHelper.SetFont(visualSettings.FontDefault, fontSizeFeedbackLabel);
		ShowTextLocalized("MenuMain.FeedbackMail", new Vector2(textFieldRect.center.x, textFieldRect.yMin), UnityHelper.AnchorLowerCenter, textColor);

		UnityHelper.SetFont(visualSettings.FontDefault, fontSizeFeedbackText);
		// GUI.TextField returns the edited string on each pass, so assigning it back stores every
		// keystroke directly in persistent player data.
		persistentPlayerData.FeedbackMail = GUI.TextField(textFieldRect, persistentPlayerData.FeedbackMail);
		
		// Moves the rect below the mail field by its height plus the gap. With UIScaling 500,
		// height 0.05 and gap 0.05, y grows by 25 + 25 = 50 pixels.
		textFieldRect.y += textFieldRect.height + feedbackTextFieldOffset * screenManager.UIScaling;
		textFieldRect.height = feedbackTextFieldBodyHeight * screenManager.UIScaling;

		UnityHelper.SetFont(visualSettings.FontDefault, fontSizeFeedbackLabel);
		ShowTextLocalized("MenuMain.FeedbackMessage", new Vector2(textFieldRect.center.x, textFieldRect.yMin), UnityHelper.AnchorLowerCenter, textColor);

		UnityHelper.SetFont(visualSettings.FontDefault, fontSizeFeedbackText);
		persistentPlayerData.FeedbackText = GUI.TextArea(textFieldRect, persistentPlayerData.FeedbackText);
		
		// Send stays disabled for a blank message or while a request is in flight, which matches
		// the guards in OnClickedSend.
		buttonFeedbackSend.Activated = (persistentPlayerData.FeedbackTextTrimmed.Length > 0 && currentMailStatus != MailStatus.Sending);

		if (currentMailStatus != MailStatus.Waiting) {
			Color color = textColor;

			// Sending keeps textColor, and only Sent and Error get the positive and negative
			// colours.
			switch (currentMailStatus) {
				case MailStatus.Sent: color = textColorPositive; break;
				case MailStatus.Error: color = textColorNegative; break;
			}

			UnityHelper.SetFont(visualSettings.FontDefault, fontSizeFeedbackLabel);
			ShowTextLocalized("MenuMain.FeedbackStatus" + currentMailStatus, new Vector2(textFieldRect.xMax, feedbackStatusY * screenManager.UIScaling), UnityHelper.AnchorUpperRight, color, TextAlignment.Right);
		}
	}

	// HELPER METHODS ===============================================================================

	private GuiButton AddButton(string label, GuiButton.ButtonDelegate clickedEvent) {
		// The button takes the current Y and then advances it, so the call order in Awake decides
		// the on-screen order.
		Vector2 position = new Vector2(menuCenterOffsetX, menuButtonsY);
		menuButtonsY += menuButtonsOffsetY;
		return AddButton(label, 0.5f, position, UnityHelper.AnchorUpperCenter, fontSizeButtons, clickedEvent);
	}

	// UPDATE / UPDATE DATA =========================================================================

	private void UpdateButtonFullscreenVisibility() {
		// Shown only when the game is windowed on desktop or web builds. The calibration button
		// copies the same state.
		buttonFullscreen.Draw = !Screen.fullScreen && (buildInfo.DesktopVersion || buildInfo.WebPlayerVersion);
		buttonCalibrateMouseSpeed.Draw = buttonFullscreen.Draw;
	}

	// EVENTS =======================================================================================

	private void OnClickedPlay(GuiButton button) {
		// If calibration is offered and the locked-mouse sensitivity was never set, calibration
		// runs first with the level menu as its continuation. Otherwise play goes straight to
		// level choice.
		if (buttonCalibrateMouseSpeed.Draw && !Settings.Instance.MouseSensitivityWhenLockedSet)
			mainMenuManager.SwitchToCalibrateMouseSpeed(mainMenuManager.SwitchToLevelsChooseMenu);
		else
			mainMenuManager.SwitchToLevelsChooseMenu();
	}

	private void OnClickedShowcase(GuiButton button) {
		mainMenuManager.SwitchToShowcaseMenu();
	}

	private void OnClickedTournament(GuiButton button) {
		mainMenuManager.SwitchToTournamentSelectionMenu();
	}

	private void OnClickedBestiary(GuiButton button) {
		mainMenuManager.SwitchToBestiaryMenu();
	}

	private void OnClickedCalibrateMouseSpeed(GuiButton button) {
		// Passes no continuation, unlike the Play path.
		mainMenuManager.SwitchToCalibrateMouseSpeed(null);
	}

	private void OnClickedBoothModeConfig(GuiButton button) {
		mainMenuManager.SwitchToBoothModeConfig();
	}
	
	private void OnClickedFullScreen(GuiButton button) {
		// Switches to fullscreen at the display's current resolution and hides the button at once
		// instead of waiting for the next Update.
		Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
		buttonFullscreen.Draw = false;
	}

	private void OnClickedSwitchOrientation(GuiButton button) {
		// Portrait goes to LandscapeLeft, and any other orientation goes to Portrait.
		if (Screen.orientation == ScreenOrientation.Portrait)
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		else
			Screen.orientation = ScreenOrientation.Portrait;
	}

	private void OnClickedExit (GuiButton button) {
		mainMenuManager.Quit();
	}

	private void OnClickedOpenInMailProgram(GuiButton button) {
		// The subject and body are URL-encoded, and line breaks in the body are written as CRLF
		// escapes so the mail program keeps them.
		string body = Uri.EscapeDataString(persistentPlayerData.FeedbackTextTrimmed).Replace("%0A", "%0D%0A");
		// Only the trimmed message and the subject go into the mailto link; the player's typed
		// mail address is not included.
		Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}", feedbackTo, Uri.EscapeDataString(feedbackSubject), body));
	}

	private void OnClickedSend(GuiButton button) {
		// These are the same conditions that disable the send button, checked again so a click
		// cannot send an empty message or start a second request.
		if (persistentPlayerData.FeedbackTextTrimmed.Length == 0)
			return;
		if (currentMailStatus == MailStatus.Sending)
			return;

		// Set before the request starts so the next GUI pass already disables send.
		currentMailStatus = MailStatus.Sending;
		
		string url = "http://studio.example/projects/catcher/mail.php";

		WWWForm form = new WWWForm();

		// The sender field is left out entirely when the player's mail entry is blank.
		if (persistentPlayerData.FeedbackMailTrimmed.Length > 0)
			form.AddField("from", persistentPlayerData.FeedbackMailTrimmed);
		form.AddField("message", persistentPlayerData.FeedbackTextTrimmed);

		// The build string, the highest normal-mode level and the player name go in a field
		// separate from the message.
		string extraData = string.Format("{0}\nNormal Mode Max Level: {1}\nGiven Player Name: {2}",
			buildInfo.BuildInfoString,
			persistentPlayerData.NormalModeMaxLevel,
			persistentPlayerData.PlayerNameTrimmed);

		form.AddField("extradata", extraData);

		WWW www = new WWW(url, form);

		// The status stays Sending until WaitForMailRequest finishes.
		StartCoroutine(WaitForMailRequest(www));
	}

	private System.Collections.IEnumerator WaitForMailRequest(WWW www) {
		// Yielding the WWW suspends the coroutine until the request is done.
		yield return www;

		if (www.error == null) {
			// Only an error-free response whose body is exactly "ok" counts as sent, and that
			// clears the stored message. Any other body, or a network error, falls through to
			// Error.
			if (www.text == "ok") {
				persistentPlayerData.FeedbackText = string.Empty;
				currentMailStatus = MailStatus.Sent;
				yield break;
			}
		}
		else {
			Debug.Log("WaitForMailRequest WWW Error: " + www.error);
		}
		
		currentMailStatus = MailStatus.Error;
	}

	private void OnClickedUpdate(GuiButton button) {
		RuntimePlatform platformToCheck = Application.platform;

		if (Application.isEditor && pretendPlatform != null)
			platformToCheck = (RuntimePlatform) pretendPlatform;

		// Opens the link RefreshLink stored for this platform. The button is only drawn after
		// RefreshUpdateButton has confirmed such a key exists.
		Application.OpenURL(downloadUrls[platformToCheck]);
	}

	private void RefreshUpdateData() {
		// These four requests run independently and their callbacks may arrive in any order. That
		// is why each callback calls RefreshUpdateButton, which waits until both the date and a
		// link are present.
		GetGameData("download_win", result => RefreshLink(result, RuntimePlatform.WindowsPlayer));
		GetGameData("download_linux", result => RefreshLink(result, RuntimePlatform.LinuxPlayer));
		GetGameData("download_osx", result => RefreshLink(result, RuntimePlatform.OSXPlayer));
		GetGameData("latest_build_date", RefreshLatestBuildDate);
	}

	private void RefreshLink(string value, RuntimePlatform platform) {
		// An empty server value leaves any earlier link in place.
		if (value.Length == 0)
			return;

		downloadUrls[platform] = value;

		RefreshUpdateButton();
	}

	private void RefreshLatestBuildDate(string result) {
		if (result.Length == 0)
			return;

		// The server value is parsed as DateTime ticks, which are 100-nanosecond units counted
		// from year 1.
		latestBuildDate = new DateTime(long.Parse(result));

		RefreshUpdateButton();

		Debug.Log("Latest Public Build Date: " + latestBuildDate);
	}

	private void RefreshUpdateButton() {
		if (latestBuildDate == null)
			return;

		RuntimePlatform platformToCheck = Application.platform;

		if (Application.isEditor && pretendPlatform != null)
			platformToCheck = (RuntimePlatform) pretendPlatform;

		if (!downloadUrls.ContainsKey(platformToCheck))
			return;

		// Shows the button only when the server build is newer than this build's date, and hides
		// it otherwise.
		buttonUpdate.Draw = (latestBuildDate > buildInfo.BuildDate);
	}

	private void GetGameData(string key, System.Action<string> resultCallback) {
		// Failed requests are dropped without a callback, so resultCallback only ever receives
		// results from successful requests.
		dataServerManager.SendRequest("getData", delegate(bool success, string result, string error) {
			if (success)
				resultCallback(result);
		}, "dataKey", key);
	}
}
