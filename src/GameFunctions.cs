using DG.Tweening;
using JetBrains.Annotations;
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;

/// <summary>
/// All functions that can be called from the VN JSON script files go here
/// </summary>
[Preserve]
public class GameFunctions
{
    private AudioManager am;
    private GameManager gm;
    private DialogueSystem ds;
    private BackgroundSystem bs;
    private CharacterSystem cs;
    private OverlaySystem os;
    private CanvasSystem canvs;
    private InGameCellphoneSystem cellsys;
    private TextArchitect architect;
    private ChoiceSystem choiceSys;
    private ChoiceArchitect choiceArchitect;

    public CanvasScaler MainCanvasScaler;
    string PhoneRestrictionMessage;

    [NotNull]
    public string DialogueHistory
    {
        get => dialogueHistory;
        set
        {
            if (!dialogueHistory.Equals(value))
            {
                if (value.Length > ushort.MaxValue)
                    dialogueHistory = value.Substring(32384);
                else
                    dialogueHistory = value;

                if (os != null)
                {
                    os.SetDialogueHistoryText(dialogueHistory);
                }
            }
        }
    }

    string dialogueHistory = "";


    GameState gameState => gm.State;
    /// <summary>
    /// The same as GameManager.instance.State, but accessible as gameState
    /// </summary>

    GameSettings gameSettings => gm.Settings;
    /// <summary>
    /// The same as GameManager.instance.Settings, but accessible as gameSettings
    /// </summary>

    public bool IsTextArchitectBuilding => architect.isBuilding;

    /// <summary>
    /// General Constructor
    /// </summary>
    public GameFunctions()
    {
        gm = GameManager.instance;
        ds = DialogueSystem.instance;
        bs = BackgroundSystem.instance;
        cs = CharacterSystem.instance;
        canvs = CanvasSystem.instance;
        os = OverlaySystem.instance;
        choiceSys = ChoiceSystem.instance;
        cellsys = InGameCellphoneSystem.instance;
        am = AudioManager.instance;

        ds.dialogueContainer.dialogueText.text = "";
        ds.dialogueContainer.nameText.text = "";
        CanvasGroup nameHolderGroup = ds.dialogueContainer.nameRoot.GetComponent<CanvasGroup>();
        nameHolderGroup.alpha = 0;
        architect = new TextArchitect(ds.dialogueContainer.dialogueText);
        choiceArchitect = new ChoiceArchitect(choiceSys.choiceMenuContainer);

        architect.buildMethod = TextArchitect.BuildMethod.typewriter;
        MainCanvasScaler = canvs.MainCanvas.GetComponent<CanvasScaler>();
        cellsys.OnPhoneAppIconClicked += Cellsys_OnPhoneAppIconClicked;
        cellsys.OnPhoneClicked = ReqOpenPhone;

    }



    public bool ReqOpenPhone()
    {
        if (string.IsNullOrWhiteSpace(PhoneRestrictionMessage))
        {
            return true;
        }
        else
        {
            DisplayAlert(PhoneRestrictionMessage);
            return false;
        }
    }

    private void Cellsys_OnPhoneAppIconClicked(object sender, string e)
    {
        DisplayAlert("I don't need to use this right now.");
    }

    /// <summary>
    /// Stops the current audio playing
    /// </summary>
    [Preserve]
    [GameCommand]
    public void StopAudio()
    {
        am.StopAudio();
    }

    /// <summary>
    /// Plays something in the AudioManager
    /// </summary>
    /// <param name="Key"></param>
    [Preserve]
    [GameCommand]
    public void PlayAudio(string Key)
    {
        am.PlayAudio(Key);
    }

    /// <summary>
    /// Clears the stored dialogue history of all messages
    /// </summary>
    [Preserve]
    [GameCommand]
    public void ClearDialogueHistory()
    {
        DialogueHistory = string.Empty;
    }

    /// <summary>
    /// Sets the color of the dialogue name
    /// </summary>
    /// <param name="r"></param>
    /// <param name="g"></param>
    /// <param name="b"></param>
    [Preserve]
    [GameCommand]
    public void SetNameColorRgb(int r, int g, int b)
    {
        ds.dialogueContainer.nameText.color = new Color(r / 255f, g / 255f, b / 255f);
    }

    /// <summary>
    /// Identical to a 'return'/'endBreak'. It returns to the game while still saving a breakpoint.
    /// </summary>
    [Preserve]
    [GameCommand]
    public void WaitInput()
    {

    }

