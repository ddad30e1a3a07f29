using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part of the engine: it registers the scenes, starts at scene 0, runs frames of 1/30 s and delivers the
/// player's taps, drags, swipes and keys, as commands: tap NAME, drag X Y DX DY, swipe NAME DX DY, key NAME,
/// wait SECONDS, background, foreground, show.
/// </summary>
public class Host
{
	public const float FrameTime = 1f / 30;

	public Host(string saveFolder)
	{
		Engine.Reset();
		Application.persistentDataPath = Path.GetFullPath(saveFolder);
		Scenes.Register();
		SceneManager.LoadScene(0);
		Engine.Frame(FrameTime);
	}

	/// <summary>Runs one command and returns what it prints.</summary>
	public string Run(string command)
	{
		string[] w = command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return string.Empty;
		switch (w[0])
		{
			case "tap":
				GameObject o = Find(w[1]);
				if (o == null) return "no active object " + w[1] + "\n";
				foreach (IPointerClickHandler h in o.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
				break;
			case "drag":
				return Drag(int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3]), int.Parse(w[4]));
			case "swipe":
				GameObject s = Find(w[1]);
				if (s == null) return "no active object " + w[1] + "\n";
				foreach (IPointerDownHandler h in s.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData());
				Vector2 to = new Vector2(Number(w[2]), Number(w[3]));
				foreach (IPointerUpHandler h in s.GetComponents<IPointerUpHandler>()) h.OnPointerUp(new PointerEventData { position = to });
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
				Engine.Frame(FrameTime);
				break;
			case "wait":
				for (int i = (int)Math.Ceiling(Number(w[1]) / FrameTime - 0.01f); i > 0; i--) Engine.Frame(FrameTime);
				break;
			case "background":
				Engine.ApplicationPause(true);
				break;
			case "foreground":
				Engine.ApplicationPause(false);
				break;
			case "show":
				return Show();
			default:
				return "unknown command " + w[0] + "\n";
		}
		return string.Empty;
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>The active object of that name, the newest first.</summary>
	public static GameObject Find(string name)
	{
		var all = Engine.AllObjects();
		for (int i = all.Count - 1; i >= 0; i--)
		{
			if (all[i].name == name && all[i].activeInHierarchy) return all[i];
		}
		return null;
	}

	/// <summary>Drags the cell at grid X,Y by DX,DY cells, in steps of a tenth of a cell.</summary>
	static string Drag(int x, int y, int dx, int dy)
	{
		Game game = UnityEngine.Object.FindObjectOfType<Game>();
		Cell cell = game == null ? null : game[x, y];
		if (cell == null || !cell.canvasGroup.blocksRaycasts) return "no cell to drag at " + x + "," + y + "\n";
		Vector2 size = game.me.rect.size;
		Vector2 step = new Vector2(dx * size.x / game.sizeX, dy * size.y / game.sizeY) * (cell.canvas.scaleFactor / 10);
		cell.OnBeginDrag(new PointerEventData());
		for (int i = 0; i < 10; i++)
		{
			cell.OnDrag(new PointerEventData { delta = step });
		}
		cell.OnEndDrag(new PointerEventData());
		return string.Empty;
	}

	/// <summary>The active scene, each active object with its text, toggle or image, the board and the player prefs.</summary>
	public static string Show()
	{
		StringBuilder b = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
		foreach (GameObject o in Engine.AllObjects())
		{
			if (o.transform.parent == null) Describe(o.transform, 0, b);
		}
		Game game = UnityEngine.Object.FindObjectOfType<Game>();
		if (game != null && game.cells != null)
		{
			b.Append("board\n");
			for (int y = game.sizeY - 1; y >= 0; y--)
			{
				for (int x = 0; x < game.sizeX; x++)
				{
					Cell c = game[x, y];
					b.Append(c == null ? " ." : c.color.ToString().PadLeft(2));
				}
				b.Append("\n");
			}
		}
		string prefs = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
		b.Append("prefs\n").Append(File.Exists(prefs) ? File.ReadAllText(prefs) : string.Empty);
		return b.ToString();
	}

	static void Describe(Transform t, int depth, StringBuilder b)
	{
		if (!t.gameObject.activeInHierarchy) return;
		b.Append(new string(' ', depth * 2)).Append(t.name);
		Text text = t.GetComponent<Text>();
		if (text != null && text.enabled) b.Append(" \"").Append(text.text).Append('"');
		Toggle toggle = t.GetComponent<Toggle>();
		if (toggle != null) b.Append(toggle.isOn ? " [on]" : " [off]");
		Image image = t.GetComponent<Image>();
		if (image != null && image.enabled && image.sprite != null) b.Append(" <").Append(image.sprite.name).Append('>');
		RawImage raw = t.GetComponent<RawImage>();
		if (raw != null && raw.enabled && raw.texture != null) b.Append(" <").Append(raw.texture.name ?? "image").Append('>');
		b.Append('\n');
		for (int i = 0; i < t.childCount; i++) Describe(t.GetChild(i), depth + 1, b);
	}
}
