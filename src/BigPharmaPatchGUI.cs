/*
 * Drives a splash-screen prompt on a SplashScreen component. Child text meshes and buttons are
 * found lazily under splashScreen.container. Both buttons start hidden, and setState shows or
 * hides them and the progress bar according to a numeric state. setText and SetReleaseNotes only
 * store strings, which Update copies into the text meshes each frame. The later button clears the
 * notes, shows a loading message and calls backbone.LoadGame.
 */
using UnityEngine;

public class BigPharmaPatchGUI : BigPharmaBase
{
    /// <summary>
    /// Each getter here looks up its object once and caches it, searching again only while the
    /// cache is null.
    /// </summary>
    private tk2dTextMesh _textMesh;
    public tk2dTextMesh textMesh
    {
        get
        {
            if (_textMesh == null)
            {
                _textMesh = splashScreen.container.Find("Text").GetComponent<tk2dTextMesh>();
            }
            return _textMesh;
        }
    }

    private tk2dTextMesh _releaseNotesTM;
    public tk2dTextMesh releaseNotesTM
    {
        get
        {
            if (_releaseNotesTM == null)
            {
                _releaseNotesTM = splashScreen.container.Find("ReleaseNotes").GetComponent<tk2dTextMesh>();
            }
            return _releaseNotesTM;
        }
    }

    private SplashScreen _splashScreen;
    public SplashScreen splashScreen
    {
        get
        {
            if (_splashScreen == null)
            {
                _splashScreen = GetComponent<SplashScreen>();
            }
            return _splashScreen;
        }
    }

    private tk2dUIItem _downloadButton;
    public tk2dUIItem downloadButton
    {
        get
        {
            if (_downloadButton == null)
            {
                _downloadButton = splashScreen.container.Find("DownloadButton").GetComponent<tk2dUIItem>();
            }
            return _downloadButton;
        }
    }

    private tk2dUIItem _laterButton;
    public tk2dUIItem laterButton
    {
        get
        {
            if (_laterButton == null)
            {
                _laterButton = splashScreen.container.Find("LaterButton").GetComponent<tk2dUIItem>();
            }
            return _laterButton;

        }
    }

    private BigPharmaPatchLogic _patchLogic;
    public BigPharmaPatchLogic patchLogic
    {
        get
        {
            if (_patchLogic == null)
            {
                _patchLogic = GetComponent<BigPharmaPatchLogic>();
            }
            return _patchLogic;
        }
    }

    private string downloading;

    private string textToShow;

    private string releaseNotes;

    /// <summary>
    /// The buttons stay hidden until setState(1) shows them.
    /// </summary>
    void Start()
    {
        downloadButton.OnClick += DownloadPatch;
        downloadButton.gameObject.SetActive(false);
        laterButton.OnClick += LaterButtonPressed;
        laterButton.gameObject.SetActive(false);
    }

    private void DownloadPatch()
    {
    }

    /// <summary>
    /// Clearing releaseNotes as well as the mesh text stops Update from writing the old notes back.
    /// </summary>
    private void LaterButtonPressed()
    {
        downloadButton.gameObject.SetActive(false);
        laterButton.gameObject.SetActive(false);
        releaseNotesTM.text = string.Empty;
        releaseNotes = string.Empty;
        textToShow = SS("&loading>");
        backbone.LoadGame();
    }

    /// <summary>
    /// State 1 shows both buttons and hides the bar; 3 and 4 hide the buttons; 5 hides the buttons
    /// and the bar; 0, 2 and any other value change nothing.
    /// </summary>
    public void setState(int guistate)
    {
        if (guistate == 0)
        {
            return;
        }
        else if (guistate == 1)
        {
            downloadButton.gameObject.SetActive(true);
            laterButton.gameObject.SetActive(true);
            splashScreen.bar.gameObject.SetActive(false);
        }
        else if (guistate == 2)
        {
            return;
        }
        else if (guistate == 3 || guistate == 4)
        {
            downloadButton.gameObject.SetActive(false);
            laterButton.gameObject.SetActive(false);
        }
        else if (guistate == 5)
        {
            downloadButton.gameObject.SetActive(false);
            laterButton.gameObject.SetActive(false);
            splashScreen.bar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Takes effect on the next Update.
    /// </summary>
    public void setText(string text)
    {
        textToShow = text;
    }

    public void SetReleaseNotes(string releaseNotes)
    {
        this.releaseNotes = releaseNotes;
    }

    /// <summary>
    /// Empty release notes are skipped, so a cleared mesh stays empty.
    /// </summary>
    void Update()
    {
        if (textToShow != null)
        {
            textMesh.text = textToShow;
        }
        if (releaseNotes != null && releaseNotes != string.Empty)
        {
            releaseNotesTM.text = releaseNotes;
        }
    }

    /// <summary>
    /// Takes a percentage; 50 becomes 0.5 on the bar.
    /// </summary>
    public void setProgress(double progress)
    {
        splashScreen.SetProgress((float)progress / 100f);
    }
}
