/*
 * Modal dialog that lists three loan items and pops in with a combined move, scale and fade. It
 * can be dismissed by its exit button, by a blocker click with id 1 or by the Return key.
 * AnimateIn builds the items on first use, marks the dialog visible, refreshes the items and turns
 * camera scrolling off. Dismiss plays the reverse tweens, turns scrolling back on, and clears
 * visible and animating only when the fade-out ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoanDialog : BigPharmaBase {
    /// <summary>
    /// The z of the dialog's world position, and also the start and end point of the move tweens.
    /// </summary>
    private const float DEPTH = -1f;

    /// <summary>
    /// The four tween configs are static and built on first read, so all LoanDialog instances share
    /// them.
    /// </summary>
    private static Tweendle _MOVE_IN;
    private static Tweendle MOVE_IN { get {
            if(_MOVE_IN == null) {
                // setIsFrom makes the dialog start at (0, 0, DEPTH) and move to the position it
                // already has, which AnimateIn sets just before playing.
                _MOVE_IN = new Tweendle(new GoTweenConfig().localPosition(new Vector3(0, 0, DEPTH), false).setEaseType(GoEaseType.QuadOut).setIsFrom());
            }

            return _MOVE_IN;
        }
    }

    private static Tweendle _SCALE_IN;
    private static Tweendle SCALE_IN { get {
            if(_SCALE_IN == null) {
                // Grows from zero width and height to the current scale; z stays 1.
                _SCALE_IN = new Tweendle(new GoTweenConfig().scale(new Vector3(0, 0, 1), false).setEaseType(GoEaseType.QuadOut).setIsFrom());
            }

            return _SCALE_IN;
        }
    }

    private static Tweendle _MOVE_OUT;
    private static Tweendle MOVE_OUT { get {
            if(_MOVE_OUT == null) {
                // Without setIsFrom, the out tweens end at (0, 0, DEPTH) and at zero scale, which
                // is why AnimateIn resets the scale to one before each showing.
                _MOVE_OUT = new Tweendle(new GoTweenConfig().localPosition(new Vector3(0, 0, DEPTH), false).setEaseType(GoEaseType.QuadIn));
            }

            return _MOVE_OUT;
        }
    }

    private static Tweendle _SCALE_OUT;
    private static Tweendle SCALE_OUT { get {
            if(_SCALE_OUT == null) {
                _SCALE_OUT = new Tweendle(new GoTweenConfig().scale(new Vector3(0, 0, 1), false).setEaseType(GoEaseType.QuadIn)); }

            return _SCALE_OUT; }
    }


    private Transform _dialog;
    public Transform dialog {
        get {
            if(_dialog == null) {
                _dialog = transform.Find("Dialog");
            }

            return _dialog;
        }
    }

    private tk2dSlicedSprite _background;
    public tk2dSlicedSprite background {
        get {
            if(_background == null) {
                _background = transform.Find("Dialog/Background").GetComponent<tk2dSlicedSprite>();
            }

            return _background;
        }
    }

    private tk2dUIItem _dismissUIItem;
    public tk2dUIItem dismissUIItem {
        get {
            if(_dismissUIItem == null) {
                _dismissUIItem = transform.Find("Dialog/Exit").GetComponent<tk2dUIItem>();
            }

            return _dismissUIItem;
        }
    }

    private tk2dUIItem _uiBlocker;
    public tk2dUIItem uiBlocker {
        get {
            if(_uiBlocker == null) {
                _uiBlocker = transform.Find("UIBlocker").GetComponent<tk2dUIItem>();
            }

            return _uiBlocker;
        }
    }

    private Fader _fader;
    public Fader fader {
        get {
            if(_fader == null) {
                _fader = GetComponent<Fader>();
            }

            return _fader;
        }
    }

    private Transform _container;
    public Transform container {
        get {
            if(_container == null) {
                _container = dialog.Find("Container");
            }

            return _container;
        }
    }

    /// <summary>
    /// The horizontal step between loan items; 0 means not yet measured.
    /// </summary>
    private float spacer;

    private List<LoanItem> items = new List<LoanItem>();

    public bool visible;
    public bool animating;

    void Start() {
        dismissUIItem.OnClick += () => {
            Dismiss();
        };

        // Only a blocker click that reports id 1 dismisses.
        uiBlocker.OnClickWithId += (int i) => {
            if(i == 1)
                Dismiss();
        };
    }

    /// <summary>
    /// Return dismisses whenever this component updates.
    /// </summary>
    void Update() {
        if(Input.GetKeyDown(KeyCode.Return)) {
            Dismiss();
        }
    }

    public void AnimateIn() {
        animating = true;

        // visible must be set before UpdateValues, which does nothing otherwise.
        visible = true;
        transform.position = new Vector3(0, 0, DEPTH);
        dialog.localScale = Vector3.one;

        CreateLoanItems();
        UpdateValues();

        // Offsets by half the background size in units of 100, plus 0.35 up: a 400 by 300
        // background gives (-2, 1.85, 0).
        dialog.localPosition = new Vector3(-background.dimensions.x / 200, background.dimensions.y / 200 + .35f, 0);
        MOVE_IN.PlayTween(dialog.transform, .3f);
        SCALE_IN.PlayTween(dialog.transform, .3f);
        fader.FadeIn(.3f, () => {
            animating = false;
        } , 0);

        backbone.soundBox.PlaySound("message_dialog_appear");
        // Camera scrolling stays off until Dismiss turns it back on.
        backbone.mainCamera.isScrollEnabled = false;
    }

    void GetSpacerWidth(LoanItem item) {
        // Measured once, from the first item: its width divided by 100 plus a 0.01 gap, so a width
        // of 250 gives 2.51.
        if(spacer == 0) {
            spacer = item.background.dimensions.x / 100 + .01f;
        }
    }

    public void Dismiss(bool forced = false) {
        animating = true;

        MOVE_OUT.PlayTween(dialog.transform, .3f).play();
        SCALE_OUT.PlayTween(dialog.transform, .3f).play();
        fader.FadeOut(.3f, () => {
            visible = false;
            animating = false;
        } , 0);

        backbone.mainCamera.isScrollEnabled = true;
        backbone.soundBox.PlaySound("message_dialog_dismiss");
    }

    private void CreateLoanItems() {
        // Items are built only while the list is empty, so later showings reuse them; item i sits
        // at x = spacer * i (0, 2.51, 5.02 in the example above) and gets loan number i.
        if(items.Count == 0) {
            for(int i = 0; i < 3; i++) {
                LoanItem loanItem = backbone.CreateLoanItem();
                GetSpacerWidth(loanItem);

                loanItem.transform.parent = container;
                loanItem.transform.localPosition = new Vector3(spacer * i, 0, 0);
                loanItem.SetLoanNumber(i);

                items.Add(loanItem);
            }
        }
    }

    public void UpdateValues() {
        // While hidden, calls change nothing.
        if(visible) {
            foreach(LoanItem item in items) {
                item.UpdateInfo();
            }
        }
    }
}
