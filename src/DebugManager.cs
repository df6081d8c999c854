/*
 * Keeps a list of diagnostic event strings, measures frame rates, and draws a frame-rate readout
 * on screen. Callers record collision and net-point checks through the public Add methods. Each
 * entry holds the time, frame number, category, formatted arguments and a one-line stack trace.
 * Update trims the list to maxEventListEntryCount and writes it to the Unity log on F9 or after
 * TriggerCollision. Vectors are written as C# expressions in invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class DebugManager : SingletonMonoBehaviour<DebugManager> {
	void Awake() {
		this.eventList = new List<string>();
		this.visualSettings = SingletonMonoBehaviour<VisualSettings>.Instance;
		this.settings = PersistentSingletonMonoBehaviour<Settings>.Instance;
		this.screenManager = SingletonMonoBehaviour<ScreenManager>.Instance;
		this.minMaxFramerateUpdate = new Countdown(this.timeBetweenFPSMinMaxUpdates);
	}

	#region Events

	void Update() {
		if (this.eventList.Count > this.maxEventListEntryCount) {
			// The oldest entries are removed first: with the limit of 100 and 130 entries, the
			// first 30 go.
			this.eventList.RemoveRange(0, (this.eventList.Count - this.maxEventListEntryCount));
		}
		
		// A flush requested by TriggerCollision happens in the next Update, after trimming, so the
		// trigger entry survives as the newest one.
		if (Input.GetKeyDown(KeyCode.F9) || this.logFlushTriggered) {
			this.logFlushTriggered = false;

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("DebugManager Logged Event Data");
			foreach (string eventLog in this.eventList) {
				sb.AppendLine(eventLog);
			}
			Debug.Log(sb.ToString());
			// Cleared after logging, so each entry is written at most once.
			this.eventList.Clear();
		}

		this.UpdateFrameRate();

		if (Input.GetKey(KeyCode.Alpha1)) {
			Debug.Log("1");
		}
		if (Input.GetKey(KeyCode.Alpha2)) {
			Debug.Log("2");
		}
		if (Input.GetKey(KeyCode.Alpha3)) {
			Debug.Log("3");
		}
	}

	private void UpdateFrameRate() {
		// Nothing is measured for the first delayBeforeMeasuringFPS seconds after a level loads.
		if (Time.timeSinceLevelLoad < this.delayBeforeMeasuringFPS) {
			return;
		}

		++this.frameCount;
		this.dt += Time.deltaTime;
		// Averages over the window, for example 31 frames in 0.51 s gives about 60.8 fps.
		// Subtracting the window length, rather than zeroing dt, carries the 0.01 s surplus into
		// the next window.
		if (this.dt > this.timeBetweenFPSUpdates) {
			this.frameRate = this.frameCount / this.dt;
			this.frameCount = 0;
			this.dt -= this.timeBetweenFPSUpdates;
		}

		// The frame rate of this frame alone; frames below lagSpikeFrameRate add to a total that
		// is never reset.
		int absoluteFrameRate = (int)(1.0f / Time.deltaTime);
		if (absoluteFrameRate < this.lagSpikeFrameRate) {
			++this.lagSpikeFrames;
		}

		int smoothFrameRate = (int)(1.0f / Time.smoothDeltaTime);
		// Readings that truncate to 0 are skipped, so they cannot pull the minimum down.
		if (smoothFrameRate > 0) {
			this.newMinFramerate = Mathf.Min(this.newMinFramerate, smoothFrameRate);
			this.newMaxFramerate = Mathf.Max(this.newMaxFramerate, smoothFrameRate);
			// When the window ends, its extremes become the stable values and the next window
			// starts from the current reading. The starting infinities mean the first Min and Max
			// simply take the first reading.
			if (this.minMaxFramerateUpdate.Update()) {
				this.minFramerateStable = this.newMinFramerate;
				this.maxFramerate = this.newMaxFramerate;
				this.newMinFramerate = smoothFrameRate;
				this.newMaxFramerate = smoothFrameRate;
			}
		}
	}

	void OnGUI() {
		// The readout appears only when debug data is enabled and booth mode is off.
		if (!this.settings.ShowDebugData || this.settings.BoothMode) {
			return;
		}

		string toShow = "Framerate: " + (int)this.frameRate;
		// The running range is shown only after the first valid reading, and the stable range only
		// after the first full window; until then both keep their infinity and NaN sentinels.
		if (!float.IsInfinity(this.newMinFramerate)) {
			toShow += " (" + ((int)this.newMinFramerate) + " - " + ((int)this.newMaxFramerate) + ")";
		}
		if (!float.IsNaN(this.minFramerateStable)) {
			toShow += "\nLast " + this.timeBetweenFPSMinMaxUpdates + " seconds: " + ((int)this.minFramerateStable) + " - " + ((int)this.maxFramerate);
		}
		if (this.lagSpikeFrames > 0) {
			toShow += "\nLag Spike (< " + this.lagSpikeFrameRate + " fps) Frame Count: " + this.lagSpikeFrames;
		}
		UnityHelper.SetFont(this.visualSettings.FontDefault, this.infoFontSize);
		// The configured position is in unscaled units and is multiplied by the UI scaling.
		UnityHelper.ShowText(toShow, this.infoDisplayPosition * this.screenManager.UIScaling, UnityHelper.AnchorUpperLeft, Color.white, TextAlignment.Left, false, false);
	}
	#endregion

	#region DebugEvents

	public void AddCollisionPolygonContainsOrTouches(AbstractShape abstractShape, Vector2[] points, Vector2 currentWorldPosition) {
		this.AddEvent("Collision", "PolygonContainsOrTouches", "shape: {0}, MathUtil.PolygonContainsOrTouches({1}, {2})",
			this.ConvertToString(abstractShape),
			this.ConvertToString(points),
			this.ConvertToString(currentWorldPosition)
		);
	}

	public void AddCollisionCheckPolygonLineIntersection(AbstractShape abstractShape, Vector2[] points, Vector2 previousWorldPosition, Vector2 currentWorldPosition) {
		this.AddEvent("Collision", "CheckPolygonLineIntersection", "shape: {0}, MathUtil.CheckPolygonLineIntersection({1}, {2}, {3})",
			this.ConvertToString(abstractShape),
			this.ConvertToString(points),
			this.ConvertToString(previousWorldPosition),
			this.ConvertToString(currentWorldPosition)
		);
	}

	public void AddNetPointTriangleContainsOrTouches(string addedPointEntityName, Vector2 netPoint1OldPosition, Vector2 netPoint2OldPosition, Vector2 movingPointNewPosition, Vector2 pointPosition) {
		this.AddEvent("NetPoint Added", "TriangleContainsOrTouches", "addedPointEntityName: {0}, MathUtil.TriangleContainsOrTouches({1}, {2}, {3}, {4})",
			addedPointEntityName,
			this.ConvertToString(netPoint1OldPosition),
			this.ConvertToString(netPoint2OldPosition),
			this.ConvertToString(movingPointNewPosition),
			this.ConvertToString(pointPosition)
		);
	}

	public void AddNetPointCheckLineSegLineSegIntersection(string addedPointEntityName, Vector2 pointFrom, Vector2 pointTo, Vector2 startPointNetPosition, Vector2 currentPointNetPosition) {
		this.AddEvent("NetPoint Added", "CheckLineSegLineSegIntersection", "addedPointEntityName: {0}, MathUtil.CheckLineSegLineSegIntersection({1}, {2}, {3}, {4})",
			addedPointEntityName,
			this.ConvertToString(pointFrom),
			this.ConvertToString(pointTo),
			this.ConvertToString(startPointNetPosition),
			this.ConvertToString(currentPointNetPosition)
		);
	}

	public void TriggerCollision(string message) {
		this.AddTriggerEvent("Collision", message);
		// Flagging a flush here means the next Update writes the whole event history, ending with
		// this trigger.
		this.logFlushTriggered = true;
	}

	private void AddTriggerEvent(string category, string message) {
		// Trigger events go under category "Trigger", with the caller's category as the event name
		// and the message used as the format string.
		this.AddEvent("Trigger", category, message);
	}

	private void AddEvent(string category, string eventName, string format, params object[] parameters) {
		StringBuilder sb = new StringBuilder();
		// Each entry starts with the local time, the frame number, the category and the event
		// name, then the formatted arguments.
		sb.AppendFormat("[{0}, {1}] [{2}] {3}: ", DateTime.Now, Time.frameCount, category, eventName);
		sb.AppendFormat(format, parameters);
		// Newlines in the stack trace become " <-- " and carriage returns are dropped, so each
		// entry stays on one line.
		sb.AppendFormat(" /// {0}", Environment.StackTrace.Replace("\n", " <-- ").Replace("\r", string.Empty));
		this.eventList.Add(sb.ToString());
	}

	private string ConvertToString(AbstractShape shape) {
		// Expects the shape's transform to have a parent.
		return string.Format("[Name: {0}, Parent: {1}]", shape.name, shape.transform.parent.name);
	}

	private string ConvertToString(Vector2 point) {
		// Invariant culture keeps a decimal point whatever the locale: (1.5, -2) becomes "new
		// Vector2(1.5f, -2f)".
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "new Vector2({0}f, {1}f)", point.x, point.y);
	}

	private string ConvertToString(Vector2[] points) {
		StringBuilder sb = new StringBuilder();
		sb.Append("new[] {");
		for (int i = 0; i < points.Length; ++i) {
			if (i != 0) {
				sb.Append(", ");
			}
			Vector2 point = points[i];
			sb.Append(this.ConvertToString(point));
		}
		sb.Append("}");
		return sb.ToString();
	}
	#endregion

	#region DebugDrawings

	void OnDrawGizmos() {
	}

	private void DrawCheckPolygonLineIntersection(Vector2[] points, Vector2 lineFrom, Vector2 lineTo) {
		this.DrawPolygon(Color.red, points);
		this.DrawPoint(Color.green, lineFrom);
		this.DrawPoint(Color.yellow, lineTo);
		this.DrawLine(Color.white, lineFrom, lineTo);
	}

	private void DrawPoint(Color color, Vector2 point) {
		Gizmos.color = color;
		Gizmos.DrawSphere(point, 0.1f);
	}

	private void DrawLine(Color color, Vector2 from, Vector2 to) {
		Gizmos.color = color;
		Gizmos.DrawLine(from, to);
	}

	private void DrawPolygon(Color color, Vector2[] points) {
		Gizmos.color = color;
		for (int i = 0; i < points.Length; ++i) {
			// The modulo joins the last point back to the first, which closes the outline.
			Gizmos.DrawLine(points[i], points[(i + 1) % points.Length]);
		}
	}
	#endregion


	#region InspectorFields

	[SerializeField]
	private Vector2 infoDisplayPosition;
	[SerializeField]
	private int maxEventListEntryCount = 100;
	[SerializeField]
	private float infoFontSize = 0.1f;
	[SerializeField]
	private float delayBeforeMeasuringFPS = 0.25f;
	[SerializeField]
	private float timeBetweenFPSUpdates = 0.5f;
	[SerializeField]
	private float timeBetweenFPSMinMaxUpdates = 10.0f;
	[SerializeField]
	private int lagSpikeFrameRate = 20;
	#endregion


	#region Variables

	private VisualSettings visualSettings;
	private Settings settings;
	private ScreenManager screenManager;
	private List<string> eventList;
	private bool logFlushTriggered;

	private float frameRate;
	/// <summary>
	/// NaN marks stable values that have not been measured yet.
	/// </summary>
	private float minFramerateStable = float.NaN;
	private float maxFramerate = float.NaN;
	/// <summary>
	/// These infinities make the first Min and Max take the first reading, and show that no reading
	/// has been taken yet.
	/// </summary>
	private float newMinFramerate = float.PositiveInfinity;
	private float newMaxFramerate = float.NegativeInfinity;
	private int lagSpikeFrames;
	private int frameCount;
	private float dt;
	private Countdown minMaxFramerateUpdate;
	#endregion
}
