using UnityEngine;

/**
 * A background system that makes use of the prepared particle systems in the scene.
 */
public class BackgroundPersistentParticleSystem : Background
{
	/**
	 * Live time step is set according to setting below.
	 */
	public enum LiveTimeStep
	{
		SimulateSetFPS,
		SimulateSmoothTime,
		JustPlay
	}

	/**
	 * Draw modes. Overwrite = reset contents, Additive = add to previous contents.
	 */
	public enum Mode
	{
		Overwrite,
		Additive
	}

	//Simulate ahead for the set time on refresh?
	[SerializeField]
	private bool simulate;

	//Render for how long in seconds?
	[SerializeField]
	private float simulateSeconds;

	//Rendering FPS.
	[SerializeField]
	private float simulationFPS;

	//Update the rendered view every frame?
	[SerializeField]
	private bool live;

	//Live rendering time setter.
	[SerializeField]
	private LiveTimeStep liveTimeStep;

	/**
	 * The resulting texture cache.
	 */
	private Texture2D texture;

	//Live timesteps cache
	private float liveSimulationFPSTime;

	//Rendering frames
	private float simulationDeltaStep;

	/// <summary>
	/// Particles are drawn into this render target camera; each Snapshot records the current
	/// particle state into its output.
	/// </summary>
	[SerializeField]
	private BackgroundRenderTargetCamera backgroundRenderTargetCamera;

	[SerializeField]
	private RenderTargetCameraConfiguration backgroundRenderTargetCameraConfiguration;

	[SerializeField]
	private Transform container;
	[SerializeField]
	private Transform mesh;
	[SerializeField]
	private Vector3 from, to;

	[SerializeField]
	private ParticleSystem particleSystem;

	protected override void Awake()
	{
		base.Awake();

		liveSimulationFPSTime = 0;
	}

	protected override void Update()
	{
		base.Update();

		if (live)
		{
			switch (liveTimeStep)
			{
				case LiveTimeStep.SimulateSetFPS:
					liveSimulationFPSTime += Time.deltaTime;
					// Leftover time carries over between frames, so the live simulation keeps a
					// fixed step however the frame rate varies; each step also takes a snapshot.
					while (liveSimulationFPSTime >= simulationDeltaStep)
					{
						particleSystem.Simulate(simulationDeltaStep, true, false);
						liveSimulationFPSTime -= simulationDeltaStep;
						backgroundRenderTargetCamera.Snapshot();
					}
					break;

				case LiveTimeStep.JustPlay:
					if (!particleSystem.isPlaying)
						particleSystem.Play();
					backgroundRenderTargetCamera.Snapshot();
					break;

				case LiveTimeStep.SimulateSmoothTime:
					particleSystem.Simulate(Time.smoothDeltaTime, true, false);
					backgroundRenderTargetCamera.Snapshot();
					break;
			}
		}
	}

	/// <summary>
	/// simulationFPS must not be zero, or the step below becomes infinite.
	/// </summary>
	protected override void RefreshInternal()
	{
		//Calculate animation timestep first (1/fps).
		simulationDeltaStep = 1.0f / simulationFPS;

		// A new seed makes each refresh produce a different particle pattern.
		particleSystem.randomSeed = (uint)Random.Range(0, int.MaxValue);
		particleSystem.Stop();
		particleSystem.Play();
		// Stopping, playing and then pausing leaves the system restarted but frozen, so only the
		// manual Simulate calls advance it.
		particleSystem.Pause();

		backgroundRenderTargetCamera.Setup(backgroundRenderTargetCameraConfiguration);

		//Render or not and what.
		if (simulate)
		{
			Render();
		}
		if (live)
		{
			support.ShowDefaultDisplay(backgroundRenderTargetCamera.GetRenderTexture());
		}
		else
		{
			// When not live, the render target is copied once into a cached texture and then
			// released, so the result stays static.
			texture = backgroundRenderTargetCamera.WriteRenderTexture(texture);
			backgroundRenderTargetCamera.ReleaseTextures();
			support.ShowDefaultDisplay(texture);
		}
	}

	//Simulate for the amount of time specified.
	private void Render()
	{
		// Rounded up, so for example 2.5 seconds at 30 fps gives 75 steps and any fraction gives
		// one more step.
		int frames = Mathf.CeilToInt(simulateSeconds * simulationFPS);
		for (int x = 0; x < frames; ++x)
		{
			particleSystem.Simulate(simulationDeltaStep, true, false);
			backgroundRenderTargetCamera.Snapshot();
		}
	}
}
