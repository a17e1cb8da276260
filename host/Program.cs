using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

// The start: loads a scene by name, runs frames, and delivers a player's taps as typed lines:
//   <object path>                     clicks the Button on that object
//   <object path> <method> [argument] calls a script's method with SendMessage
//   show <object path>                prints the texts shown on that object and its children (or that a
//                                     CanvasGroup's alpha 0 fades it out)
//   key <key name>                    presses a key for one frame (e.g. "key escape", the back button)
//   press|release|tap <path> [x y]    the pointer down, up or both on that object at screen point x y
//   quit                              ends the program
// Usage: Host <scene> [seconds]   (without seconds it runs until "quit" or the end of the input)
public static class Program
{
	const float FrameTime = 1f / 30f;

	public static int Main(string[] args)
	{
		string scene = args.Length > 0 ? args[0] : "GeneratedMenu";
		double limit = args.Length > 1 ? double.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture) : double.MaxValue;
		var lines = new BlockingCollection<string>();
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();

		Scenes.Register();
		EngineLoop.LoadScene(scene);
		var clock = System.Diagnostics.Stopwatch.StartNew();
		double endAt = limit;
		while (Time.time < endAt)
		{
			while (lines.TryTake(out var line))
			{
				if (line.Trim() == "quit") endAt = 0;
				else if (line.StartsWith("show ")) Show(line.Substring(5).Trim());
				else if (line.StartsWith("key ")) Input.PressKey(line.Substring(4).Trim());
				else if (Pointer(line.Trim())) { }
				else if (line.Trim().Length > 0) Tap(line.Trim());
			}
			if (lines.IsCompleted && endAt == double.MaxValue) endAt = Time.time + 5;
			EngineLoop.Step(FrameTime);
			int wait = (int)(Time.frameCount * FrameTime * 1000 - clock.ElapsedMilliseconds);
			if (wait > 0) Thread.Sleep(wait);
		}
		EngineLoop.Broadcast("OnApplicationQuit");
		return 0;
	}

	// A CanvasGroup at alpha 0 on the object or above it shows none of it.
	static void Show(string path)
	{
		var target = EngineLoop.FindExisting(path);
		bool faded = false;
		for (var t = target?.transform; t != null; t = t.parent) faded |= t.gameObject.GetComponents<CanvasGroup>().Any(g => g.alpha == 0f);
		Debug.Log(path + ": " + (target == null ? "no active object" : faded ? "faded out" : string.Join(" | ", target.GetComponentsInChildren<Text>().Select(t => t.text))));
	}

	// press|release|tap <object path> [x y]: the pointer goes down, up or both at screen point x y (else where
	// it is) on that object, as the input module delivers it: a press selects the object if it is a
	// Selectable (else nothing), and the object's pointer handlers hear it.
	public static bool Pointer(string line)
	{
		var words = line.Split(' ').ToList();
		if (words[0] != "press" && words[0] != "release" && words[0] != "tap") return false;
		if (words.Count > 3 && float.TryParse(words[^2], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
		{
			Input.mousePosition = new Vector3(x, y, 0);
			words.RemoveRange(words.Count - 2, 2);
		}
		var target = EngineLoop.FindExisting(string.Join(" ", words.Skip(1)));
		if (target == null) { Debug.Log("no active object " + line); return true; }
		var data = new PointerEventData(EventSystem.current);
		if (words[0] != "release")
		{
			var selectable = target.GetComponents<Component>().OfType<Selectable>().FirstOrDefault(s => s.enabled && s.interactable);
			EventSystem.current?.SetSelectedGameObject(selectable != null ? target : null);
			foreach (var handler in target.GetComponents<Component>().OfType<IPointerDownHandler>()) handler.OnPointerDown(data);
		}
		if (words[0] != "press") foreach (var handler in target.GetComponents<Component>().OfType<IPointerUpHandler>()) handler.OnPointerUp(data);
		return true;
	}

	static void Tap(string line)
	{
		var words = line.Split(' ');
		int n = Enumerable.Range(1, words.Length).Reverse().FirstOrDefault(k => EngineLoop.FindExisting(string.Join(" ", words.Take(k))) != null);
		// Nothing active on the line's path: nothing is made there (a later line would find that blank object first).
		var target = n == 0 ? null : GameObject.Find(string.Join(" ", words.Take(n)));
		if (target == null) { Debug.Log("no active object " + line); return; }
		if (n == words.Length)
		{
			var button = target.GetComponent<Button>();
			// As the engine's event system does, an exception in a tap's listener is logged and the run goes on.
			if (button.interactable && button.isActiveAndEnabled) try { button.onClick.Invoke(); } catch (Exception e) { Debug.Log("Exception: " + e); }
		}
		else target.SendMessage(words[n], words.Length > n + 1 ? string.Join(" ", words.Skip(n + 1)) : null);
	}
}
