// The engine's part and no more: puts one script of src/ on a new GameObject, runs frames (the first at
// 0 s and of no length, then one each 0.1 s) and prints a line a frame of what the object shows, until
// a level has loaded or the object is destroyed.
using System.IO.Compression;
using UnityEngine;

var          go      = new GameObject();
var          touches = new List<int>();
Func<string> show    = () => "";
switch (args.FirstOrDefault())
{
	case "splash":
		var apk = Path.Combine(Path.GetTempPath(), "splash.apk");
		File.Delete(apk);
		ZipFile.CreateFromDirectory(args[1], apk);
		(Application.dataPath, Screen.width, Screen.height) = (apk, 800, 480);
		go.AddComponent<AndroidLoader>().sceneName = "game";
		touches.AddRange(args.Skip(2).Select(s => (int)Math.Round(double.Parse(s) * 10)));
		show = () => go.guiTexture.texture is { } t
			? $"{t.width}x{t.height} alpha {go.guiTexture.color.a:0.00} inset {go.guiTexture.pixelInset}"
			: "no texture";
		break;
	case "boom":
		go.AddComponent<Boom>().oldIndex = args.Length > 1 ? int.Parse(args[1]) : 0;
		var material = go.renderer.material;
		string Pair(Vector2 v) => $"({v.x:0.###}, {v.y:0.###})";
		show = () => $"offset {Pair(material.GetTextureOffset("_MainTex"))} scale {Pair(material.GetTextureScale("_MainTex"))}";
		break;
	case "load":
		go.AddComponent<load>();
		break;
	default:
		Console.WriteLine("usage: splash FOLDER [SECONDS...] | boom [OLD_INDEX] | load");
		return 2;
}
for (var frame = 0; go && Application.loadedLevelName == null; ++frame)
{
	Input.touches = touches.Contains(frame) ? [new Touch { phase = TouchPhase.Began }] : [];
	PlayerLoop.RunFrame(frame == 0 ? 0 : 0.1F);
	Console.WriteLine($"{frame / 10.0:0.0}s {show()}");
}
Console.WriteLine(go ? "level loaded: " + Application.loadedLevelName : "object destroyed");
return 0;
