/*
 * A confirmation dialog shared as a singleton. Callers set text, targetObject, messageName and
 * optionally dataMessage, call InitText, then open it through WindowManager. OnContinue sends
 * messageName to targetObject with dataMessage when one is set. Both OnContinue and Close reset
 * the target, data and button flags. InitText localizes the text, grows the background to fit it,
 * and places and labels the buttons.
 */
using System;

using UnityEngine;

public class MessageWindow : UIWindow
{
    private const float _stndartX = 93.19936f;

    private static MessageWindow _instance=null;

    private GameObject _briefingBack=null;

    public GameObject targetObject = null;
    public String messageName = String.Empty;
    public String text = String.Empty;
    public object dataMessage = null;

    public String okButtonText = "main.menu.buttons.ok";
    public String yesButtonText = "warning.yes";

    /// <summary>
    /// When true, the dialog shows a single centered OK button instead of Yes/Close.
    /// </summary>
    public bool isMessage = false;
    /// <summary>
    /// When true, both buttons are hidden.
    /// </summary>
    public bool noButton = false;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        // The fields hold localization keys until Start, and from then on they hold the translated
        // strings.
        okButtonText = LocalizationManager.GetInstance().Get(okButtonText);
        yesButtonText = LocalizationManager.GetInstance().Get(yesButtonText);

        InitText();

        _briefingBack = GameObject.Find("BriefingBack");

        // Make a copy of the object
        _briefingBack = (GameObject)Instantiate(_briefingBack);

        // SetParent
        _briefingBack.transform.parent = transform;
        tk2dSprite briefingBackSprite = _briefingBack.transform.GetComponent<tk2dSprite>();
        briefingBackSprite.colorAlpha = 1;
        Vector3 pos = _briefingBack.transform.localPosition;
        pos.x = 0;
        pos.y = 0;
        pos.z = 1;
        _briefingBack.transform.localPosition = pos;
    }

    public static MessageWindow GetInstance()
    {
        return _instance;
    }

    public void OnContinue()
    {
        // Nothing is sent unless both a target and a message name are set.
        if (targetObject != null && !String.IsNullOrEmpty(messageName))
        {
            if (dataMessage != null)
            {
                targetObject.SendMessage(messageName, dataMessage);
            }
            else
            {
                targetObject.SendMessage(messageName);
            }
        }
        // Cleared so that the next caller starts from a plain Yes/Close dialog with no leftover
        // target or data.
        targetObject = null;
        dataMessage = null;
        isMessage = false;
        noButton = false;
        base.Close();
    }

    public override void Close()
    {
        targetObject = null;
        dataMessage = null;
        isMessage = false;
        noButton = false;
        base.Close();
    }

    public override void InitText()
    {
        base.InitText();

        Transform messageTextTransform = transform.FindChild("Message");

        if (messageTextTransform != null)
        {
            tk2dTextMesh messageText = messageTextTransform.GetComponent<tk2dTextMesh>();
            if (messageText != null)
            {
                // Assumes "background" and "ButtonSave"/"ButtonClose" children exist whenever
                // "Message" has a text mesh.
                Transform backgroundTransform = transform.FindChild("background");
                Vector3 currentScale = new Vector3(1, 1, 1);

                Vector3 pos = new Vector3(0, -59.28815f, -1);
                // For a two-button dialog, Save sits left at -93.2 and Close sits right at +93.2.
                // A single-button message keeps Save at x = 0.
                if (!isMessage)
                {
                    pos.x = -93.19936f;
                }

                Vector3 pos2 = new Vector3(93.19936f, -59.28815f, -1);

                // The scale is reset first, so the size measured below is the unscaled background.
                backgroundTransform.localScale = currentScale;

                messageText.text = LocalizationManager.GetInstance().Get(text);
                messageText.Commit();

                // Wraps the text to the background width less 80.
                messageText.SetLines(backgroundTransform.renderer.bounds.size.x - 80, true);
                float width = 0;
                float height = 0;

                messageText.CalcSize(out width, out height);

                float backgroundHeight = backgroundTransform.renderer.bounds.size.y;

                // Room for the text, the title and 164 units for the buttons and margins. For
                // example, text height 120 and title height 40 need 324. On a 270-tall background
                // that gives a scale y of 1.2, and the buttons move to 40 below the text's bottom.
                float needH = height + _titleHeight + 164;
                if (backgroundHeight < needH)
                {
                    currentScale.y = (needH) / backgroundHeight;
                    backgroundTransform.localScale = currentScale;
                    float buttonsPos = messageTextTransform.localPosition.y - height - 40;
                    pos.y = pos2.y = buttonsPos;
                }
                
                transform.FindChild("ButtonSave").localPosition = pos;
                tk2dTextMesh messageBn = transform.FindChild("ButtonSave").FindChild("text").GetComponent<tk2dTextMesh>();
                if (isMessage)
                {
                    messageBn.text = okButtonText;
                }
                else
                {
                    messageBn.text = yesButtonText;
                }
                messageBn.Commit();

                // Close is hidden for single-button messages and when noButton is set. Save is
                // hidden only by noButton.
                transform.FindChild("ButtonClose").gameObject.SetActiveRecursively(!(isMessage || noButton));
                transform.FindChild("ButtonSave").gameObject.SetActiveRecursively(!noButton);
                transform.FindChild("ButtonClose").localPosition = pos2;
            }
        }
    }
}
