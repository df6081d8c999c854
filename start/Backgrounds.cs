using System;
using System.Linq;
using LibNoiseUnity;
using ParticlePlayground;
using UnityEngine;

/// <summary>
/// The procedural background of a scene: the kind named on the command line (--background), else the scene's default,
/// built with BackgroundSupport (camera, display quad, black overlay, colour range) the way the Unity scenes held them.
/// Kinds that need a LevelManager (BoxGrid, Hills) are built only where one exists; elsewhere the default stands in.
/// </summary>
public static class Backgrounds
{
	/// <summary>The names --background takes: each Background class without its "Background" prefix.</summary>
	public static readonly string[] Names = {
		"Blocks", "BoxGrid", "GradientSquares", "GradientSquaresNoise", "Hills", "Icosahedron", "Noise", "NoiseExperiments",
		"NoiseExperimentsV2", "PersistentParticleSystem", "PersistentParticleSystemPP", "Shards", "ShardStreams", "VoronoiNoise"
	};

	const string MenuDefault = "GradientSquaresNoise";
	const string GameDefault = "ShardStreams";

	/// <summary>For tests: the kind to build instead of the command line's (null: the command line's).</summary>
	public static string Kind { get; set; }

	/// <summary>
	/// Builds BackgroundSupport first. It then builds one object named "Background" plus the kind,
	/// which holds that kind's components and noise modules.
	/// </summary>
	public static void Create(string sceneName)
	{
		bool hasLevelManager = LevelManager.InstanceOptional != null;
		string asked = Kind ?? Program.Background;
		// Case is ignored on the command line, but the spelling from Names is kept, because the
		// switch and the object name compare it exactly. An unknown kind leaves null and falls to
		// the default below.
		string kind = asked == null ? null : Names.FirstOrDefault(name => string.Equals(name, asked, StringComparison.OrdinalIgnoreCase));
		if (asked != null && kind == null) {
			Debug.LogError("No background kind '" + asked + "'; the kinds are: " + string.Join(", ", Names));
		}
		// Without a LevelManager the default that replaces these kinds is always MenuDefault.
		if (!hasLevelManager && (kind == "BoxGrid" || kind == "Hills")) {
			Debug.Log("The " + kind + " background follows a level: the " + sceneName + " scene holds " + MenuDefault + ".");
			kind = null;
		}
		// With a LevelManager the default is ShardStreams, otherwise GradientSquaresNoise.
		kind = kind ?? (hasLevelManager ? GameDefault : MenuDefault);

		CreateSupport();
		GameObject background = Build.Object("Background" + kind);
		switch (kind) {
			case "Blocks": Blocks(background, hasLevelManager); break;
			case "BoxGrid": BoxGrid(background); break;
			case "GradientSquares": GradientSquares(background); break;
			case "GradientSquaresNoise": GradientSquaresNoise(background); break;
			case "Hills": Hills(background); break;
			case "Icosahedron": Icosahedron(background, hasLevelManager); break;
			case "Noise": Noise(background); break;
			case "NoiseExperiments": NoiseExperiments(background); break;
			case "NoiseExperimentsV2": NoiseExperimentsV2(background); break;
			case "PersistentParticleSystem": PersistentParticleSystem(background); break;
			case "PersistentParticleSystemPP": PersistentParticleSystemPP(background); break;
			case "Shards": Shards(background); break;
			case "ShardStreams": ShardStreams(background); break;
			case "VoronoiNoise": VoronoiNoise(background); break;
		}
		// A level's end builds the background anew, but BoxGrid follows the levels itself and point lights fade instead.
		if (kind != "BoxGrid" && background.GetComponent<BackgroundPartPointLightGroup>() == null) {
			Build.Add<BackgroundPartRefreshOnLevelChange>(background);
		}
	}

	// --- BackgroundSupport ---

