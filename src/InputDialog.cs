/*
 * Shows a modal text prompt: SetupDialog fills the title and question, hooks the Done button,
 * stops camera scrolling and focuses the input. Either the Done button or the Return key then
 * passes the typed text to the callback, re-enables scrolling and destroys the dialog.
 */
using UnityEngine;

public class InputDialog : BigPharmaBase
{
    StringCallback callback;
    tk2dTextMesh _title;
    /// <summary>
    /// Each child component is looked up by child name on first use and cached; the camera is found
    /// the same way across the scene.
    /// </summary>
    public tk2dTextMesh title
    {
        get
        {
            if (_title == null)
            {
                _title = transform.Find("Title").GetComponent<tk2dTextMesh>();
            }
            return _title;
        }
    }
    tk2dTextMesh _question;
    public tk2dTextMesh question
    {
        get
        {
            if (_question == null)
            {
                _question = transform.Find("Question").GetComponent<tk2dTextMesh>();
            }
            return _question;
        }
    }
    tk2dUITextInput _textInput;
    public tk2dUITextInput textInput
    {
        get
        {
            if (_textInput == null)
            {
                _textInput = transform.Find("TextInput").GetComponent<tk2dUITextInput>();
            }
            return _textInput;
        }
    }
    tk2dUIUpDownHoverButton _done;
    public tk2dUIUpDownHoverButton done
    {
        get
        {
            if (_done == null)
            {
                _done = transform.Find("Done").GetComponent<tk2dUIUpDownHoverButton>();
            }
            return _done;
        }
    }

    MainCamera _mainCamera;
    public MainCamera mainCamera
    {
        get
        {
            if (_mainCamera == null)
            {
                _mainCamera = FindObjectOfType<MainCamera>();
            }
            return _mainCamera;
        }
    }

    /// <summary>
    /// Call once after creating the dialog, since each call adds the Done handler again.
    /// </summary>
    public void SetupDialog(StringCallback callback, string titleText, string questionText)
    {
        this.callback = callback;
        title.text = titleText;
        question.text = questionText;
        done.uiItem.OnClick += Done;
        mainCamera.isScrollEnabled = false;
        textInput.SetFocus();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return))
        {
            Done();
        }
    }

    /// <summary>
    /// The callback runs before scrolling is restored and the dialog object is destroyed.
    /// </summary>
    void Done()
    {
        callback(textInput.inputLabel.text);
        mainCamera.isScrollEnabled = true;
        Destroy(gameObject);
    }
}
