/*
 * An options panel with four tabbed pages (gameplay, controls, video and audio). Each child object
 * is found by name the first time it is needed and then cached. Start wires the exit button, the
 * apply button and the tab group, and only the gameplay page starts active. AnimateIn refreshes
 * every settings widget through UpdateComponents and then tweens the panel into view. ApplyChanges
 * has each widget commit its pending choice and then closes the panel. A resolution or
 * display-mode change is applied behind a transition fade and ends by returning to the main menu.
 */
using UnityEngine;
using System;

public class OptionsDialog : BigPharmaBase {
    /// <summary>
    /// Fixes how many children named "Slider0", "Slider1" and so on the audioSliders getter looks
    /// up. The audio page must have a child for each index from 0 to N_AUDIO_SLIDERS - 1.
    /// </summary>
    const int N_AUDIO_SLIDERS = 4;

    tk2dSlicedSprite _background;
    tk2dUIItem _dismissButton;
    Fader _fader;
    tk2dUIToggleButtonGroup _toggleGroup;
    Fader _gameplay;
    Fader _controls;
    tk2dUIScrollableArea _controlScroller;
    Transform _controlContainer;
    Fader _video;
    Fader _audio;
    tk2dUIItem _applyChanges;
    RunInBackground _runInBackground;
    ProductNeedsName _productNeedsName;
    KeyBindingsList _keyBindingsList;
    PanMouseButton _panMouseButton;
    RotateMouseWheel _rotateMouseWheel;
    EdgeScrolling _edgeScrolling;
    Transform _videoComponentHolder;
    tk2dTextMesh _noChangeInGame;
    ResolutionDropDown _resolutionDropDown;
    DisplayDropDown _displayDropDown;
    AudioSlider[] _audioSliders;
    /// <summary>
    /// Invoked at the start of every UpdateComponents with the inGame flag, before any widget is
    /// initialised.
    /// </summary>
    public System.Action<bool> OnUpdateComponents;
    public System.Action OnDismiss;

    /// <summary>
    /// Cleared at the end of the first UpdateComponents. Widgets whose Init adds drop-down items
    /// each time it runs are only initialised while this is still true.
    /// </summary>
    bool firstTime = true;

    public Vector3 offset { get; set; }
    public bool visible;
    /// <summary>
    /// True while a fade-in or fade-out is running. Update ignores Escape in that time, so a
    /// dismissal cannot start in the middle of an animation.
    /// </summary>
    bool animating;
    public bool inGame;