	static void CreateSupport()
	{
		GameObject supportObject = Build.Object("BackgroundSupport");
		GameObject cameraObject = Build.Object("BackgroundCamera", supportObject.transform);
		Camera camera = SceneCommon.OrthographicCamera(cameraObject);

		// The overlay at z 1 lies nearer the camera than the display at z 50, so it covers the
		// display.
		MeshRenderer display = Display("BackgroundDisplay", cameraObject.transform, 50);
		MeshRenderer overlay = Display("BackgroundBlackOverlay", cameraObject.transform, 1);
		// The overlay starts clear, so the display shows through. Display gives each quad its own
		// material, so this colour reaches only the overlay.
		overlay.sharedMaterial.color = Color.clear;

		BackgroundSupport support = Build.Add<BackgroundSupport>(supportObject,
			"backgroundCamera", camera,
			"resultDisplayMaterialDefault", Placeholder("BackgroundDisplay"),
			"resultDisplay", display,
			"blackOverlay", overlay,
			"defaultColorRange", Colors(new Color(0.1f, 0.25f, 0.8f), new Color(0.45f, 0.15f, 0.7f), new Color(0.05f, 0.55f, 0.6f), new Color(0.85f, 0.4f, 0.15f)));
		// The overlay is sized only after the support component exists, since the scale is read
		// from it.
		overlay.transform.localScale = support.GetQuadScale();
	}

	/// <summary>
	/// A quad in front of the parent that shows its material's texture (no MeshFilter, so `objects` reports the texture).
	/// </summary>
	static MeshRenderer Display(string name, Transform parent, float z)
	{
		GameObject quad = Build.Object(name, parent);
		quad.transform.localPosition = new Vector3(0, 0, z);
		MeshRenderer renderer = quad.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = Placeholder(name);
		return renderer;
	}

	// --- the kinds ---

	/// <summary>
	/// The Menu's start from one screen-sized block, the Game's from a grid fill with gaps where the noise is high.
	/// </summary>
	static void Blocks(GameObject background, bool inGame)
	{
		// In game, the grid fill's pre-fill uses Voronoi noise at frequency 3 with a threshold of
		// 0.8 to 1, which gives the gaps.
		MeshBackground<BackgroundBlocks>(background, true,
			"initialCreation", inGame ? (BackgroundBlocksInitialCreation)Build.Add<BackgroundBlocksInitialCreationIterativeGridFill>(background,
				"cellSize", 1.5f, "overflow", 1f, "blockSizeCurve", Curve(0, 0, 1, 1), "extraSizeChance", 0.1f,
				"preFillGenerator", Module<LNGeneratorVoronoi>(background, "frequency", 3.0),
				"preFillThreshold", new BetweenFloat(0.8f, 1f), "offsetXY", 0.05f, "offsetZ", 0.3f)
				: Build.Add<BackgroundBlocksInitialCreationScreenSized>(background, "overflow", 2f),
			"spacing", 0.05f, "blacknessPercent", new BetweenFloat(0.1f, 0.7f), "iterations", 60);
		Build.Add<BackgroundBlocksModuleDivide>(background, "weight", 2f, "oneSideSizePercent", Curve(0, 0.3f, 1, 0.7f));
		Build.Add<BackgroundBlocksModuleSubdivide>(background);
		Build.Add<BackgroundBlocksModuleExtractFace>(background, "border", 0.3f, "addHeight", 0.5f);
		// Abs folds the ridged noise into non-negative values.
		PartNoise(background, Display("NoiseDisplay", background.transform, -2), Module<LNModifierAbs>(background, "sourceModule", Ridged(background, 4.0)));
		if (inGame) {
			// Point lights are added only in game, because they need the LevelManager. With them
			// the background is not rebuilt at a level's end (see Create).
			PointLights(background);
		}
	}

	static void BoxGrid(GameObject background)
	{
		MeshBackground<BackgroundBoxGrid>(background, true,
			"boxSize", 2f, "boxHeight", new BetweenFloat(1, 3), "boxColorEndBlackness", 0.6f, "heightChangeZeroTime", 0.5f,
			"heightChangeZeroEase", EaseType.EaseInQuad, "heightChangeEase", EaseType.EaseOutBack, "delayPerDistanceFromCenter", 0.05f,
			"zeroSizePercent", 0.8f, "useZeroColor", true, "zeroColor", new Color(0.2f, 0.2f, 0.2f));
	}

	static void GradientSquares(GameObject background)
	{
		MeshBackground<BackgroundGradientSquares>(background, false,
			"explosionMaxRadius", 4f, "explosionStrengthCurve", Curve(0, 1, 1, 0), "explosionStrengthRandomMultiplier", new BetweenFloat(0.5f, 1.5f),
			"explosionReadjustTime", new BetweenFloat(1, 2), "explosionReadjustCurve", Curve(0, 1, 1, 0));
	}

