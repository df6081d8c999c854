// Stand-in for the Unity engine: Time (simulated frames of 1/60 s, scaled and unscaled, fixed steps)
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameLength = 1f / 60f;

		static double now, fixedNow, realNow, levelStart;
		static float frameDelta, unscaledFrameDelta;
		static bool inFixedStep;

		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		// Inside FixedUpdate, deltaTime and time are the fixed step's, as in Unity.
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
		public static float time { get { return (float)(inFixedStep ? fixedNow : now); } }
		public static float unscaledDeltaTime { get { return unscaledFrameDelta; } }
		public static float smoothDeltaTime { get { return frameDelta; } }
		public static float realtimeSinceStartup { get { return (float)realNow; } }
		public static float timeSinceLevelLoad { get { return (float)(now - levelStart); } }

		internal static double timeExact { get { return now; } }

		internal static void BeginFrame()
		{
			frameCount++;
			unscaledFrameDelta = FrameLength;
			frameDelta = FrameLength * timeScale;
			now += frameDelta;
			realNow += FrameLength;
		}

		// True while another fixed step fits into the time that has passed.
		internal static bool NextFixedStep()
		{
			if (fixedDeltaTime <= 0f || fixedNow + fixedDeltaTime > now + 1e-9) {
				return false;
			}
			fixedNow += fixedDeltaTime;
			inFixedStep = true;
			return true;
		}

		internal static void EndFixedSteps() { inFixedStep = false; }

		internal static void LevelLoaded() { levelStart = now; }

		internal static void Reset()
		{
			now = fixedNow = realNow = levelStart = 0;
			frameDelta = unscaledFrameDelta = 0f;
			inFixedStep = false;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
