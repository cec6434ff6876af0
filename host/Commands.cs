// The start's commands: one typed line (click, tap, back, wait, focus, dialog, show, quit) is run
// against the player loop, and what it printed is handed back. Paths are object names joined by
// '/', from a scene root or any shorter suffix that names one object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DorviNex;
using FensaTra;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Commands
{
	public const int FramesPerSecond = 60;
	// Frames let run after a click, tap, back, focus or dialog so that the UI settles.
	public static int SettleFrames = 5;
	static int _logShown;

	static Commands()
	{
		ServiceLog.Resetting += () => _logShown = 0;
	}

	public static string Run(string line)
	{
		var output = new StringWriter();
		TextWriter stdout = Console.Out, stderr = Console.Error;
		Console.SetOut(output);
		Console.SetError(output);
		try
		{
			Do(line.Trim());
		}
		catch (Exception e)
		{
			Console.WriteLine("error: " + e.Message);
		}
		finally
		{
			Console.SetOut(stdout);
			Console.SetError(stderr);
		}
		return output.ToString();
	}

	// Runs n frames of the player loop at 60 frames a second of game time. Each frame also lets a
	// millisecond of real time pass, so that answers of the promotion server (WWW runs on a thread)
	// arrive within a wait as they would in a running game.
	public static void Frames(int n)
	{
		for (int i = 0; i < n && !Engine.Quit; i++)
		{
			Engine.Step(1f / FramesPerSecond);
			System.Threading.Thread.Sleep(1);
		}
	}

	static void Do(string line)
	{
		string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "wait":
				Frames((int)Math.Round(double.Parse(arg, CultureInfo.InvariantCulture) * FramesPerSecond));
				return;
			case "show":
				Show();
				return;
			case "quit":
				Engine.Quit = true;
				return;
			case "click":
			case "tap":
				GameObject target = Find(arg);
				if (target == null || !Press(target)) return;
				Console.WriteLine((words[0] == "tap" ? "tapped " : "clicked ") + arg);
				break;
			case "back":
				Input.PressKey(KeyCode.Escape);
				Console.WriteLine("pressed Back");
				break;
			case "focus":
				Engine.SetFocus(arg != "off");
				Console.WriteLine("focus " + (arg != "off" ? "on" : "off"));
				break;
			case "dialog":
				Console.WriteLine(HEPlatform.OpenDialog == null ? "no dialog is open" : "answered the dialog with " + arg);
				HEPlatform.AnswerDialog(int.Parse(arg));
				break;
			default:
				Console.WriteLine("commands: click <path>, tap <path>, back, wait <seconds>, focus off|on, dialog <n>, show, quit");
				return;
		}
		Frames(SettleFrames);
	}

	// Presses what is at g as a finger would: the tap area's pointer events, then the Button's click
	// or the Toggle's flip.
	static bool Press(GameObject g)
	{
		Button button = g.GetComponent<Button>();
		Toggle toggle = g.GetComponent<Toggle>();
		EventTrigger trigger = g.GetComponent<EventTrigger>();
		WindowBase cover = Object.FindObjectOfType<UIManager>().windowContainer.GetComponentsInChildren<WindowBase>()
			.LastOrDefault(w => !(w is NotificationBar));
		CanvasGroup group = Passing(g.transform);
		string why = !g.activeInHierarchy ? "is not shown" : Blocked() ? "cannot be touched now (the touch mask is on)"
			: group != null ? "cannot be touched now (its CanvasGroup " + group.name + " does not block raycasts)"
			: cover != null && !Inside(g.transform, cover.transform) ? "is under the " + cover.name + " window"
			: button == null && toggle == null && trigger == null ? "is neither a button nor a tap area"
			: button != null && !button.interactable || toggle != null && !toggle.interactable ? "is disabled" : null;
		if (why != null)
		{
			Console.WriteLine(Short(g) + " " + why);
			return false;
		}
		// Unity selects what the finger went down on (nothing for a plain area) and the mouse is down for a frame.
		if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(button != null || toggle != null ? g : null);
		Input.PressMouse();
		if (trigger != null)
		{
			var data = new PointerEventData(EventSystem.current);
			trigger.OnPointerDown(data);
			trigger.OnPointerUp(data);
			trigger.OnPointerClick(data);
		}
		if (button != null) button.onClick.Invoke();
		if (toggle != null) toggle.isOn = !toggle.isOn;
		return true;
	}

	static bool Inside(Transform t, Transform root)
	{
		return t != null && (t == root || Inside(t.parent, root));
	}

	// The CanvasGroup on t or above it that lets touches pass through (blocksRaycasts off), if any.
	static CanvasGroup Passing(Transform t)
	{
		CanvasGroup group = t == null ? null : t.GetComponent<CanvasGroup>();
		return t == null || group != null && !group.blocksRaycasts ? group : Passing(t.parent);
	}

	static bool Blocked()
	{
		UIManager ui = Object.FindObjectOfType<UIManager>();
		return ui != null && ui.touchMask != null && ui.touchMask.activeInHierarchy;
	}

	// The scene object whose path ends with the given names; an active one is preferred.
	static GameObject Find(string path)
	{
		string[] names = path.Trim('/').Split('/');
		List<GameObject> hits = Engine.SceneObjects().Where(g => Ends(g, names)).ToList();
		if (hits.Count > 1 && hits.Any(g => g.activeInHierarchy)) hits = hits.Where(g => g.activeInHierarchy).ToList();
		if (hits.Count == 1) return hits[0];
		Console.WriteLine(hits.Count == 0 ? "nothing is called " + path : path + " could be " + string.Join(" or ", hits.Take(4).Select(FullPath)));
		return null;
	}

	// Whether the object's path ends with the names; "name#n" is the n-th child of that name.
	static bool Ends(GameObject g, string[] names)
	{
		Transform t = g.transform;
		for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
			if (t == null || Name(t) != names[i] && t.name != names[i]) return false;
		return true;
	}

	static string Name(Transform t)
	{
		if (t.parent == null) return t.name;
		int same = 0, index = 0;
		foreach (Transform sibling in t.parent)
		{
			if (sibling.name != t.name) continue;
			same++;
			if (sibling == t) index = same;
		}
		return same > 1 ? t.name + "#" + index : t.name;
	}

	static string FullPath(GameObject g)
	{
		return g.transform.parent == null ? g.name : FullPath(g.transform.parent.gameObject) + "/" + Name(g.transform);
	}

	// The shortest end of the object's path that names it alone.
	static string Short(GameObject g)
	{
		string[] names = FullPath(g).Split('/');
		List<GameObject> all = Engine.SceneObjects().ToList();
		for (int k = 1; k < names.Length; k++)
		{
			string[] end = names.Skip(names.Length - k).ToArray();
			if (all.Count(o => Ends(o, end)) == 1) return string.Join("/", end);
		}
		return string.Join("/", names);
	}

	// What a player would see: the open screens and windows with their texts, pictures, buttons and
	// tap areas, the open device dialog, then the game's state and what the stand-ins were asked.
	static void Show()
	{
		UIManager ui = Object.FindObjectOfType<UIManager>();
		foreach (Transform layer in new Transform[] { ui.panelContainer, ui.windowContainer, ui.frontPanelContainer })
			foreach (Transform screen in layer)
				if (screen.gameObject.activeInHierarchy && screen.GetComponent<UIBase>() != null)
				{
					Console.WriteLine("[" + screen.name + "]");
					Describe(screen);
				}
		HEPlatform.Dialog dialog = HEPlatform.OpenDialog;
		if (dialog != null)
			Console.WriteLine("device dialog: \"" + dialog.Message + "\"  " + string.Join("  ", dialog.Buttons.Select((b, i) => b == "" ? null : "dialog " + i + " = " + b).Where(b => b != null)));
		if (Blocked()) Console.WriteLine("touch: blocked for now (wait)");

		GameManager game = Object.FindObjectOfType<GameManager>();
		PlayerData player = game.playerData;
		LevelData level = game.levelData;
		Console.WriteLine("game: " + game.gameStatus + (Time.timeScale != 1 ? " (time runs at " + Time.timeScale.ToString("0.00", CultureInfo.InvariantCulture) + ")" : "") + (level == null ? "" : string.Format(CultureInfo.InvariantCulture,
			"  level {0} ({1}-{2}): time {3:0.0} s of {4:0} advised, roses {5}/{6}, hearts {7}/{8}{9}", level.name, level.chapter, level.levelInChapter,
			level.clearTime, level.advisedClearTime, level.collectionNum + level.unSavedCollectionNum, level.advisedCollectionNum, level.curLife, level.totalLife,
			level.checkPointExist ? ", checkpoint " + level.checkPoint : "")));
		PlayerController runner = game.curPlayerCtrl;
		if (runner != null)
		{
			Vector3 p = runner.transform.position;
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "player: at ({0:0.00}, {1:0.00}, {2:0.00}) heading {3}, a tap turns {4}{5}",
				p.x, p.y, p.z, runner.curDirection, runner.rotateDirection, runner.alive ? "" : ", not running"));
		}
		float next = player.energyRecLeftSec;
		Console.WriteLine("energy " + player.intEnergy + "/" + player.totalEnergy + (next > 0 ? " (+1 in " + CommonFunc.TransSecondToString(next) + ")" : "")
			+ ", stars " + player.AllStar() + ", levels passed " + player.PassedLevelQty() + ", coat " + player.characterId);
		AudioSource music = Object.FindObjectOfType<SoundManager>().musicAudioSource;
		Console.WriteLine("music: " + (music.isPlaying && music.clip != null ? music.clip.name : "none") + ", sound " + (player.isSoundEnable ? "on" : "off")
			+ ", music " + (player.isMusicEnable ? "on" : "off") + ", font " + ui.currentFont.name + (Object.FindObjectOfType<CharacterManager>().stage.activeSelf ? ", coat stage shown" : ""));

		List<string> log = ServiceLog.Entries;
		for (int i = _logShown; i < log.Count; )
		{
			int same = 1;
			while (i + same < log.Count && log[i + same] == log[i]) same++;
			Console.WriteLine("  " + log[i] + (same > 1 ? "  (x" + same + ")" : ""));
			i += same;
		}
		_logShown = log.Count;
	}

	static void Describe(Transform t)
	{
		GameObject g = t.gameObject;
		Button button = g.GetComponent<Button>();
		Toggle toggle = g.GetComponent<Toggle>();
		EventTrigger trigger = g.GetComponent<EventTrigger>();
		Text text = g.GetComponent<Text>();
		Image image = g.GetComponent<Image>();
		if (button != null) Console.WriteLine("  click " + Short(g) + (button.interactable ? "" : "  (disabled)"));
		else if (toggle != null) Console.WriteLine("  click " + Short(g) + (toggle.isOn ? "  [on]" : "  [off]"));
		else if (trigger != null && trigger.triggers.Any(e => e.eventID == EventTriggerType.PointerDown || e.eventID == EventTriggerType.PointerClick))
			Console.WriteLine("  tap " + Short(g));
		else if (image != null && image.sprite != null) Console.WriteLine("  picture " + Short(g) + ": " + image.sprite.name);
		if (text != null && text.text != "") Console.WriteLine("  \"" + text.text.Replace("\n", "\\n") + "\"  (" + g.name + ")");
		foreach (Transform child in t)
			if (child.gameObject.activeSelf) Describe(child);
	}
}