	static void GradientSquaresNoise(GameObject background)
	{
		MeshBackground<BackgroundGradientSquaresNoise>(background, false,
			"pointOffsetPercent", new BetweenFloat(0, 0.3f), "blacknessRandomDelta", 0.1f, "alphaStart", Curve(0, 0, 0.3f, 0.1f, 1, 1),
			"alphaDelta", 0.2f, "drawChance", Curve(0, 0.3f, 1, 1),
			"noiseModule", Module<LNModifierScaleBias>(background, "sourceModule", Ridged(background, 2.0, 3), "scale", 1.2, "bias", -0.1),
			"pointSizeMultiplier", new BetweenFloat(0.8f, 1.2f), "pointAngleOffsetPercent", new BetweenFloat(-0.2f, 0.2f));
	}

	static void Hills(GameObject background)
	{
		// The entity light handed to BackgroundHills as its prefab, placed at z -3 with intensity
		// 1.5.
		GameObject entityLight = Build.Prefab("EntityLight");
		entityLight.transform.position = new Vector3(0, 0, -3);
		entityLight.AddComponent<Light>().intensity = 1.5f;
		Build.Add<EntityLight>(entityLight);
		GameObject sun = Build.Object("HillsLight", background.transform);
		sun.transform.rotation = Quaternion.Euler(40, 20, 0);

		MeshBackground<BackgroundHills>(background, true,
			"entityLightPrefab", entityLight.GetComponent<EntityLight>(), "extraRasterSize", 2f, "rasterDistance", 2f,
			"pointOffsetPercent", new BetweenFloat(0, 0.3f), "hillOffset", new BetweenFloat(0, 1.5f),
			"useDirectionalLight", true, "directionalLight", sun.AddComponent<Light>(),
			"explosionStrengthByDistancePercent", Curve(0, 1, 1, 0), "explosionDelayByDistancePercent", Curve(0, 0, 1, 0.5f),
			"shatterRangeMultiplierByCaughtEnemyCount", Curve(1, 0.5f, 5, 1.5f), "shatterStrengthMultiplierByCaughtEnemyCount", Curve(1, 0.2f, 5, 0.8f),
			"shatterChanceByDistance", Curve(0, 1, 1, 0.2f), "shatterStrengthByDistancePercent", Curve(0, 1, 1, 0),
			"shatterDelayByDistancePercent", Curve(0, 0, 1, 0.3f), "shatterProgress", Curve(0, 0, 1, 1), "reformProgress", Curve(0, 1, 1, 0),
			"shatterTime", new BetweenFloat(0.2f, 0.4f), "reformDelayTime", new BetweenFloat(0.5f, 1), "reformTime", new BetweenFloat(1, 2),
			"shatterDeltaZOffset", -1f, "explosionTargetPosition", 3f, "explosionPullBackVelocityMultiplier", 3f);
	}

	static void Icosahedron(GameObject background, bool inGame)
	{
		MeshBackground<BackgroundIcosahedron>(background, true,
			"radius", 20f, "recursionLevel", 3, "randomOffset", 0.4f, "lineColor", (Color32)new Color(1, 1, 1, 0.3f), "lineWidth", 1.5f,
			"rotationSpeed", 2f, "cellColor", Colors(Color.black, new Color(0.3f, 0.3f, 0.3f)));
		if (inGame) {
			// The cells are black to grey, so the lights take the override colour to give the
			// scene its colour.
			PointLights(background, true);
		}
	}