    static Tweendle _MOVE_IN;
    static Tweendle MOVE_IN {
        get {
            // Because of setIsFrom, the tween runs from local position zero to wherever the
            // transform already is. The tween is static, built on first use and shared by every
            // dialog.
            if(_MOVE_IN == null) _MOVE_IN = new Tweendle(new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.QuadInOut).setIsFrom());
            return _MOVE_IN;
        }
    }
    static Tweendle _SCALE_IN;
    static Tweendle SCALE_IN {
        get {
            // Also a from-tween: it grows the panel from zero scale to its current scale.
            if(_SCALE_IN == null) _SCALE_IN = new Tweendle(new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.QuadInOut).setIsFrom());
            return _SCALE_IN;
        }
    }
    static Tweendle _MOVE_OUT;
    static Tweendle MOVE_OUT {
        get {
            // The out-tweens are normal tweens. They move the panel to position zero and shrink it
            // to zero scale, mirroring MOVE_IN and SCALE_IN.
            if(_MOVE_OUT == null) _MOVE_OUT = new Tweendle(new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.QuadInOut));
            return _MOVE_OUT;
        }
    }
    static Tweendle _SCALE_OUT;
    static Tweendle SCALE_OUT {
        get {
            if(_SCALE_OUT == null) _SCALE_OUT = new Tweendle(new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.QuadInOut));
            return _SCALE_OUT;
        }
    }

    public tk2dSlicedSprite background {
        get {
            // Transform.Find returns null for a missing child, so a renamed child makes the
            // GetComponent call throw a NullReferenceException here rather than giving a null
            // field.
            if(_background == null) _background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
            return _background;
        }
    }
    public tk2dUIItem dismissButton {
        get {
            if(_dismissButton == null) _dismissButton = transform.Find("Exit").GetComponent<tk2dUIItem>();
            return _dismissButton;
        }
    }
    public Fader fader {
        get {
            if(_fader == null) _fader = GetComponent<Fader>();
            return _fader;
        }
    }
    public tk2dUIToggleButtonGroup toggleGroup {
        get {
            if(_toggleGroup == null) _toggleGroup = GetComponent<tk2dUIToggleButtonGroup>();
            return _toggleGroup;
        }
    }
    public Fader gameplay {
        get {
            if(_gameplay == null) _gameplay = transform.Find("Gameplay").GetComponent<Fader>();
            return _gameplay;
        }
    }
    public Fader controls {
        get {
            if(_controls == null) _controls = transform.Find("Controls").GetComponent<Fader>();
            return _controls;
        }
    }
    public tk2dUIScrollableArea controlScroller {
        get {
            // The scroller component sits on the Controls page object itself, not on a child.
            if(_controlScroller == null) _controlScroller = controls.GetComponent<tk2dUIScrollableArea>();
            return _controlScroller;
        }
    }
    public Transform controlContainer {
        get {
            if(_controlContainer == null) _controlContainer = controls.transform.Find("Container");
            return _controlContainer;
        }
    }
    public Fader video {
        get {
            if(_video == null) _video = transform.Find("Video").GetComponent<Fader>();
            return _video;
        }
    }
    public Fader audio {
        get {
            if(_audio == null) _audio = transform.Find("Audio").GetComponent<Fader>();
            return _audio;
        }
    }
    public tk2dUIItem applyChanges {
        get {
            if(_applyChanges == null) _applyChanges = transform.Find("ApplyChanges").GetComponent<tk2dUIItem>();
            return _applyChanges;
        }
    }
    public RunInBackground runInBackground {
        get {
            if(_runInBackground == null) _runInBackground = gameplay.transform.Find("RunInBackground").GetComponent<RunInBackground>();
            return _runInBackground;
        }
    }
    public ProductNeedsName productNeedsName {
        get {
            if(_productNeedsName == null) _productNeedsName = gameplay.transform.Find("ProductNeedsName").GetComponent<ProductNeedsName>();
            return _productNeedsName;
        }
    }
    public KeyBindingsList keyBindingsList {
        get {
            if(_keyBindingsList == null) _keyBindingsList = controlContainer.transform.Find("KeyBindings").GetComponent<KeyBindingsList>();
            return _keyBindingsList;
        }
    }
    public PanMouseButton panMouseButton {
        get {
            if(_panMouseButton == null) _panMouseButton = controlContainer.transform.Find("PanMouseButton").GetComponent<PanMouseButton>();
            return _panMouseButton;
        }
    }
    public RotateMouseWheel rotateMouseWheel {
        get {
            if(_rotateMouseWheel == null) _rotateMouseWheel = controlContainer.transform.Find("RotateMouseWheel").GetComponent<RotateMouseWheel>();
            return _rotateMouseWheel;
        }
    }
    public EdgeScrolling edgeScrolling {
        get {
            if(_edgeScrolling == null) _edgeScrolling = controlContainer.transform.Find("EdgeScrolling").GetComponent<EdgeScrolling>();
            return _edgeScrolling;
        }
    }
    public Transform videoComponentHolder {
        get {
            if(_videoComponentHolder == null) _videoComponentHolder = video.transform.Find("Holder");
            return _videoComponentHolder;
        }
    }
    public tk2dTextMesh noChangeInGame {
        get {
            if(_noChangeInGame == null) _noChangeInGame = video.transform.Find("NoChangeInGame").GetComponent<tk2dTextMesh>();
            return _noChangeInGame;
        }
    }
    public ResolutionDropDown resolutionDropDown {
        get {
            if(_resolutionDropDown == null) _resolutionDropDown = videoComponentHolder.transform.Find("Resolution").GetComponent<ResolutionDropDown>();
            return _resolutionDropDown;
        }
    }
    public DisplayDropDown displayDropDown {
        get {
            if(_displayDropDown == null) _displayDropDown = videoComponentHolder.transform.Find("Display").GetComponent<DisplayDropDown>();
            return _displayDropDown;
        }
    }
    public AudioSlider[] audioSliders {
        get {
            if(_audioSliders == null) {
                // Allocated and filled once. After that, the same array is returned on every call.
                _audioSliders = new AudioSlider[N_AUDIO_SLIDERS];
                for(int i = 0; i < N_AUDIO_SLIDERS; i++) {
                    _audioSliders[i] = audio.transform.Find("Slider" + i).GetComponent<AudioSlider>();
                }
            }
            return _audioSliders;
        }
    }

    void Start() {
        dismissButton.OnClick += () => Dismiss();
        // Only the page whose index matches the selected tab fades in, and the other three fade
        // out. A selected index outside 0 to 3 fades out all four pages.
        toggleGroup.OnChange += delegate(tk2dUIToggleButtonGroup group) {
            if(group.SelectedIndex == 0) gameplay.FadeIn();
            else gameplay.FadeOut();

            if(group.SelectedIndex == 1) controls.FadeIn();
            else controls.FadeOut();

            if(group.SelectedIndex == 2) video.FadeIn();
            else video.FadeOut();

            if(group.SelectedIndex == 3) audio.FadeIn();
            else audio.FadeOut();
        };
        // The starting state matches the gameplay tab: gameplay active, every other page inactive.
        gameplay.gameObject.SetActive(true);
        controls.gameObject.SetActive(false);
        video.gameObject.SetActive(false);
        audio.gameObject.SetActive(false);

        applyChanges.OnClick += ApplyChanges;
    }

    void Update() {
        // Escape closes the dialog only while it is shown, not animating, and not waiting for a
        // key binding. Otherwise a key pressed for a binding would also close the dialog.
        if(Input.GetKeyDown(KeyCode.Escape) && visible && !animating && !keyBindingsList.IsCurrentlyBinding()) Dismiss();
    }

    public void AnimateIn() {
        // We need the parent to scale as all the children are absolute
        transform.localScale = Vector3.one;

        // Widgets are refreshed before the panel appears, so each opening shows the currently
        // stored settings.
        UpdateComponents(inGame);
        visible = true;
        animating = true;
        // Places the panel using the background's dimensions plus offset. For example, an 800 x
        // 600 background with zero offset gives (-4, 3, 0). MOVE_IN then moves the panel from the
        // origin to this spot over 0.2 seconds.
        transform.localPosition = new Vector3((-background.dimensions.x / 200), (background.dimensions.y / 200), 0.0f) + offset;
        // animating is cleared only when the fade-in completes, not when the tweens end.
        fader.FadeIn(0.2f, () => animating = false);
        MOVE_IN.PlayTween(transform, 0.2f);
        SCALE_IN.PlayTween(transform, 0.2f);
        backbone.soundBox.PlaySound("menu_dialog_appear");
    }

    public void Dismiss(bool doOnDismiss = true) {
        // Closes every open drop-down list under the dialog first, so no expanded list is left
        // showing while the panel fades away.
        foreach(DropDownList ddl in transform.GetComponentsInChildren<DropDownList>()) {
            ddl.Dismiss();
        }

        visible = false;
        animating = true;
        // These tweens leave the panel at zero scale. The localScale reset at the top of AnimateIn
        // is what makes the next opening visible again.
        MOVE_OUT.PlayTween(transform, 0.2f);
        SCALE_OUT.PlayTween(transform, 0.2f);
        // OnDismiss fires only after the fade-out ends, and not at all when the caller passes
        // doOnDismiss as false.
        fader.FadeOut(0.2f, delegate() {
            animating = false;
            if(doOnDismiss && OnDismiss != null) OnDismiss();
        });
        backbone.soundBox.PlaySound("menu_dialog_dismiss");
    }

    void UpdateComponents(bool inGame) {
        if(OnUpdateComponents != null) OnUpdateComponents(inGame);
        if(firstTime) {
            runInBackground.Init();
            productNeedsName.Init();
        }
        // Unlike the one-time widgets, the key bindings list is re-initialised and re-parented to
        // the scroller on every opening.
        keyBindingsList.Init();
        keyBindingsList.SetParent(controlScroller.backgroundUIItem);
        // The list's endY is negated to give the scrollable length. The wheel step is 1 divided by
        // (that length minus 10 * heightScale). For example, endY = -30 and heightScale = 2 give
        // ContentLength 30 and a step of 1/10.
        controlScroller.ContentLength = -keyBindingsList.endY;
        controlScroller.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 1f / (controlScroller.ContentLength - 10 * backbone.heightScale);

        if(firstTime) {
            // These three sit inside the scrolled container, so each gets the scroller's
            // background item as its UI parent.
            panMouseButton.Init(controlScroller.backgroundUIItem);
            rotateMouseWheel.Init(controlScroller.backgroundUIItem);
            edgeScrolling.Init(controlScroller.backgroundUIItem);
        }

        // In a game the video controls are hidden and a notice is shown instead. If the first
        // opening happens in a game, firstTime is already false on later openings, so this method
        // never initialises these two lists.
        noChangeInGame.gameObject.SetActive(inGame);
        videoComponentHolder.gameObject.SetActive(!inGame);
        if(!inGame && firstTime) {
            displayDropDown.Init();
            resolutionDropDown.Init();
        }

        // Every opening re-initialises every audio slider.
        foreach(AudioSlider audioSlider in audioSliders) audioSlider.Init();
        firstTime = false;
    }

    void ApplyChanges() {
        // NOT_SET means the user made no choice. In that case Application.runInBackground and the
        // stored OTHER/RUN_IN_BACKGROUND setting are left unchanged.
        if(runInBackground.newValue != RunInBackground.Value.NOT_SET) {
            bool on = runInBackground.newValue == RunInBackground.Value.ON;
            Application.runInBackground = on;
            backbone.store.SetBoolSetting("OTHER", "RUN_IN_BACKGROUND", on);
        }

        // Each widget's ApplyChanges checks its own pending value and does nothing when none was
        // chosen.
        productNeedsName.ApplyChanges();

        keyBindingsList.ApplyChanges();

        panMouseButton.ApplyChanges();

        rotateMouseWheel.ApplyChanges();

        edgeScrolling.ApplyChanges();

        // The screen change waits until the transition screen has faded in. ChangeResolution is
        // the callback, so it runs after this method has already called Dismiss.
        if(resolutionDropDown.newResolution != null || displayDropDown.newDisplay != DisplayDropDown.Display.NOT_SET)
            backbone.transitionScreen.FadeIn(ChangeResolution);

        foreach(AudioSlider audioSlider in audioSliders) {
            // Volume settings are written for every slider on every apply, whether or not the
            // slider was moved.
            backbone.soundBox.ChangeVolumeSetting(audioSlider.type, audioSlider.slider.p);
        }

        // This is a normal dismissal, so OnDismiss fires once the fade-out ends.
        Dismiss();
    }

    void ChangeResolution() {
        // first set resolution (not sure if there is a specific order)
        int width, height;
        // A null newResolution means the user changed only the display mode, so the current screen
        // size is kept.
        if(resolutionDropDown.newResolution != null) {
            width = resolutionDropDown.newResolution.w;
            height = resolutionDropDown.newResolution.h;
        } else {
            width = Screen.width;
            height = Screen.height;
        }
        // now fullscreen
        bool full;
        // BORDERLESS, like WINDOWED, passes false for fullscreen. NOT_SET keeps the current
        // fullscreen state.
        if(displayDropDown.newDisplay == DisplayDropDown.Display.FULLSCREEN) {
            full = true;
        } else if(displayDropDown.newDisplay == DisplayDropDown.Display.WINDOWED) {
            full = false;
        } else if(displayDropDown.newDisplay == DisplayDropDown.Display.BORDERLESS) {
            full = false;
        } else {
            full = Screen.fullScreen;
        }
        Screen.SetResolution(width, height, full);
        // The same width, height and fullscreen values passed to SetResolution are saved to the
        // ini.
        backbone.store.SaveResolutionToIni(width, height, full);

        // next frame we are going to have to do a lot of stuff to readjust stuff that is screen size related
        backbone.StartCoroutine(BrimeTec.DoInOneFrame(delegate() {
            // Clears the static values cached by EffectColumn and EffectItem, destroys all panels,
            // and returns to the main menu. The coroutine runs on backbone rather than on this
            // dialog.
            EffectColumn.ResetStaticValues();
            EffectItem.ResetStaticValues();
            backbone.DestroyAllPanels();
            backbone.ReturnToMainMenu();
        }));
    }
}