    /// <summary>
    /// Fades the dialogue box in
    /// </summary>
    [Preserve]
    [GameCommand]
    public void UnHideDialogueBox()
    {
        CanvasGroup cg = ds.dialogueContainer.root.GetComponent<CanvasGroup>();

        cg.DOFade(1, 1);
    }
    /// <summary>
    /// Fades the dialogue box out
    /// </summary>
    [Preserve]
    [GameCommand]
    public void HideDialogueBox()
    {
        CanvasGroup cg = ds.dialogueContainer.root.GetComponent<CanvasGroup>();

        cg.DOFade(0, 1);
    }

    /// <summary>
    /// Allows the phone to be opened
    /// </summary>
    [Preserve]
    [GameCommand]
    public void UnrestrictPhone()
    {
        PhoneRestrictionMessage = string.Empty;
    }
    /// <summary>
    /// Disallow phone being opened
    /// </summary>
    /// <param name="message"></param>
    [Preserve]
    [GameCommand]
    public void RestrictPhone(string message)
    {
        PhoneRestrictionMessage = message;
    }

    /// <summary>
    /// Async method to wait the given amount of milliseconds before executing other commands. Use
    /// the command output or executed commands to determine the end of this method.
    /// </summary>
    /// <param name="msDelay">Milliseconds until continuing the Async method</param>
    /// <returns></returns>
    [Preserve]
    [GameCommand]
    public async Task SleepAsync(int msDelay)
    {
        await Task.Delay(msDelay);
    }

    /// <summary>
    /// Opens the Phone
    /// </summary>
    [Preserve]
    [GameCommand]
    public void OpenPhone() => cellsys.OpenPhone();

    /// <summary>
    /// Closes the Phone
    /// </summary>
    [Preserve]
    [GameCommand]
    public void ClosePhone() => cellsys.ClosePhone();

    [Preserve]
    [GameCommand]
    public void DisplayAlert(string text, float timeout = 2) => os.DisplayAlert(text, timeout);
    #region Previous

    /// <summary>
    /// Sets the current background and saves it 
    /// </summary>
    /// <param name="BackgroundName"></param>
    /// <param name="StateName"></param>
    [Preserve]
    [GameCommand]
    public void SetBackground(string BackgroundName, string StateName)
    {
        gameState.LastBackground = (BackgroundName, StateName);
        bs.SetBackground(BackgroundName, StateName);
    }
    /// <summary>
    /// Sends a character to the back of the screen
    /// </summary>
    /// <param name="CharName"></param>
    [Preserve]
    [GameCommand]
    public void SetCharacterUIIndexToBottom(string CharName)
    {
        bool found = cs.CharacterPool.TryGetValue(CharName, out var go);
        if (!found) { Debug.LogError("Character " + CharName + " Does not exist/was not successfully instantiated."); return; }

        RectTransform curChar = go.GetComponent<RectTransform>();
        curChar.transform.SetAsFirstSibling();
    }