	static void Noise(GameObject background)
	{
		Background<BackgroundNoise>(background, false);
		// Each layer is a child object of its own, so its noise modules and its display stay apart
		// from the other layer's.
		GameObject layer = Build.Object("NoiseLayer", background.transform);
		// Ridged noise at frequency 3, its input scaled by 2 on x and y, then passed through an
		// exponent.
		PartNoise(layer, Display("NoiseDisplay", layer.transform, 0),
			Module<LNModifierExponent>(layer, "sourceModule", Module<LNTransformerScalePoint>(layer, "sourceModule", Ridged(layer, 3.0), "x", 2.0, "y", 2.0)));
		layer = Build.Object("NoiseLayerSwirl", background.transform);
		PartNoise(layer, Display("NoiseDisplay", layer.transform, -1),
			Module<LNTransformerDisplace>(layer,
				"sourceModule", Module<LNTransformerRotatePoint>(layer, "sourceModule", Module<LNGeneratorSpheres>(layer, "frequency", 4.0), "zAngle", 30.0),
				"xDisplaceModule", Module<LNModifierScale>(layer, "sourceModule", Module<LNGeneratorVoronoi>(layer, "frequency", 4.0), "scale", 0.1),
				"yDisplaceModule", Module<LNModifierInvertInput>(layer, "sourceModule", Ridged(layer, 2.0, 2)),
				"zDisplaceModule", Module<LNTransformerTranslatePoint>(layer, "sourceModule", Ridged(layer, 2.0, 2))));
	}

	static void NoiseExperiments(GameObject background)
	{
		// The curve keeps -1 and 1 in place. Its middle slope is 0.6 / 0.3 = 2 against 0.4 / 0.7 ≈
		// 0.57 at the ends, so it stretches values near zero and squeezes the extremes.
		Background<BackgroundNoiseExperiments>(background, false,
			"resolutionDivisorPower", 3, "frequency", 4.0, "octaves", 3, "gradient", Colors(Color.black, new Color(0.2f, 0.4f, 0.8f), Color.white),
			"useCurve", true, "curve", Curve(-1, -1, -0.3f, -0.6f, 0.3f, 0.6f, 1, 1), "frequency2", 8.0, "octaves2", 2, "frequency3", 2.0,
			"octaves3", 2, "turbulenceFrequency", 4.0, "turbulencePower", 0.05, "turbulenceRoughness", 2, "blackness", 0.2f);
	}

	static void NoiseExperimentsV2(GameObject background)
	{
		Background<BackgroundNoiseExperimentsV2>(background, false,
			"resolutionDivisorPower", 3, "gradient", Colors(Color.black, new Color(0.6f, 0.2f, 0.5f), new Color(1, 0.9f, 0.7f)), "blackness", 0.1f,
			"noiseModule", Module<LNModifierCurve>(background, "sourceModule", Module<LNSelectorSelect>(background,
				"sourceModule", Ridged(background, 3.0, 4),
				"sourceModule2", Module<LNTransformerFastTurbulence>(background, "sourceModule", Module<LNGeneratorSpheres>(background, "frequency", 4.0), "frequency", 4.0, "power", 0.1, "roughness", 2),
				"controlModule", Module<LNGeneratorVoronoi>(background, "frequency", 3.0),
				"edgeFalloff", 0.1, "lowerBound", 0.0)));
	}

	/// <summary>Baked: simulated ahead on each refresh, accumulated additively, copied into a texture.</summary>
	static void PersistentParticleSystem(GameObject background)
	{
		// 2 s at 30 fps is 60 steps simulated ahead on each refresh, added into the render target.
		Background<BackgroundPersistentParticleSystem>(background, false,
			"simulate", true, "simulateSeconds", 2f, "simulationFPS", 30f,
			"backgroundRenderTargetCamera", RenderTargetCamera(background), "backgroundRenderTargetCameraConfiguration", RenderTargetConfiguration(BackgroundRenderTargetCameraMode.Additive),
			"particleSystem", Particles(background));
	}

	/// <summary>Live: the Particle Playground system simulated at a set rate every frame into the render texture shown.</summary>
	static void PersistentParticleSystemPP(GameObject background)
	{
		// The Playground component sits on the same object as the ParticleSystem that Particles
		// builds.
		PlaygroundParticlesC playground = Build.Add<PlaygroundParticlesC>(Particles(background).gameObject, "lifetimeColor", Colors(new Color(0.4f, 0.7f, 1f), Color.white));
		// 1 s at 30 fps is 30 steps ahead. The render target is overwritten, not accumulated.
		Background<BackgroundPersistentParticleSystemPP>(background, false,
			"simulate", true, "simulateSeconds", 1f, "simulationFPS", 30f, "live", true,
			"backgroundRenderTargetCamera", RenderTargetCamera(background), "backgroundRenderTargetCameraConfiguration", RenderTargetConfiguration(BackgroundRenderTargetCameraMode.Overwrite),
			"particleSystemPP", playground);
	}

