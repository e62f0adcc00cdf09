using System.IO.Compression;
using UnityEngine;
using Xunit;

// The engine stand-in's player loop and its statics are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Frames
{
	/// Runs frames as the example does (the first of no length, then 0.1 s each) until a level has
	/// loaded or the object is gone, with a touch in each frame of touchFrames; returns what each showed.
	public static List<(Texture2D texture, float alpha, Rect inset)> Run(GameObject go, params int[] touchFrames)
	{
		var shown = new List<(Texture2D, float, Rect)>();
		Application.loadedLevelName = null;
		for (var frame = 0; frame < 500 && go && Application.loadedLevelName == null; ++frame)
		{
			Input.touches = touchFrames.Contains(frame) ? [new Touch { phase = TouchPhase.Began }] : [];
			PlayerLoop.RunFrame(frame == 0 ? 0 : 0.1F);
			shown.Add((go.guiTexture.texture, go.guiTexture.color.a, go.guiTexture.pixelInset));
		}
		return shown;
	}
}

public class XMLParserTests
{
	[Fact]
	public void ParseString_GivesTheRootAttributesThenEachLogoInFileOrder()
	{
		var tags = new XMLParser().ParseString("<?xml version=\"1.0\"?>\n<logo_settings version=\"2\">\n"
			+ "\t<logo imageID=\"vendor\" imagePath=\"logo/v.png\" />\n\t<logo imageID=\"developer\" imagePath=\"logo/d.png\" />\n</logo_settings>");
		Assert.Equal(3, tags.Length);
		Assert.Equal("2", tags[0]["version"]);
		Assert.Equal(new object[] { "vendor", "logo/v.png", "developer", "logo/d.png" },
			tags.Skip(1).SelectMany(t => new[] { t["imageID"], t["imagePath"] }));
	}
}

public class AndroidLoaderTests
{
	static readonly string Assets = Path.Combine(AppContext.BaseDirectory, "../../../../src/Plugins/Android/assets/logo/");

	/// An object with AndroidLoader on an 800x480 screen, in an APK of the shipped logos and the given settings.
	static GameObject Splash(string settings, float minFadeTime = 0.5F)
	{
		var apk = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".apk");
		using (var zip = ZipFile.Open(apk, ZipArchiveMode.Create))
		{
			foreach (var png in Directory.GetFiles(Assets, "*.png"))
				zip.CreateEntryFromFile(png, "assets/logo/" + Path.GetFileName(png));
			if (settings != null)
				using (var writer = new StreamWriter(zip.CreateEntry("assets/logo/settings.xml").Open()))
					writer.Write(settings);
		}
		(Application.dataPath, Screen.width, Screen.height) = (apk, 800, 480);
		var go     = new GameObject();
		var loader = go.AddComponent<AndroidLoader>();
		(loader.sceneName, loader.minFadeTime) = ("game", minFadeTime);
		return go;
	}

	static string Settings => File.ReadAllText(Assets + "settings.xml");

	[Fact]
	public void ShowsEachLogoFittedWithItsFade_SkipsAnUnknownId_ThenLoadsTheScene()
	{
		var go    = Splash(Settings.Replace("\"publisher\"", "\"sponsor\""));
		var shown = Frames.Run(go).Where(f => f.texture != null).ToList();
		Assert.Equal(new[] { "256x128", "128x256" }, shown.Select(f => f.texture).Distinct().Select(t => t.width + "x" + t.height));
		var alpha = shown.Where(f => f.texture == shown[0].texture).Select(f => f.alpha).ToArray();
		Assert.Equal(0, alpha[0]);
		Assert.Equal(0.25F, alpha[5], 3);  // half of the fade-in
		Assert.Equal(0.5F, alpha[20], 3);  // the hold
		Assert.Equal(0.25F, alpha[35], 3); // half of the fade-out
		foreach (var (_, _, inset) in shown)
		{
			Assert.Equal((-inset.width / 2, -inset.height / 2), (inset.x, inset.y));
			Assert.True(inset.width <= 800 && inset.height <= 480 && (inset.width == 800 || inset.height == 480), inset.ToString());
		}
		Assert.Equal("game", Application.loadedLevelName);
		Assert.False(go.active);
	}

	[Fact]
	public void WithoutSettings_LoadsTheSceneWithNoTexture()
	{
		Assert.All(Frames.Run(Splash(null)), f => Assert.Null(f.texture));
		Assert.Equal("game", Application.loadedLevelName);
	}

	[Fact]
	public void Touch_WaitsOutMinFadeTime_TurnsTheFadeInAround_OrEndsTheHold()
	{
		// The first logo shows from frame 3; each case gives the alphas from the touch's frame on.
		foreach (var (touch, expected) in new[] {
			(5, new[] { 0.1F, 0.15F, 0.2F, 0.25F, 0.2F, 0.15F }), // waits out minFadeTime, then fades out
			(10, new[] { 0.35F, 0.3F, 0.25F }),                  // later in the fade-in: fades out from there
			(23, new[] { 0.5F, 0.45F, 0.4F }) })                 // in the hold: fades out at once
		{
			var alpha = Frames.Run(Splash(Settings, 0.45F), touch).Where(f => f.texture is { width: 256 }).Select(f => f.alpha).ToArray();
			for (var i = 0; i < expected.Length; ++i)
				Assert.Equal(expected[i], alpha[touch - 3 + i], 3);
		}
	}
}

public class BoomTests
{
	[Fact]
	public void ShowsOldIndexAtStart_ThenTheTileForTheTime_ThenIsDestroyed()
	{
		var go = new GameObject();
		go.AddComponent<Boom>().oldIndex = 4;
		var material = go.renderer.material;
		// A first frame of 0.45 s reaches tile 4 as well, so Update leaves what Start showed.
		PlayerLoop.RunFrame(0.45F);
		Assert.Equal(new Vector2(1 / 3F, 1 / 3F), material.GetTextureScale("_MainTex"));
		for (var tile = 4; tile < 9; ++tile)
		{
			Assert.True(go);
			Assert.Equal(tile % 3 / 3F, material.GetTextureOffset("_MainTex").x, 5);
			Assert.Equal(2 / 3F - tile / 3 / 3F, material.GetTextureOffset("_MainTex").y, 5);
			PlayerLoop.RunFrame(0.1F);
		}
		Assert.False(go);
	}
}

public class LoadTests
{
	[Fact]
	public void FirstLaunchWaitsFiveSeconds_SavesTheFlag_LaterLaunchesWaitATenth()
	{
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
		// Frames are 0 s, then 0.1 s each: the level loads in the frame at 5 s, then at 0.1 s.
		foreach (var frames in new[] { 51, 2 })
		{
			Assert.Equal(frames, Frames.Run(new GameObject().AddComponent<load>().gameObject).Count);
			Assert.Equal("game_iPad", Application.loadedLevelName);
		}
		Assert.Equal("yes", PlayerPrefs.GetString("of_approval_screen", "no"));
	}
}