    /// <summary>
    /// Moves a character to the front of the screen
    /// </summary>
    /// <param name="CharName"></param>
    [Preserve]
    [GameCommand]
    public void SetCharacterUIIndexToTop(string CharName)
    {
        bool found = cs.CharacterPool.TryGetValue(CharName, out var go);
        if (!found) { Debug.LogError("Character " + CharName + " Does not exist/was not successfully instantiated."); return; }

        RectTransform curChar = go.GetComponent<RectTransform>();
        curChar.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Changes a character's index on screen. Allows better control of characters on the screen
    /// </summary>
    /// <param name="CharName"></param>
    /// <param name="index"></param>
    [Preserve]
    [GameCommand]
    public void SetCharacterUIIndex(string CharName, int index)
    {
        bool found = cs.CharacterPool.TryGetValue(CharName, out var go);
        if (!found) { Debug.LogError("Character " + CharName + " Does not exist/was not successfully instantiated."); return; }

        RectTransform curChar = go.GetComponent<RectTransform>();
        curChar.transform.SetSiblingIndex(index);
    }

    /// <summary>
    /// Hides a character
    /// </summary>
    /// <param name="CharName"></param>
    /// <param name="duration"></param>
    [Preserve]
    [GameCommand]
    public void HideCharacter(string CharName, float duration = .5f)
    {
        cs.FadeOutCharacter(CharName, duration);
    }

    /// <summary>
    /// Shows a character at the set XY position
    /// </summary>
    /// <param name="CharName"></param>
    /// <param name="State"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    [Preserve]
    [GameCommand]
    public void ShowCharacter(string CharName, string State, float x, float y, float duration = .5f)
    {
        cs.FadeInCharacterWithStateAt(CharName, State, x, y, duration);
    }
    /// <summary>
    /// Sets the size of a character
    /// </summary>
    /// <param name="CharName"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    [Preserve]
    [GameCommand]
    public void SetCharacterSize(string CharName, float x, float y)
    {
        bool found = cs.CharacterPool.TryGetValue(CharName, out var go);
        if (!found) { Debug.LogError("Character " + CharName + " Does not exist/was not successfully instantiated."); return; }

        RectTransform curChar = go.GetComponent<RectTransform>();
        curChar.sizeDelta = new Vector2(x, y);

    }
    /// <summary>
    /// Sets the scale of a character
    /// </summary>
    /// <param name="CharName"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    [Preserve]
    [GameCommand]
    public void SetCharacterScale(string CharName, float x, float y)
    {
        bool found = cs.CharacterPool.TryGetValue(CharName, out var go);
        if (!found) { Debug.LogError("Character " + CharName + " Does not exist/was not successfully instantiated."); return; }

        RectTransform curChar = go.GetComponent<RectTransform>();
        curChar.DOScale(new Vector3(x, y), .5f);

    }
    /// <summary>
    /// Moves a character to the set position
    /// </summary>
    /// <param name="CharName"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="duration"></param>

    [Preserve]
    [GameCommand]
    public void MoveCharacterToPos(string CharName, float x, float y, float duration = .5f)
    {
        bool found = cs.CharacterPool.TryGetValue(CharName, out var go);
        if (!found) { Debug.LogError("Character " + CharName + " Does not exist/was not successfully instantiated."); return; }

        RectTransform curChar = go.GetComponent<RectTransform>();
        curChar.DOLocalMove(new Vector3(x, y), duration);
    }
    /// <summary>
    /// Shows a 'say' dialogue 
    /// </summary>
    /// <param name="name"></param>
    /// <param name="text"></param>
    [Preserve]
    [GameCommand]
    public void Say(string name, string text)
    {
        if (string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(ds.dialogueContainer.nameText.text))
        {
            CanvasGroup cg = ds.dialogueContainer.nameRoot.GetComponent<CanvasGroup>();
            cg.DOFade(0, .5f);
        }
        else if (!string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(ds.dialogueContainer.nameText.text))
        {
            CanvasGroup cg = ds.dialogueContainer.nameRoot.GetComponent<CanvasGroup>();
            cg.DOFade(1, .5f);
        }


        ds.dialogueContainer.nameText.text = name;
        TextArchitectBuild(text);

        if (string.IsNullOrWhiteSpace(name))
        {
            DialogueHistory += "\n" + text + "\n";
        }
        else
        {
            DialogueHistory += "\n" + name + ": \"" + text + "\"";
        }
    }

    /// <summary>
    /// Jumps to a json script
    /// </summary>
    /// <param name="destination"></param>
    [Preserve]
    [GameCommand]
    public void Goto(string destination)
    {
        InputManager.instance.JumpStoryTo(destination);
    }

    [Preserve]
    [GameCommand]
    public void DisplayChoice(string choiceKey)
    {
        bool found = gameState.ChoiceDataDict.TryGetValue(choiceKey, out var cd);
        if (!found)
        {
            Debug.LogError($"ChoiceData with key {choiceKey} was not found");
            return;
        }
        choiceArchitect.ShowChoiceMenu(cd);
    }

    [Preserve]
    [GameCommand]
    public void RemoveChoiceItem(string choiceKey, string itemkey)
    {
        gameState.ChoiceDataDict[choiceKey].choiceItems.RemoveAll(x => x.choiceItemKey == itemkey);
    }

    [Preserve]
    [GameCommand]
    public void AddChoiceItem(string choiceKey, string key, string text, string destination)
    {
        gameState.ChoiceDataDict[choiceKey].choiceItems.Add(new ChoiceItem
        {
            choiceItemKey = key,
            choiceText = text,
            destination = destination,
        });
    }

    [Preserve]
    [GameCommand]
    public void NewChoice(string key)
    {
        gameState.ChoiceDataDict[key] = new ChoiceData
        {
            Key = key,
            choiceItems = new(),
        };
    }

    /// <summary>
    /// Appends text to a previous say dialogue
    /// </summary>
    /// <param name="text"></param>
    [Preserve]
    [GameCommand]
    public void Append(string text)
    {
        TextArchitectAppend(text);
        DialogueHistory += "\n" + text;
    }

    public void TextArchitectBuild(string text)
    {
        architect.Build(text);
    }

    public void TextArchitectAppend(string text)
    {
        architect.Append(text);
    }

    public void TextArchitectHurry()
    {
        if (!architect.hurryUp)
            architect.hurryUp = true;
        else
            architect.ForceComplete();
    }

    #endregion Previous
}