	static void Shards(GameObject background)
	{
		MeshBackground<BackgroundShards>(background, false,
			"colorAlpha", new BetweenFloat(0.1f, 0.6f), "pointOffsetPercent", new BetweenFloat(0, 0.3f), "noiseAngleRotations", 1f,
			"triangleSizeSide", new BetweenFloat(0.2f, 0.8f), "triangleSizeLength", new BetweenFloat(0.4f, 1.5f),
			"triangleSidePointOffset", new BetweenFloat(0, 0.3f), "triangleAngleOffsetRad", new BetweenFloat(0, 0.5f), "overflow", 1f,
			"noiseModule", Module<LNModifierClamp>(background, "sourceModule", Module<LNModifierScale>(background,
				"sourceModule", Module<LNTransformerTurbulence>(background, "sourceModule", Ridged(background, 2.0, 3), "frequency", 3.0, "power", 0.1, "roughness", 2),
				"scale", 1.3)));
	}

	/// <summary>The heading is steered by a zero-centred blend of a ridged noise and an inverted one.</summary>
	static void ShardStreams(GameObject background)
	{
		MeshBackground<BackgroundShardStreams>(background, false,
			"overflow", 2f,
			"noiseModule", Module<LNSelectorBlend>(background, "sourceModule", Ridged(background, 1.0, 3),
				"sourceModule2", Module<LNModifierInvertOutput>(background, "sourceModule", Ridged(background, 1.0, 3)),
				"weightModule", Module<LNGeneratorSpheres>(background, "frequency", 0.5)));
	}

	static void VoronoiNoise(GameObject background)
	{
		MeshBackground<BackgroundVoronoiNoise>(background, false,
			"extraRasterSize", 1f, "rasterDistance", 2f, "pointOffsetPercent", new BetweenFloat(0, 0.35f), "colorBlackness", new BetweenFloat(0.2f, 0.9f));
		// The control points ascend from -1 to 1.
		PartNoise(background, Display("NoiseDisplay", background.transform, -1),
			Module<LNModifierTerrace>(background, "sourceModule", Ridged(background, 3.0), "controlPoints", new double[] { -1, -0.3, 0.4, 1 }));
	}

	// --- parts ---

	static T Background<T>(GameObject background, bool perspective, params object[] fields) where T : Background
	{
		// Orthographic unless the kind asks for perspective.
		var cameraConfiguration = Build.Set(new CameraConfiguration(), "orthographic", !perspective);
		// Name/value pairs: the two shared fields come first, then the kind's own. Every kind gets
		// a BackgroundColorGeneratorRange.
		return Build.Add<T>(background, new object[] { "cameraConfiguration", cameraConfiguration, "colorGenerator", new BackgroundColorGeneratorRange() }.Concat(fields).ToArray());
	}

	/// <summary>A background that bakes a mesh: its MeshFilter and MeshRenderer come first.</summary>
	static T MeshBackground<T>(GameObject background, bool perspective, params object[] fields) where T : Background
	{
		background.AddComponent<MeshFilter>();
		background.AddComponent<MeshRenderer>().sharedMaterial = Placeholder("Background");
		return Background<T>(background, perspective, fields);
	}

	/// <summary>
	/// A noise texture layer shown on its own quad, coloured by the background's colour, built at once on each refresh (no
	/// swap texture: that shows a texture only from the second refresh on, and no editor pass bakes a first one here).
	/// </summary>
	static void PartNoise(GameObject gameObject, MeshRenderer display, LNModule noiseModule)
	{
		Build.Add<BackgroundPartNoise>(gameObject, "noiseDisplay", display, "noiseDisplayShader", Shader.Find("Particles/Additive"),
			"resolutionDivisorPower", 4, "noiseGradientColorMode", 1 /* OverwriteColorValues */, "overwriteBlackness", 0.3f, "useSwap", false,
			"noiseGradient", Colors(Color.black, Color.white), "noiseModule", noiseModule);
	}

