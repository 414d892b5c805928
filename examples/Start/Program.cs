/*
 * Turns the console into the game's screen and mouse. Command-line options are read and handed to
 * Scenes.Register, the game system's scene is loaded, and half a second of frames runs before the
 * first screen is printed. Each typed line then goes through Execute and Perform. Perform either
 * handles run, drag or screen itself, or hands the line to Call, which finds a method and a target
 * object by reflection. After every line the result is printed, followed by the names of any clips
 * the audio source played meanwhile, and the screen is printed again when the active scene
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

// The start: the host's part. It registers the scenes, boots the game system's scene and runs frames, standing in
// for the screen and the mouse with typed lines, until the game quits or the input ends.
public static class Program
{
	/// <summary>
	/// Length of one simulated frame, about 0.0333 s, passed as the step to every Host.Run call
	/// here.
	/// </summary>
	const float C_FRAME = 1f / 30f;

	public static int Main(string[] args)
	{
		// An unknown mode name makes Enum.Parse throw here, before any scene is registered,
		// because nothing catches it.
		RunMode runMode = RunMode.standalone;
		int modeIndex = Array.IndexOf(args, "--run-mode");
		// The option counts only when a value follows it, so a trailing "--run-mode" leaves the
		// default.
		if (modeIndex >= 0 && modeIndex + 1 < args.Length)
			runMode = Enum.Parse<RunMode>(args[modeIndex + 1]);
		// Values set in the inspector that no panel sets
		int buildIndex = Array.IndexOf(args, "--latest-game-build");
		// Empty when the option is missing or has no value after it.
		string latestGameBuildID = buildIndex >= 0 && buildIndex + 1 < args.Length ? args[buildIndex + 1] : string.Empty;
		// Collects each argument that directly follows a "--debug", so "--debug A --debug B" gives
		// { A, B }; the i > 0 test keeps args[i - 1] in range.
		string[] debugSettings = args.Where((arg, i) => i > 0 && args[i - 1] == "--debug").ToArray();

		// As a Unity player, the game runs in its own folder.
		Directory.SetCurrentDirectory(AppContext.BaseDirectory);
		// Registration must come before LoadScene, because it installs the builder that the load
		// calls by name.
		Scenes.Register(runMode, latestGameBuildID, debugSettings);
		SceneManager.LoadScene(GameConstants.C_GAME_SYSTEM_SCENE);
		// Runs frames so the loaded scene's objects have started before the first screen is
		// printed.
		Host.Run(0.5f, C_FRAME);

		Console.WriteLine("Run mode " + runMode + ". Type lines:");
		Console.WriteLine("  Type.Method args...      calls that public method on the first active object of the type");
		Console.WriteLine("  Type[name].Method args   ... on the active object of the type with that name");
		Console.WriteLine("  run <seconds>            runs the game for that long");
		Console.WriteLine("  drag <dx> <dy>           drags the mouse with its button down");
		Console.WriteLine("  screen                   prints the visible panels, their labels and the level");
		Console.WriteLine("The mouse on the level's grid: Player.HoverCell x y, Player.ClickCell x y, Player.CancelPlacement");
		Console.WriteLine(Screen());

		string line;
		// The loop also ends when ReadLine returns null at the end of input, so piped input stops
		// cleanly once it runs out.
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			// The scene name is taken before the line runs so that a scene change caused by the
			// line can be spotted afterwards.
			string scene = SceneManager.GetActiveScene().name;
			Console.WriteLine("> " + line);
			Console.WriteLine(Execute(line.Trim()));
			if (SceneManager.GetActiveScene().name != scene)
				Console.WriteLine(Screen());
		}
		return 0;
	}

	// The line's result, then the sounds played while it ran.
	public static string Execute(string line)
	{
		// The audio source's played list only grows, so its count before the line marks where the
		// new clips begin. For example, with 3 clips before and 5 after, two "played" lines follow
		// the result.
		List<AudioClip> played = AudioEngine.Get().m_audioSource.played;
		int heard = played.Count;
		string result = Perform(line);
		return result + string.Concat(played.Skip(heard).Select(clip => "\nplayed " + clip.name));
	}

	static string Perform(string line)
	{
		// RemoveEmptyEntries lets repeated spaces separate words just as one space does.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return string.Empty;
		// Any failure becomes an "error:" line instead of ending the loop; a missing argument,
		// such as "run" with no seconds, ends up here as an index error.
		try
		{
			if (words[0] == "run")
			{
				// Invariant culture makes "0.5" parse the same on every machine.
				Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture), C_FRAME);
				return "ran " + words[1] + "s";
			}
			if (words[0] == "screen")
				return Screen();
			if (words[0] == "drag")
			{
				// The button goes down with the mouse moving for a frame, then up
				Input.SetMouseButton(0, true);
				Input.SetAxis("Mouse X", float.Parse(words[1], CultureInfo.InvariantCulture));
				Input.SetAxis("Mouse Y", float.Parse(words[2], CultureInfo.InvariantCulture));
				// One frame with the axes set gives the motion; zeroing them before the release
				// frame keeps that frame motionless.
				Host.Run(C_FRAME, C_FRAME);
				Input.SetAxis("Mouse X", 0f);
				Input.SetAxis("Mouse Y", 0f);
				Input.SetMouseButton(0, false);
				Host.Run(C_FRAME, C_FRAME);
				return "dragged " + words[1] + " " + words[2];
			}

			// Two frames after the call let its effects show before the result is returned.
			string result = Call(words[0], words.Skip(1).ToArray());
			Host.Run(C_FRAME * 2, C_FRAME);
			return result;
		}
		catch (Exception e)
		{
			// Method.Invoke wraps whatever the called method throws in TargetInvocationException,
			// so the inner message is the one shown.
			return "error: " + (e is TargetInvocationException ? e.InnerException : e).Message;
		}
	}

	// Type.Method or Type[name].Method with its arguments.
	static string Call(string target, string[] args)
	{
		// The last dot splits off the method name: "Player.ClickCell" gives type "Player" and
		// method "ClickCell". With no dot, Substring gets -1 and throws, which Perform reports as
		// an error.
		int dot = target.LastIndexOf('.');
		string typeName = target.Substring(0, dot);
		string objectName = null;
		int bracket = typeName.IndexOf('[');
		if (bracket >= 0)
		{
			// Takes the text between '[' and the final character: "Panel[Play]" gives object name
			// "Play" and type name "Panel".
			objectName = typeName.Substring(bracket + 1, typeName.Length - bracket - 2);
			typeName = typeName.Substring(0, bracket);
		}

		// Only types in the game's assembly are searched, by full name, so a type inside a
		// namespace must be typed with that namespace.
		Type type = typeof(GameSystem).Assembly.GetType(typeName) ?? throw new Exception("no type " + typeName);
		// The first overload whose parameters the arguments parse as
		object[] values = null;
		// Overloads are tried in order; Arguments returns null when a conversion fails, so the
		// next overload with that name and count is tried. The closure leaves values holding the
		// converted arguments of the method that matched.
		MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
			.FirstOrDefault(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length == args.Length && (values = Arguments(m, args)) != null) ?? throw new Exception("no method " + target);

		// A static method is invoked with a null instance, so no object lookup is needed.
		object instance = null;
		if (!method.IsStatic)
		{
			// An active object first; else a hidden one, as a button wired to a hidden panel reaches it
			instance = UnityEngine.Object.FindObjectsOfType(type).Concat(Host.Roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).Where(type.IsInstanceOfType))
				.FirstOrDefault(o => objectName == null || Named(o) == objectName || o is Component c && c.transform.parent && Named(c.transform.parent) + "/" + Named(o) == objectName
					|| o is UIListItemButton item && item.GetText() == objectName)
				?? throw new Exception("no " + typeName + (objectName == null ? string.Empty : " named " + objectName));
		}

		object result = method.Invoke(instance, values);
		// A null return value prints as "= " with nothing after it.
		return method.ReturnType == typeof(void) ? "ok" : "= " + result;
	}

	// A name as the scene shows it, without the "(Clone)" Unity gives copies.
	static string Named(UnityEngine.Object o)
	{
		// Every occurrence is removed, so "Wall(Clone)" becomes "Wall".
		return o.name.Replace("(Clone)", string.Empty);
	}

	static object[] Arguments(MethodInfo method, string[] args)
	{
		ParameterInfo[] parameters = method.GetParameters();
		// Call already ensured the parameter count equals the argument count, so the two arrays
		// line up index by index.
		object[] values = new object[args.Length];
		try
		{
			for (int i = 0; i < args.Length; i++)
			{
				Type parameterType = parameters[i].ParameterType;
				// Enums are parsed by member name; everything else goes through Convert.ChangeType
				// with invariant culture, so "1.5" becomes float 1.5 and "true" becomes bool true.
				values[i] = parameterType.IsEnum ? Enum.Parse(parameterType, args[i]) : Convert.ChangeType(args[i], parameterType, CultureInfo.InvariantCulture);
			}
		}
		catch (SystemException)
		{
			// Format, cast, overflow and argument failures all derive from SystemException; null
			// tells Call to try the next overload.
			return null;
		}
		return values;
	}

	// The visible panels with their labels, then the level: its state and its grid.
	public static string Screen()
	{
		// Panels come first, from every root, and Describe skips inactive subtrees.
		StringBuilder text = new StringBuilder("--- " + SceneManager.GetActiveScene().name + " ---\n");
		foreach (GameObject root in Host.Roots)
			Describe(root.transform, 0, text);

		GameSystem gameSystem = GameSystem.Get();
		// Mixer values are shown only while the settings panel is visible in the hierarchy.
		if (UISystem.Get().m_settingsPanel.GetVisibleInHierarchy())
		{
			AudioMixer mixer = AudioEngine.Get().m_masterMixer;
			mixer.GetFloat("PlayerFXVolumeSetting", out float fxVolume);
			mixer.GetFloat("PlayerMusicVolumeSetting", out float musicVolume);
			text.Append(string.Format(CultureInfo.InvariantCulture, "Mixer: FX {0:0.00} dB, music {1:0.00} dB\n", fxVolume, musicVolume));
		}
		Level level = Level.Get();
		// Unity objects convert to false once they are destroyed or missing, so the level part is
		// printed only after a level has loaded.
		if (gameSystem && gameSystem.m_levelLoaded && level)
		{
			Resources stock = Player.Get().m_resources;
			text.Append("Day " + gameSystem.m_currentDay + "/" + level.m_dayCount + (gameSystem.m_isDay ? " (day)" : " (night)") + ", eggs " + stock.workers + ", flour " + stock.gold + ", spice " + stock.upgradium + ", placing: " + Player.Get().m_placementMode + (gameSystem.m_levelEnded ? ", ended at victory level " + gameSystem.m_victoryLevel : string.Empty) + "\n");
			Camera camera = Camera.main;
			text.Append(string.Format(CultureInfo.InvariantCulture, "Camera at ({0:0.00}, {1:0.00}), size {2:0.00}\n", camera.transform.position.x, camera.transform.position.y, camera.orthographicSize));
			UnitSystem units = UnitSystem.Get();
			// Rows print from the top, so y grows upward as on screen; each row starts with its
			// index. The footer prints x % 10, so a width of 12 gives "012345678901".
			for (int y = level.m_gridHeight - 1; y >= 0; y--)
			{
				text.Append(y + " ");
				for (int x = 0; x < level.m_gridWidth; x++)
					text.Append(Cell(new GridCoords(x, y), level, units));
				text.Append('\n');
			}
			text.Append("  " + string.Concat(Enumerable.Range(0, level.m_gridWidth).Select(x => x % 10)) + "\n");
			// Each structure's line ends with the names of whichever of its three icons are
			// active.
			foreach (StructureUnit structure in units.m_activeStructureUnits)
				text.Append("  " + Named(structure) + " at " + structure.m_gridPosition + ": " + structure.m_state + ", hp " + structure.m_currentHP + "/" + structure.m_maxHP
					+ string.Concat(new[] { structure.m_noWorkerIcon, structure.m_cooldownIcon, structure.m_noTargetIcon }.Where(icon => icon && icon.activeSelf).Select(icon => ", " + icon.name)) + "\n");
			foreach (EnemyUnit enemy in units.m_activeEnemyUnits)
				text.Append("  " + enemy.m_id + " at " + enemy.GetPosition() + ", hp " + enemy.m_currentHP + "\n");
		}
		return text.ToString();
	}

	static char Cell(GridCoords cell, Level level, UnitSystem units)
	{
		// The order of the checks below decides which character a cell shows: footprint, enemy,
		// structure, spawn point, rock, path, and finally '.'.
		FootprintVisual footprint = UnityEngine.Object.FindObjectsOfType<FootprintVisual>().FirstOrDefault(f => f.m_gridPosition == cell);
		if (footprint)
		{
			// Valid or not by the colour; its alpha pulses
			Color shown = footprint.m_spriteRenderer.color;
			// Only the RGB channels decide the result, because the valid colour's alpha is copied
			// in first; '+' means valid, 'x' anything else.
			shown.a = Player.Get().m_validColor.a;
			return shown == Player.Get().m_validColor ? '+' : 'x';
		}
		// Positions are truncated to int, so an enemy at (3.7, 2.2) marks cell (3, 2).
		if (units.m_activeEnemyUnits.Any(e => (int)e.GetPosition().x == cell.x && (int)e.GetPosition().y == cell.y))
			return 'e';
		StructureUnit structure = units.StructureAtCell(cell);
		if (structure)
			return structure.m_isCake ? 'C' : structure.name[0];
		if (level.m_spawnPoints.Any(s => s.m_gridPosition == cell))
			return '>';
		if (units.m_activeUnits.Any(u => u is BroAntThrowable && ((BroAntThrowable)u).m_gridPosition == cell))
			return 'r';
		LineRenderer path = Player.Get().m_pathingLine.m_lineRenderer;
		// A path point marks its truncated cell. The mark is '!' when the line's start colour
		// differs from the pathing line's normal colour, and '*' otherwise.
		if (path.gameObject.activeInHierarchy && Enumerable.Range(0, path.positionCount).Any(i => (int)path.GetPosition(i).x == cell.x && (int)path.GetPosition(i).y == cell.y))
			return path.startColor != Player.Get().m_pathingLine.m_color ? '!' : '*';
		return '.';
	}

	// A survey star by which of its colours it shows.
	static string StarColour(StarRatingButton star)
	{
		Color shown = star.m_imageComponent.color;
		// Colours are compared exactly; a colour that matches none of the three prints through
		// Color.ToString.
		return shown == star.m_hoverColor ? "hover" : shown == star.m_normalColor ? "filled" : shown == star.m_emptyColor ? "empty" : shown.ToString();
	}

	/// <summary>
	/// Writes one line per active label or control, indenting two spaces per control above it.
	/// </summary>
	static void Describe(Transform transform, int depth, StringBuilder text)
	{
		GameObject gameObject = transform.gameObject;
		// An inactive object hides its whole subtree, so none of its children are visited.
		if (!gameObject.activeInHierarchy)
			return;

		UIControl control = gameObject.GetComponent<UIControl>();
		if (control is UILabel)
		{
			string label = ((UILabel)control).GetText();
			if (!string.IsNullOrEmpty(label))
				text.Append(new string(' ', depth * 2) + "\"" + label.Replace("\n", " / ") + "\"\n");
			// The children of a label are never described.
			return;
		}
		if (control)
		{
			// Only buttons get a kind word, and a button's tooltip is added only when it is not
			// empty.
			string kind = control is UIButton ? (((UIButton)control).IsEnabled() ? "button " : "disabled button ") : string.Empty;
			string value = control is UISlider ? " " + ((UISlider)control).GetCurrentValueFloat() : control is UICheckbox ? (((UICheckbox)control).GetChecked() ? " on" : " off")
				: control is UIDropdown ? " " + ((UIDropdown)control).m_dropdown.captionText.text : control is UIImage && ((UIImage)control).m_imageComponent.sprite ? " " + ((UIImage)control).m_imageComponent.sprite.name
				: control is UIEditBox ? " \"" + ((UIEditBox)control).m_inputField.text + "\"" : control is StarRatingButton ? " " + StarColour((StarRatingButton)control) : string.Empty;
			StructureUnit owner = gameObject.GetComponentInParent<StructureUnit>();
			// A control inside a structure names that structure and its cell, so identical
			// controls on different towers can be told apart.
			value += owner ? " of " + Named(owner) + " at " + owner.m_gridPosition : string.Empty;
			text.Append(new string(' ', depth * 2) + "[" + kind + gameObject.name + value + "]" + (control.m_tooltipText != string.Empty && control is UIButton ? " tooltip: " + control.m_tooltipText.Replace("\n", " / ") : string.Empty) + "\n");
			// Depth grows only below controls, so plain container objects add no indentation.
			depth++;
		}
		foreach (Transform child in transform)
			Describe(child, depth, text);
	}
}
