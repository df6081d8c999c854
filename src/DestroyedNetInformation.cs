/*
 * Shows a localized "net destroyed" message as blinking GUI text beside a world anchor, mirroring
 * the object's local scale so the label stays on screen. Awake caches the font, size, color and
 * camera. Initialize must run after Awake, because it builds the text and measures its rectangle
 * with those cached values. Update advances the blinker, and OnGUI draws the label only while the
 * blinker is on, reusing the rectangle measured in Initialize. AlphaPercent fades the label color
 * and every child shape together.
 */
using UnityEngine;

public class DestroyedNetInformation : MonoBehaviour {
	[SerializeField]
	private Transform textPosition;
	[SerializeField]
	private float textOffsetYByHeight;

	[SerializeField]
	private Blinker blinker;

	private ScreenManager screenManager;

	private Font font;
	private float fontSize;
	private Color color;
	private Camera mainCamera;
	private string text;
	private float alphaPercent;
	private AbstractShape[] shapes;
	private Rect textRect;

	void Awake() {
		screenManager = ScreenManager.Instance;
		GuiManager guiManager = GuiManager.Instance;
		shapes = GetComponentsInChildren<AbstractShape>();
		font = guiManager.Font;
		fontSize = guiManager.FontSizeIngameInfo;
		color = guiManager.NegativeInfoColor;
		mainCamera = Camera.main;
		alphaPercent = 1;
	}

	public void Initialize(PlayerNet.DestroyedNetReason reason, IIngameEntity[] offendingEntities) {
		LanguageManager languageManager = LanguageManager.Instance;

		text = languageManager.Get("IngameGui.NetDestroyed." + reason, new object[] {
		});

		// The label is first placed toward (1,1). If its rect crosses a left or right screen edge,
		// X is mirrored and the rect is measured again; then the same is done for Y. Each axis is
		// tried only once, so a label too big for both sides keeps the second placement.
		Direction = new Vector2(1, 1);
		textRect = GetTextRect();
		if (textRect.xMin < 0 || textRect.xMax >= Screen.width) {
			FlipX();
			textRect = GetTextRect();
		}

		if (textRect.yMin < 0 || textRect.yMax >= Screen.height) {
			FlipY();
			textRect = GetTextRect();
		}
	}

	void Update() {
		blinker.Update(null);
	}

	void OnGUI() {
		if (!blinker.On) {
			return;
		}
		Color col = GUI.color;
		GUI.color = color;
		UnityHelper.SetFont(font, fontSize);
		GUI.Label(textRect, text);
		GUI.color = col;
	}

	private Rect GetTextRect() {
		// Screen points count y up from the bottom, while GUI rects count it down from the top.
		// For example, with Screen.height 1080, a screen y of 900 becomes a GUI y of 180.
		Vector2 guiPoint = (Vector2)mainCamera.WorldToScreenPoint(textPosition.position) + textOffsetYByHeight * screenManager.UIScaling * Vector2.up;
		guiPoint.y = Screen.height - guiPoint.y;

		// The pivot's x is 0 while Direction.x is non-negative and 1 after FlipX, so the anchored
		// side of the rect follows the flip. The pivot's y stays 0.5.
		return font.GetTextRect(fontSize, text, guiPoint, new Vector2(Direction.x >= 0 ? 0 : 1, 0.5f), false);
	}

	/// <summary>
	/// Direction lives in localScale, so flipping mirrors the child shapes as well as steering text
	/// placement. z is always forced to 1.
	/// </summary>
	private Vector2 Direction {
		get { return transform.localScale; }
		set { transform.localScale = new Vector3(value.x, value.y, 1); }
	}

	private void FlipX() {
		Direction = new Vector2(-Direction.x, Direction.y);
	}

	private void FlipY() {
		Direction = new Vector2(Direction.x, -Direction.y);
	}

	public float AlphaPercent {
		get { return alphaPercent; }
		set {
			// An unchanged value skips the per-shape RefreshColors loop.
			if (alphaPercent == value) {
				return;
			}
			alphaPercent = value;
			color.a = alphaPercent;
			foreach (AbstractShape shape in shapes) {
				shape.RefreshColors(alphaPercent);
			}
		}
	}
}