	/// <summary>
	/// Point lights that fade and move when a level ends (they need the LevelManager); a background with no colour of
	/// its own has them take the override colour.
	/// </summary>
	static void PointLights(GameObject background, bool overrideColor = false)
	{
		GameObject light = Build.Object("PointLight", background.transform);
		Build.Add<BackgroundPartPointLightGroup>(background, "overrideColor", overrideColor, "pointLightCount", 3, "fullPointLightIntensity", 2f, "pointLights", new[] { light.AddComponent<Light>() },
			"pointLightHeight", -5f, "pointLightRange", 30f, "pointLightDistribution", Curve(0, 0.3f, 1, 1),
			"pointLightFadeOutCurve", Curve(0, 1, 1, 0), "pointLightFadeInCurve", Curve(0, 0, 1, 1));
	}

	static BackgroundRenderTargetCamera RenderTargetCamera(GameObject background)
	{
		GameObject cameraObject = Build.Object("RenderTargetCamera", background.transform);
		cameraObject.AddComponent<Camera>().orthographicSize = 10;
		return Build.Add<BackgroundRenderTargetCamera>(cameraObject, "additiveMaterial", Placeholder("Additive"));
	}

	static RenderTargetCameraConfiguration RenderTargetConfiguration(BackgroundRenderTargetCameraMode mode)
	{
		return Build.Set(new RenderTargetCameraConfiguration(), "mode", mode);
	}

	static ParticleSystem Particles(GameObject background)
	{
		ParticleSystem particles = Build.Particles(Build.Object("Particles", background.transform));
		// 40 particles a second, each living 1.5 s, keep about 60 alive once steady.
		particles.transform.localPosition = new Vector3(0, -8, 0);
		particles.emissionRate = 40;
		particles.startLifetime = 1.5f;
		return particles;
	}

	// --- noise modules: each an LNModule component on the object, wired by reference as in the inspector ---

	static T Module<T>(GameObject gameObject, params object[] fields) where T : LNModule
	{
		// A new component on each call, so a module fed into two others must be passed as the same
		// reference.
		return Build.SetFields(gameObject.AddComponent<T>(), fields);
	}

	static LNGeneratorRidgedMulti Ridged(GameObject gameObject, double frequency, int octaveCount = 6)
	{
		// Without an octave count, six octaves.
		return Module<LNGeneratorRidgedMulti>(gameObject, "frequency", frequency, "octaveCount", octaveCount);
	}

	// --- values ---

	static Material Placeholder(string name)
	{
		// A new material on each call, so no two objects share one.
		return new Material(Shader.Find("Unlit/Transparent")) { name = name };
	}

	/// <summary>Colours spread evenly over 0..1, opaque.</summary>
	static Gradient Colors(params Color[] colors)
	{
		var gradient = new Gradient();
		// Keys sit at i / (n - 1): three colours land at 0, 0.5 and 1, and a single colour at 0.
		gradient.SetKeys(colors.Select((color, i) => new GradientColorKey(color, colors.Length == 1 ? 0 : (float)i / (colors.Length - 1))).ToArray(),
			new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
		return gradient;
	}

	/// <summary>A curve through (time, value) pairs, straight between them.</summary>
	static AnimationCurve Curve(params float[] timesAndValues)
	{
		// Integer division, so an odd trailing number is ignored.
		int count = timesAndValues.Length / 2;
		var keys = new Keyframe[count];
		for (int i = 0; i < count; i++) {
			// The first key's in-slope and the last key's out-slope are 0. Inner keys take the
			// slope of the segment on each side, so the curve runs straight between keys. Curve(0,
			// 0.3, 1, 1) gives slope 0.7 at both keys.
			float inSlope = i > 0 ? Slope(timesAndValues, i - 1) : 0;
			float outSlope = i < count - 1 ? Slope(timesAndValues, i) : 0;
			keys[i] = new Keyframe(timesAndValues[i * 2], timesAndValues[i * 2 + 1], inSlope, outSlope);
		}
		return new AnimationCurve(keys);
	}

	static float Slope(float[] timesAndValues, int segment)
	{
		// Rise over run from key segment to segment + 1. Two keys at the same time give an
		// infinite or NaN float slope, not an exception.
		return (timesAndValues[segment * 2 + 3] - timesAndValues[segment * 2 + 1]) / (timesAndValues[segment * 2 + 2] - timesAndValues[segment * 2]);
	}
}
