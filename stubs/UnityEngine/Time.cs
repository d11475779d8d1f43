// Stand-in for UnityEngine.Time (Unity is not available on .NET): the program's frame clock of 1/60 s,
// scaled by timeScale (0 freezes).
namespace UnityEngine
{
	public static class Time
	{
		static float s_deltaTime;
		static float s_unscaledDeltaTime;
		internal static bool m_inFixed;
		internal static float m_fixedTime;
		internal static float m_levelLoadTime;

		public static float time { get; private set; }
		public static float deltaTime { get { return m_inFixed ? fixedDeltaTime : s_deltaTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		/// <summary>
		/// Sums the unscaled frame steps, so it holds still within a frame, unlike Unity's, which
		/// reads the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }

		internal static void BeginFrame(float unscaled)
		{
			frameCount++;
			s_unscaledDeltaTime = unscaled;
			s_deltaTime = unscaled * timeScale;
			time += s_deltaTime;
			realtimeSinceStartup += unscaled;
		}

		internal static void ResetClock()
		{
			time = 0f; s_deltaTime = 0f; s_unscaledDeltaTime = 0f; frameCount = 0; realtimeSinceStartup = 0f;
			m_fixedTime = 0f; m_levelLoadTime = 0f; timeScale = 1f; fixedDeltaTime = 0.02f; m_inFixed = false;
		}
	}
}
