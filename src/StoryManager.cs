using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class StoryManager: MonoBehaviour
{
	private GameManager gm;                 // reference to state+settings
	private OverlaySystem os;
	private GameFunctions gameFunctions;
	private CommandInvoker ci;
	private ScriptParser sp;
	private SynchronizationContext unityContext;
	private GameState gameState => gm.State;          // convenience props
	private GameSettings gameSettings => gm.Settings;

	[SerializeField]
	private List<ScriptDefinition> Scripts=new List<ScriptDefinition>();
	[SerializeField] private string StartupScriptName = "startup";

	//Internal Cache Vars
	private List<string> CurrentScriptLinesCache=new List<string>();

	LoadingOverlay_Info li=new LoadingOverlay_Info();

	private bool BlockInput = false;
	private int jumpCount = 0; // counts jumps, so a tap that jumped doesn't advance a second time
	public List<string> GetCurrentScriptLinesCache => CurrentScriptLinesCache;

	public void Reload()
    {
		StartCoroutine(LoadCurrentScriptCoroutine());
    }
	// Start is called once before the first execution of Update after the MonoBehaviour is created
	void Start()
	{
		unityContext = SynchronizationContext.Current;
		os = OverlaySystem.instance;
		li.LoadingDescriptionText = "Loading Script...";
		li.LoadingText = "Loading...";
		li.LoadingDialogueName = "-Hana";
		li.LoadingDialogueText = "Nobody wants something defective.";
		li.Progress01 = 0;
		os.UpdateLoadingInfo(li);
		gm = GameManager.instance;
		gameFunctions = new GameFunctions();
		ci = new CommandInvoker(gameFunctions);
		sp = new ScriptParser(ci);
		os.ShowLoadingOverlay();
		StartCoroutine(LoadCurrentScriptCoroutine());

	}

	public void JumpTo(string Destination)
	{

		bool DestFound=gameState.Labels.TryGetValue(Destination, out int DestIndex);
		if (!DestFound)
		{
			Debug.LogError($"Destination label {Destination} was not found.");
		}
		else
		{
			jumpCount++;
			gameState.CurrentLine = DestIndex;
			OnTap();
		}

	}
	public void OnTap()
	{
		//hurry along textarchitect if busy
		if (gameFunctions.IsTextArchitectBuilding)
		{
			gameFunctions.TextArchitectHurry();
			return;
		}

		
		if (BlockInput) return;
		int jumps = jumpCount;
		if (RunCurrentLine() && jumps == jumpCount)
		{
			// Advance again after executing requested instructions
			gameState.CurrentLine++;
			Debug.Log("CurrentLine After Adding to it after receiving True: "+GameManager.instance.State.CurrentLine);
		}
	}

	/// <summary>
	/// returns True if player should proceed to next line, False if otherwise.
	/// </summary>
	/// <returns></returns>
	private bool RunCurrentLine()
	{
		Debug.Log("CurrentLine: " + GameManager.instance.State.CurrentLine);
		if (gameState.CurrentLine >= CurrentScriptLinesCache.Count) return false; // the script has ended
		string line = CurrentScriptLinesCache[gameState.CurrentLine];
		Debug.Log($"Running{gameState.CurrentLine}: {line}");
		if (line.EndsWith(':'))
		{
			gameState.CurrentLine++;
			Debug.Log("CurrentLine Before Re-Running RunCurrent due to being label: " + GameManager.instance.State.CurrentLine);
			return RunCurrentLine(); // auto-skip label lines
		}
		sp.ExecuteLine(line);

		if (!line.ToLower().StartsWith("say") &&
			!line.ToLower().StartsWith("append") &&
			!line.ToLower().StartsWith("waitinput") &&
			!line.ToLower().StartsWith("goto") &&
			!line.ToLower().StartsWith("displaychoice"))
        {
			// don't need to receive input from player to progress
			gameState.CurrentLine++;
			Debug.Log("CurrentLine Before Re-Running RunCurrentLine due to not needing wait: " + GameManager.instance.State.CurrentLine);
			return RunCurrentLine();
		}
        else
        {
			// needed to wait for input from player to proceed
			return true;
		}
	}

	private IEnumerator LoadCurrentScriptCoroutine()
	{
		// wait until GameManager has data
		if (!gm.isLoaded)
		{
			var task = gm.LoadGameDataAsync();
			while (!task.IsCompleted)
				yield return null;

			if (task.IsFaulted)
				Debug.LogError($"Task failed: {task.Exception}");
		}
		yield return null;

		//if, for some reason, CurrentScript is not defined, define it.
		if (string.IsNullOrWhiteSpace(gameState.CurrentScript))
		{
			gameState.CurrentScript = StartupScriptName; // start from the beginning
		}

		ScriptDefinition sDef = Scripts.Find(s => s.name == gameState.CurrentScript);
		if (sDef==null)
		{
			Debug.LogError("Startup script '" + gameState.CurrentScript + "' not found!");
			yield break;
		}
		var script = sDef.scriptAsset.text;
		yield return null;

		// --- off-load parsing to worker thread ---------------------------------
		var lines = script.Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
		int linesCount = lines.Length;
		float loadingProgress = 0f;
		float loadingMax = 0.98f;
		bool loading = true;

		_ = Task.Run(() =>
		{
			var localCache = new List<string>();
			var localLabels = new Dictionary<string, int>();

			for (int i = 0; i < linesCount; i++)
			{
				string cleaned = lines[i].Trim();
				if (!string.IsNullOrWhiteSpace(cleaned))
				{
					if (cleaned.StartsWith("//")) continue;

					localCache.Add(cleaned);
					if (cleaned.EndsWith(':'))
						localLabels[cleaned.Split(':')[0]] = localCache.Count - 1;
				}
				Interlocked.Exchange(ref loadingProgress, (float)i / linesCount * loadingMax);
			}

			// hand results back to Unity's main thread
			unityContext.Post(_ =>
			{
				gameState.Labels = localLabels;
				CurrentScriptLinesCache = localCache;
				loading = false;
			}, null);
		});

		// Poll simple progress value or just wait
		while (loading)
		{
			li.Progress01 = Interlocked.CompareExchange(ref loadingProgress, 0, 0);
			li.LoadingDescriptionText = $"Loading Script... ({(int)(li.Progress01 * 100)}%)";
			os.UpdateLoadingInfo(li);
			yield return null;
		}

		// Reset line if out of bounds
		if ((gameState.CurrentLine < 0) || gameState.CurrentLine >= CurrentScriptLinesCache.Count)
			gameState.CurrentLine = 0;

		//Restore Background here.
		if (!string.IsNullOrWhiteSpace(gameState.LastBackground.Item1))
			gameFunctions.SetBackground(gameState.LastBackground.Item1, gameState.LastBackground.Item2);

		os.HideLoadingOverlay();

		OnTap(); //trigger first line to run
	}
}
