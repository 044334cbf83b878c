/*
 * Scene singleton that shows one of two NGUI dialogs with a message and reports which button was
 * pressed. Show records the callback and dialog type, sizes the label to the text and replays the
 * dialog's scale tween. OnButtonClick later hides that same dialog and passes the clicked button's
 * sibling index to the recorded callback.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

public class DialogManager : MonoBehaviour
{
    #region Singleton

    private static DialogManager _instance;

    public static DialogManager Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        // The first instance to wake becomes Instance, and later ones never replace it.
        if (_instance == null)
        {
            _instance = this;
        }
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the static; a copy that was never registered leaves it.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    #endregion

    /// <summary>
    /// Only one callback is kept, so calling Show again before a click replaces the earlier one.
    /// </summary>
    private Action<int> _listener;

    public enum DialogType
    {
        Confirm,
        Decision,
    }

    private DialogType _activeType;

    public GameObject ConfirmDialog;
    public GameObject DicisionDialog;

    [NotNull]
    private GameObject GetDialog(DialogType dialogType)
    {
        // Confirm maps to the confirm object and every other type to the decision object; Show and
        // OnButtonClick both use this mapping.
        switch (dialogType)
        {
            case DialogType.Confirm:
                return ConfirmDialog;
        }
        return DicisionDialog;
    }

    private void PlayAnimation(GameObject dialog)
    {   
        dialog.SetActive(true);
        var tween = dialog.GetComponent<TweenScale>();
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    private void SetText(GameObject dialog, string text)
    {
        // The message label is taken from the dialog's third child.
        var label = dialog.transform.GetChild(2).GetComponent<UILabel>();
        label.text = text;
        label.UpdateNGUIText();
        NGUIText.Update();
        // The printed size of the text is measured and applied to the label so that its box fits
        // the message.
        NGUIText.Prepare(text);
        var size = NGUIText.CalculatePrintedSize(text);
        label.width = (int) size.x;
        label.height = (int) size.y;
    }

    public void Show(string text, DialogType dialogType, Action<int> callback)
    {
        _listener = callback;
        _activeType = dialogType;
        var dialog = GetDialog(dialogType);
        SetText(dialog, text);
        PlayAnimation(dialog);
    }


    public void OnButtonClick(GameObject buttonGameObject)
    {
        var dialog = GetDialog(_activeType);
        dialog.SetActive(false);

        if (_listener != null)
        {
            // The sibling index identifies the button: the callback gets 0 for the first child of
            // its parent, 1 for the next, and so on.
            _listener(buttonGameObject.transform.GetSiblingIndex());
        }
    }
}
