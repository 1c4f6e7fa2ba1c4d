/*
 * Singleton that shows NPC dialogs and one-line monologs as speech bubbles made from a prefab.
 * Dialog and Monolog turn texts into a queue of DialogItem lines. If nothing is playing, that
 * queue becomes textQueue and Talk shows its first line; otherwise it is parked in _dialogItems
 * with a fresh bubble. Each later Talk, reached through SkipCurrentMessage, shows the next line.
 * When textQueue is empty, StopTalking destroys the bubble, restarts the task timer and then
 * starts the next parked conversation, shows pending tutorial pointers or tells the tutorial
 * manager to continue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DialogManager : MonoBehaviour
{
	/// <summary>
	/// Wrap width in characters handed to the localization lookup when bubble text is set.
	/// </summary>
	private const int NumberOfCharactersPerLine = 30;
	
    public bool IsEnabled;
    public Vector3 positionOfLeft;
    public Vector3 positionOfRight;
    /// <summary>
    /// Assigned in Awake, so GetInstance returns null until this component has awoken.
    /// </summary>
    private static DialogManager instance;
    private GameObject dialog;
    private UnityEngine.Object dialogItemPrefab;
    /// <summary>
    /// True while a conversation owns the screen; Dialog and Monolog calls made meanwhile are
    /// queued instead of interrupting it.
    /// </summary>
    private bool IsTalking;
    /// <summary>
    /// Bubble of the conversation on screen, destroyed by StopTalking when that conversation ends.
    /// </summary>
    private GameObject _dialogItem;
    /// <summary>
    /// NPC of the latest Dialog call; StopTalking removes its action marker.
    /// </summary>
    private BaseNpc npc;
    /// <summary>
    /// Pointer targets from the latest Monolog call, cleared by TestObject once one of them is hit.
    /// </summary>
    private GameObject[] _pointersObjects;
    /// <summary>
    /// Replaced in Start by the game.dialog.delay config value, with this default passed as the
    /// fallback.
    /// </summary>
    public float secondsPerDialog = 15.0f;
    /// <summary>
    /// Parked conversations, each a DialogContainer with its own lines and bubble; 5 is only the
    /// starting capacity.
    /// </summary>
    private Queue _dialogItems = new Queue(5);
    /// <summary>
    /// Lines of the conversation on screen, consumed front to back by Talk.
    /// </summary>
    private Queue textQueue = new Queue(5);
    /// <summary>
    /// False only after a Monolog with pointer objects, until StopTalking has shown those pointers.
    /// </summary>
    private bool _sendPointers = true;

    private void Awake()
    {
        instance = this;
        dialog = GameObject.Find("Dialog");		
        dialogItemPrefab = Resources.Load("Story/DialogItem");
        // Runs after dialog is looked up; when IsEnabled is false the Dialog object is left as it
        // is.
        Hide();
    }
	
	void Start() {
	GetConfig();
	}

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(positionOfLeft, "typeicon.png");
        Gizmos.DrawIcon(positionOfRight, "typeicon.png");
    }

    public void Hint(string leftCharSprite, string leftCharMsg)
    {
        Monolog(leftCharSprite, leftCharMsg);
    }

    public void Hide()
    {
        // The bubble is deactivated even when dialogs are disabled.
        if (_dialogItem != null)
        {
            _dialogItem.SetActiveRecursively(false);
        }
        if (!IsEnabled || dialog == null || !dialog.active)
        {
            return;
        }
        dialog.SetActiveRecursively(false);
        
    }

    /// <summary>
    /// Talk animations play before the active task is checked, so they still play when the NPC has
    /// no active task and no text is shown.
    /// </summary>
    public void Dialog(GameObject hero, GameObject target)
    {
        if (!IsEnabled)
        {
            return;
        }

        if (hero == null || target == null)
        {
            return;
        }
        
        // The field is overwritten even when this call then returns early.
        npc = target.GetComponent<BaseNpc>();
        if (npc == null)
        {
            return;
        }

        // Animate characters.
        PlayTalkAnimation(hero, target);

        // Show dialog.
        TaskNpc taskNpc = npc.GetActiveTask();
        if (taskNpc == null)
        {
            return;
        }

        string[] npcTexts = taskNpc.npcTexts;
        string[] heroTexts = taskNpc.heroTexts;
        string npcSpriteName = npc.portretSprite;
        string heroSpriteName = taskNpc.rightPortret;
        
        // A conversation already on screen is not interrupted; this one is parked with its own
        // bubble and starts when the current one ends.
        if (IsTalking)
        {
            _dialogItems.Enqueue(new DialogContainer(CreateDialogQueue(heroSpriteName, heroTexts, npcSpriteName, npcTexts, taskNpc.isNpcTalkFirst), CreateDialogItem()));    
        }
        else
        {
            textQueue = CreateDialogQueue(heroSpriteName, heroTexts, npcSpriteName, npcTexts, taskNpc.isNpcTalkFirst);
            _dialogItem = CreateDialogItem();
            IsTalking = true;
            Talk();    
        }
    }

	/// <summary>
	/// Interleaves the two text arrays turn by turn, the first speaker leading each pair, and drops
	/// empty entries. For example, NPC texts [A, B] and hero texts [X] with the NPC first give A,
	/// X, B. The first speaker's lines also get IsLeft set.
	/// </summary>
	private Queue CreateDialogQueue(string heroSprite, string[] heroTexts, string npcSprite, string[] npcTexts, bool isNpcTalkFirst) {
        Queue textQueue = new Queue(6);

        int count = Math.Max(heroTexts.Length, npcTexts.Length);
        for (int i = 0; i < count; i++)
        {
            // The shorter array is padded with empty strings, which the Length checks below then
            // skip.
            var npcText = i < npcTexts.Length ? npcTexts[i] : string.Empty;
            var heroText = i < heroTexts.Length ? heroTexts[i] : string.Empty;
            var npcItem = new DialogItem(npcSprite, npcText, isNpcTalkFirst);
            var heroItem = new DialogItem(heroSprite, heroText, !isNpcTalkFirst);
            if (isNpcTalkFirst)
            {
                if (npcText.Length>0)
                {
                    textQueue.Enqueue(npcItem);
                }
                if (heroText.Length>0)
                {
                    textQueue.Enqueue(heroItem);
                }
            }
            else
            {
                if (heroText.Length>0)
                {
                    textQueue.Enqueue(heroItem);
                }
                if (npcText.Length>0)
                {
                    textQueue.Enqueue(npcItem);
                }
            }
        }
        return textQueue;
    }
    
   /// <summary>
   /// Parked conversation: its lines plus the bubble created when it was queued.
   /// </summary>
   private class DialogContainer {
        public Queue textQueue;
        public GameObject dialogItem;
        public DialogContainer(Queue textQueue, GameObject dialogItem) {
           this.textQueue = textQueue; 
           this.dialogItem = dialogItem;
        }
    }

    /// <summary>
    /// One spoken line; IsLeft picks positionOfLeft or positionOfRight and whether the bubble is
    /// mirrored.
    /// </summary>
    private class DialogItem
    {
        public string SpriteId;
        public string Text;
        public bool IsLeft;

        public DialogItem(string spriteId, string text, bool isLeft)
        {
            SpriteId = spriteId;
            Text = text;
            IsLeft = isLeft;
        }
    }

    public void Monolog(string spriteId, string monologText)
    {
        Monolog(spriteId, monologText, null);
    }

    /// <summary>
    /// The speaker is passed as the hero with isNpcTalkFirst false, so the single line gets IsLeft
    /// true and shows on the left.
    /// </summary>
    public void Monolog(string spriteId, string monologText, GameObject[] gos)
    {
        if (!IsEnabled)
        {
            return;
        }
        
        _pointersObjects = gos;
        // Pointers are remembered as not yet shown; StopTalking displays them after the
        // conversation ends. A later Monolog call overwrites both fields, even one that gets
        // queued.
        _sendPointers = gos == null;
        string[] texts = new[]
                             {
                                 monologText
                             };
        Logger.Log("IsTalking"+ IsTalking);
        if (IsTalking)
        {
            _dialogItems.Enqueue(new DialogContainer(CreateDialogQueue(spriteId, texts, string.Empty, new string[0], false), CreateDialogItem()));    
        }
        else
        {
            
            textQueue = CreateDialogQueue(spriteId, texts, string.Empty, new string[0], false);
            _dialogItem = CreateDialogItem();
            IsTalking = true;
            Talk();    
        }
        
    }

    /// <summary>
    /// Returns true when no pointer targets are pending. It also returns true when go is one of
    /// them or an entry is null or destroyed; in that case it first clears and destroys the
    /// pointers. Any other object gets false while pointers are pending.
    /// </summary>
    public bool TestObject(GameObject go )
    {
        if (_pointersObjects == null)
        {
            return true;
        }

        if (_pointersObjects.Length == 0)
        {
            return true;
        }

        
        foreach (GameObject p in _pointersObjects)
        {
            if (go == p || p == null)
            {
                _pointersObjects = null;
                TutorialTask.DestroyPointers();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shows the next line of textQueue in the current bubble, or ends the conversation when the
    /// queue is empty. A dequeued line with empty text is consumed without being shown.
    /// </summary>
    private void Talk()
    {
        MainBuilding.GetInstance().StopHint();
        Logger.Log("COUNT:"+ textQueue.Count);
        if (textQueue.Count > 0)
        {
            DialogItem item = (DialogItem)textQueue.Dequeue();

            // Stop the timer while hero is talking.
            if (TaskManager.GetInstance() != null)
            {
                TaskManager.GetInstance().StopTime();
            }

            // The bubble is deactivated before ShowDialogItem reactivates it with the new text.
            if (!string.IsNullOrEmpty(item.Text))
            {
                _dialogItem.SetActiveRecursively(false);
                ShowDialogItem(_dialogItem, item.Text, item.IsLeft, item.SpriteId);
            }
        }
        else
        {
            StopTalking();
        }
        // If exactly one line is left and its text is empty, it is dropped now, so the next Talk
        // ends the conversation instead of spending a step on it.
        if (textQueue.Count == 1)
        {
            DialogItem item = (DialogItem)textQueue.Peek();
            Logger.Log("item.text:"+item.Text + "COUNT:"+ textQueue.Count);
            if (string.IsNullOrEmpty(item.Text))
            {
                textQueue.Dequeue();
            }
            Logger.Log("item.text:"+item.Text + "COUNT:" + textQueue.Count);
        }
    }

    /// <summary>
    /// The IsTalking guard makes repeat calls do nothing, for example a Talk on an already emptied
    /// queue.
    /// </summary>
    private void StopTalking()
    {
        if (!IsTalking)
        {
            return;
            
        }
        IsTalking = false;
        // Each parked conversation brings its own bubble, so the finished one can be destroyed.
        Destroy(_dialogItem);

        // Restart the timer.
        if (TaskManager.GetInstance() != null)
        {
            TaskManager.GetInstance().StartTime();
        }

        if (SelectionManager.GetInstance() != null && npc != null)
        {
            SelectionManager.GetInstance().RemoveActionMarker(npc.gameObject);
        }
        Logger.Log("->COUNT:"+ _dialogItems.Count);
        // Parked conversations come first. Pointers and the tutorial continue message wait until
        // the last one ends, when StopTalking runs again.
        if (_dialogItems.Count > 0)
        {
            DialogContainer d = (DialogContainer)_dialogItems.Dequeue();
            textQueue = d.textQueue;
            _dialogItem = d.dialogItem;
            IsTalking = true;
            Talk();
        } 
        else if (_pointersObjects != null && !_sendPointers)
        {
            // Shown only once, because _sendPointers is reset to true straight after.
            TutorialTask.ShowPointers(_pointersObjects);
            _sendPointers = true;

        }
        else if (TutorialManager.GetInstance()!= null)
        {
            // Passes 0.6 as the argument of the OnContinue message.
            TutorialManager.GetInstance().SendMessage("OnContinue",0.6f);
        }
        
    }

    /// <summary>
    /// Sets the text child under text_background through the localization manager, wrapped at
    /// NumberOfCharactersPerLine. It then picks the character portrait sprite by name and sizes and
    /// places the bubble. A null message or bubble returns without change.
    /// </summary>
    private void ShowDialogItem(GameObject dialogItem, string message, bool isLeft, string character)
    {
        if (message == null || dialogItem == null)
        {
            return;
        }

        dialogItem.SetActiveRecursively(true);
        GameObject textBackground = dialogItem.transform.FindChild("text_background").gameObject;
        GameObject textGameObject = textBackground.transform.FindChild("text").gameObject;        
        tk2dTextMesh text_mesh = textGameObject.GetComponent<tk2dTextMesh>();
        text_mesh.text = LocalizationManager.GetInstance().Get(message, NumberOfCharactersPerLine);
        
        text_mesh.Commit();
        text_mesh.SetLines(300, true);
        GameObject gameObjectChar = dialogItem.transform.FindChild("character").gameObject;
        tk2dSprite spriteChar = gameObjectChar.GetComponent<tk2dSprite>();
        spriteChar.spriteId = spriteChar.GetSpriteIdByName(character);
        SetDialogItemPositionAndRotation(dialogItem, isLeft);
    }

    /// <summary>
    /// New bubbles start hidden at the left position; Talk activates one only when it shows a line.
    /// </summary>
    private GameObject CreateDialogItem()
    {
        GameObject dialogItem = (GameObject)Instantiate(dialogItemPrefab);
        dialogItem.transform.position = positionOfLeft;
        dialogItem.SetActiveRecursively(false);
        return dialogItem;
    }

    /// <summary>
    /// Moves the bubble to its side, stretches the background sprite around the text and mirrors
    /// the bubble when its x scale sign does not match the side.
    /// </summary>
    private void SetDialogItemPositionAndRotation(GameObject dialogItem, bool isLeft)
    {
        dialogItem.transform.position = isLeft ? positionOfLeft : positionOfRight;
        Vector3 scale = new Vector3(1, 1, 1);

        GameObject textBackground = dialogItem.transform.FindChild("text_background").gameObject;
        GameObject textGameObject = textBackground.transform.FindChild("text").gameObject;
        tk2dTextMesh textMesh = textGameObject.GetComponent<tk2dTextMesh>();
        tk2dSprite textBackgroundSprite = textBackground.GetComponent<tk2dSprite>();

        // Both scales are reset to 1 first, so the bounds read below belong to the unscaled
        // background.
        textBackgroundSprite.scale = scale;
        textMesh.transform.localScale = scale;

        Logger.Log("textBackground.size.x" + textBackground.transform.renderer.bounds.size.x);
        Logger.Log("textBackground.size.y" + textBackground.transform.renderer.bounds.size.y);
        float textWidth;
        float textHeight;
        textMesh.CalcSize(out textWidth, out textHeight);
        
        int wOff = isLeft ? 40 : 50;
        // Text size plus padding divided by the background size minus 80. For example, left side,
        // text 300 wide, background 420 wide: scale.x = (300 + 40) / 340 = 1.
        scale.x = (textWidth + wOff) / (textBackground.transform.renderer.bounds.size.x - 80);
        scale.y = textHeight / (textBackground.transform.renderer.bounds.size.y - 80);

            
        Logger.Log("textMesh.size.x" + textWidth);
        Logger.Log("textMesh.size.y" + textHeight);
        
        textBackgroundSprite.scale = scale;

        scale = dialogItem.transform.localScale;
        // Left needs a positive x scale and right a negative one; the flip happens only when the
        // current sign disagrees.
        if ((isLeft && scale.x < 0) || (!isLeft && scale.x > 0))
        {
            scale.x = -scale.x;
            dialogItem.transform.localScale = scale;
            // The text child gets the same x sign as its parent, which undoes the parent's
            // mirroring for the text.
            textMesh.transform.localScale = scale;

            Vector3 pos = textMesh.transform.localPosition;
            if (scale.x < 0)
            {
                // When mirrored, the text is shifted right by its rendered width plus 70;
                // otherwise it sits at x 50.
                pos.x = textMesh.transform.transform.renderer.bounds.size.x + 70;
            }
            else
            {
                pos.x = 50;
            }
            pos.y = 0;
            Logger.Log("pos:" + pos + " scale:" + scale);
            textMesh.transform.localPosition = pos;
        }
    }

    public static DialogManager GetInstance()
    {
        return instance;
    }

    public bool IsStillTalking()
    {
        return IsTalking;
    }

    /// <summary>
    /// Advances to the next line if a conversation is running. The result tells callers whether
    /// pointer targets from the latest monolog are still pending.
    /// </summary>
    public bool SkipCurrentMessage()
    {
        if (IsTalking)
        {
            Talk();
        }

        return _pointersObjects != null && _pointersObjects.Length > 0;
    }

    /// <summary>
    /// Each side plays a talk_ clip that AnimationEffects chooses from its direction toward the
    /// other; both objects need a tk2dAnimatedSprite.
    /// </summary>
    private static void PlayTalkAnimation(GameObject hero, GameObject target)
    {
        // Animation of hero
        string clip = AnimationEffects.GetInstance().GetClipNameWithDirection("talk_", hero, target);
        
        // Animation of npc
        string targetClip = AnimationEffects.GetInstance().GetClipNameWithDirection("talk_", target, hero);

        hero.GetComponent<tk2dAnimatedSprite>().Play(clip);

        target.GetComponent<tk2dAnimatedSprite>().Play(targetClip);
    }
	
	private void GetConfig() {
	secondsPerDialog = ConfigManager.GetInstance().GetFloatGameParam("game.dialog.delay", secondsPerDialog);
	}	
}
