/*
 * Shows one game notification as a modal dialog. It fills child widgets under "Dialog", connects
 * keys and clicks to actions, animates in, and on dismissal animates out and destroys itself. Each
 * public Set method is a setup entry point. It fills the widgets, adds closures to button clicks
 * and to the DoOnEnter, DoOnEscape and DoOnDismiss delegates, then calls AnimateIn last. Child
 * widgets are found lazily by path and cached on first access. The four tween configurations are
 * static, so every dialog instance shares them. Dismiss runs at most once per dialog: it updates
 * the message queue bubble, runs DoOnDismiss, plays the out tweens, removes the click colliders,
 * and destroys the game object when the fade-out ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class MessageDialog : BigPharmaBase
{
	/// <summary>
	/// Vertical gap used in the layout code, always multiplied by backbone.heightScale before use.
	/// </summary>
	private const float BUTTON_SPACER = 0.2f;
	/// <summary>
	/// Z coordinate that AnimateIn gives the dialog root, with x and y reset to 0.
	/// </summary>
	private const float MESSAGE_DEPTH = -1.0f;
	
	/// <summary>
	/// Each backing field is filled on first access to its property and then reused by every
	/// dialog, so backbone.guiWidth and guiHeight are read only once.
	/// </summary>
	private static Tweendle _MOVE_IN = null;
	private static Tweendle _SCALE_IN = null;
	private static Tweendle _MOVE_OUT = null;
	private static Tweendle _SCALE_OUT = null;
	
	private static Tweendle MOVE_IN
	{
		get
        {
			if (_MOVE_IN == null)
            {
				// Because of setIsFrom, the dialog tweens from this offset of half the GUI width
				// left and half the GUI height up, back to the local position it held when the
				// tween started.
				_MOVE_IN = new Tweendle(new GoTweenConfig().localPosition(new Vector3(-backbone.guiWidth / 2.0f, backbone.guiHeight / 2.0f, 0), false).setEaseType(GoEaseType.QuadInOut).setIsFrom());
            }
            return _MOVE_IN;
        }
	}
	private static Tweendle SCALE_IN
	{
		get
        {
			if (_SCALE_IN == null)
            {
				// Also a "from" tween: the dialog grows from zero scale to its current scale.
				_SCALE_IN = new Tweendle(new GoTweenConfig().scale(new Vector3(0f, 0f, 0f), false).setEaseType(GoEaseType.QuadInOut).setIsFrom());
            }
            return _SCALE_IN;
        }
	}
	private static Tweendle MOVE_OUT
	{
		get
        {
			if (_MOVE_OUT == null)
            {
				// Moves the dialog back to its parent's local origin; SCALE_OUT shrinks it to zero
				// scale over the same span.
				_MOVE_OUT = new Tweendle(new GoTweenConfig().localPosition(Vector3.zero, false).setEaseType(GoEaseType.QuadInOut));
            }
            return _MOVE_OUT;
        }
	}
	private static Tweendle SCALE_OUT
	{
		get
        {
			if (_SCALE_OUT == null)
            {
				_SCALE_OUT = new Tweendle(new GoTweenConfig().scale(new Vector3(0f, 0f, 0f), false).setEaseType(GoEaseType.QuadInOut));
            }
            return _SCALE_OUT;
        }
	}
	
	/// <summary>
	/// Transform.Find returns null for a missing child; here it just stays null and is searched
	/// again on the next access.
	/// </summary>
	private Transform _dialog = null;
	public Transform dialog
	{
		get
        {
            if (_dialog == null) { _dialog = transform.Find("Dialog"); }
            return _dialog;
        }
	}
	
    private tk2dSlicedSprite _background = null;
    public tk2dSlicedSprite background
    {
        get
        {
            // Unlike the dialog lookup, a missing child here makes GetComponent run on null and
            // throw; the same holds for the other single-path lookups below.
            if (_background == null) { _background = transform.Find("Dialog/Background").GetComponent<tk2dSlicedSprite>(); }
            return _background;
        }
    }

    private tk2dUIItem _dismissUIItem = null;
    public tk2dUIItem dismissUIItem
    {
        get
        {
            if (_dismissUIItem == null) { _dismissUIItem = transform.Find("Dialog/Exit").GetComponent<tk2dUIItem>(); }
            return _dismissUIItem;
        }
    }
    
    private tk2dUIItem _uiBlocker = null;
    public tk2dUIItem uiBlocker
    {
        get
        {
            if (_uiBlocker == null) { _uiBlocker = transform.Find("UIBlocker").GetComponent<tk2dUIItem>(); }
            return _uiBlocker;
        }
    }

    private Fader _fader = null;
    public Fader fader
    {
        get
        {
            if (_fader == null) { _fader = GetComponent<Fader>(); }
            return _fader;
        }
    }
    
    /// <summary>
    /// Looks for Image0 to Image4 and skips any that are missing, so list indices are compacted. If
    /// Image1 is absent, Image2 becomes images[1], and the Set methods index this list directly.
    /// </summary>
    private List<tk2dSprite> _images = null;
    public List<tk2dSprite> images
    {
        get
        {
            if (_images == null)
            {
                _images = new List<tk2dSprite>();
                for (int i = 0; i < 5; i++)
                {
                    Transform child = transform.Find("Dialog/Image" + i);
                    if (child != null) { _images.Add(child.GetComponent<tk2dSprite>()); }
                }
            }
            return _images;
        }
    }
    
    /// <summary>
    /// Same compacting scan over Text0 to Text9; the Set methods use indices up to texts[7].
    /// </summary>
    private List<tk2dTextMesh> _texts = null;
    public List<tk2dTextMesh> texts
    {
        get
        {
            if (_texts == null)
            {
                _texts = new List<tk2dTextMesh>();
                for (int i = 0; i < 10; i++)
                {
                    Transform child = transform.Find("Dialog/Text" + i);
                    if (child != null) { _texts.Add(child.GetComponent<tk2dTextMesh>()); }
                }
            }
            return _texts;
        }
    }
    
    /// <summary>
    /// Same compacting scan over Button0 to Button4.
    /// </summary>
    private List<tk2dUIItem> _buttons = null;
    public List<tk2dUIItem> buttons
    {
        get
        {
            if (_buttons == null)
            {
                _buttons = new List<tk2dUIItem>();
                for (int i = 0; i < 5; i++)
                {
                    Transform child = transform.Find("Dialog/Button" + i);
                    if (child != null) { _buttons.Add(child.GetComponent<tk2dUIItem>()); }
                }
            }
            return _buttons;
        }
    }
    
    private ResearchYields _yields = null;
    public ResearchYields yields
    {
    	get
        {
            if (_yields == null) { _yields = transform.Find("Dialog/Yields").GetComponent<ResearchYields>(); }
            return _yields;
        }
    }
    
    /// <summary>
    /// Created through backbone only on first access and handed to SwapForPlaceholder with the
    /// placeholder child, so dialogs that never read it create none.
    /// </summary>
    private EffectColumn _propertySquare = null;
    public EffectColumn propertySquare
    {
    	get
        {
			if (_propertySquare == null)
			{
				_propertySquare = backbone.CreateEffectColumn();
				_propertySquare.gameObject.SwapForPlaceholder(transform.Find("Dialog/PropertySquarePlaceholder").gameObject);
			}
            return _propertySquare;
        }
    }
    
    /// <summary>
    /// Same lazy creation as propertySquare, using the effect item placeholder.
    /// </summary>
    private EffectItem _effectItem = null;
    public EffectItem effectItem
    {
    	get
        {
			if (_effectItem == null)
			{
				_effectItem = backbone.CreateEffectItem();
				_effectItem.gameObject.SwapForPlaceholder(transform.Find("Dialog/EffectItemPlaceholder").gameObject);
			}
            return _effectItem;
        }
    }
    
    private tk2dUITextInput _input = null;
    public tk2dUITextInput input
    {
    	get
        {
            if (_input == null) { _input = transform.Find("Dialog/Input").GetComponent<tk2dUITextInput>(); }
            return _input;
        }
    }

	public DialogType dialogType;
	/// <summary>
	/// Message queue entry this dialog was opened for; when it is null, Dismiss leaves the queue
	/// alone.
	/// </summary>
	public MessageBubble bubble;
	
	// Executed when Enter is pressed
	private Action DoOnEnter;
	// Executed when Escape is pressed
	private Action DoOnEscape;
	// Executed when the dialog is dismissed
	private Action DoOnDismiss;
	// Set by the first Dismiss, so a key or click during the fade-out doesn't dismiss again
	private bool dismissed;
    
    /// <summary>
    /// Exit clicks always dismiss; clicks on the blocker dismiss only when the item reports id 1,
    /// and other ids are ignored.
    /// </summary>
    private void Start()
    {
        dismissUIItem.OnClick += () =>
        {
            Dismiss();
        };

        uiBlocker.OnClickWithId += (int i) =>
        {
            if (i == 1)
            {
                Dismiss();
            }
        };
    }

    /// <summary>
    /// Polled every frame. The delegates stay null until a Set method adds to them, so keys do
    /// nothing before setup. Because every Set method uses +=, calling two of them would stack both
    /// sets of actions.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return) && DoOnEnter != null)
            DoOnEnter();
        if (Input.GetKeyDown(KeyCode.Escape) && DoOnEscape != null)
            DoOnEscape();
    }

	public void SetResearchSpec(ResearchSpec spec)
	{
		// Research ids with no entry in the sprite table fall back to the "research_placeholder"
		// sprite.
		if (ResearchBox.SPRITE_FROM_ID.ContainsKey(spec.id))
        {
            images[0].SetSprite(ResearchBox.SPRITE_FROM_ID[spec.id]);
        }
        else
        {
            images[0].SetSprite("research_placeholder");
        }
        texts[0].text = SS("&" + spec.id + ">");
        yields.SetYields(spec.yields, true);

        // The button and Enter both switch to the research tab before dismissing; Escape only
        // dismisses.
        buttons[0].OnClick += () =>
        {
            backbone.gameGUI.SwitchToTab((int)GameGUI.Tab.RESEARCH_TAB);
			this.Dismiss();
        };

        DoOnEnter += () =>
        {
            backbone.gameGUI.SwitchToTab((int)GameGUI.Tab.RESEARCH_TAB);
			this.Dismiss();
        };

        DoOnEscape += () =>
        {
			this.Dismiss();
        };
        
        // AnimateIn reads background.dimensions to place the dialog, so any resizing has to happen
        // before this call.
        AnimateIn();
	}
	
	public void SetIngredientSpec(DrugSpec spec)
	{
        // Sprite names come from the drug type's name: a name X gives "X_base_highres_0000" and
        // "X_colour_highres_0000". The colour layer is tinted with a colour computed from the
        // effects and concentration.
        string nameText = Drug.NAME_FROM_TYPE[spec.type];
        images[0].SetSprite(nameText + "_base_highres_0000");
        images[1].SetSprite(nameText + "_colour_highres_0000");
        images[1].color = TWMath.CalculateColorFromEffects(spec.effects, spec.concentration);
        texts[0].text = spec.name;
        
        propertySquare.SetEffects(spec.effects, spec.concentration, spec.type, true, false);

        buttons[0].OnClick += () =>
        {
            backbone.gameGUI.SwitchToTab((int)GameGUI.Tab.INGREDIENTS_TAB);
			this.Dismiss();
        };

        DoOnEnter += () =>
        {
            backbone.gameGUI.SwitchToTab((int)GameGUI.Tab.INGREDIENTS_TAB);
			this.Dismiss();
        };

        DoOnEscape += () =>
        {
			this.Dismiss();
        };
        
        AnimateIn();
	}
	
    public void SetProduct(ProductData product)
    {
        // Plays a key sound for every change to the name field.
        input.OnTextChange += OnTextChanged;

        string nameText = Drug.NAME_FROM_TYPE[product.type];
        images[0].SetSprite(nameText + "_base_highres_0000");
        images[1].SetSprite(nameText + "_colour_highres_0000");
        images[1].color = TWMath.CalculateColorFromEffects(product.GetEffects(), product.concentration);
        
        propertySquare.SetEffects(product.GetEffects(), product.concentration, product.type, true, false);
        
        // The generated name is prefilled and focused, so pressing Enter right away accepts it.
        string defaultName = product.GenerateDefaultName();
        input.Text = defaultName;
        input.SetFocus();

        // Runs on every dismissal path, whether naming, forgetting or Escape. When
        // whenProductNeedsName is 1 and the speed toggle is at index 0, it toggles the speed
        // controls.
        DoOnDismiss += () =>
        {
            if (backbone.control.whenProductNeedsName == 1 && backbone.gameGUI.speedControls.toggleGroup.SelectedIndex == 0)
            {
                backbone.gameGUI.speedControls.Toggle();
            }
        };

        buttons[0].OnClick += () =>
        {
            NameProduct(product);
        };

        // Marks the product forgotten and forces the dismissal, so the bubble leaves the queue
        // even if it is not dismissable.
        buttons[1].OnClick += () =>
        {
            product.forgotten = true;
			this.Dismiss(true);
        };

        DoOnEnter += () =>
        {
            NameProduct(product);
        };
        
        // Dismisses without forcing, so the product keeps no new name and a non-dismissable bubble
        // is only deselected.
        DoOnEscape += () =>
        {
			this.Dismiss();
        };
        
        AnimateIn();
    }
    
	/// <summary>
	/// An empty name or one that already exists changes nothing and leaves the dialog open. A valid
	/// name is stored and the dismissal is forced.
	/// </summary>
	private void NameProduct(ProductData product)
	{
		if (!input.Text.Equals(string.Empty) && !backbone.currentGame.IsProductNameExist(input.Text))
		{
			product.name = input.Text;
			this.Dismiss(true);
		}
	}
	
    private void OnTextChanged(tk2dUITextInput input)
    {
        backbone.soundBox.PlaySound("on_key_entry", 1f, 0);
    }

    /// <summary>
    /// Shows the competitor's face and picks one of three messages, in priority order: patent risk,
    /// then direct competition, then neither.
    /// </summary>
    public void SetNewAiProduct(ProductData product)
    {
        CompanyData competitor = backbone.currentGame.companyByPlayer[product.player];
        images[2].SetSprite(competitor.face);

        ProductData competitionProduct;
        ProductData patentedProduct = null;
        
        // When "research_patents" is in the disabled list, no patent check runs and the method
        // goes straight to the competition check.
        if (!backbone.currentGame.disabledResearch.Contains("research_patents"))
        {
            patentedProduct = backbone.currentGame.GetPlayerProductPatentRiskWith(product);
        }

        competitionProduct = null;
        // The competition lookup runs only when no patent risk was found.
        if (patentedProduct == null)
        {
            competitionProduct = backbone.currentGame.GetPlayerProductInCompetitionWith(product);
        }

        if (patentedProduct != null)
        {
            texts[1].text = SS("&newaiproductcompetepatent>",
                competitor.GetDisplayName(),
                product.name,
                patentedProduct.name);
        }
        else if (competitionProduct != null)
        {
            texts[1].text = SS("&newaiproductcompete>",
                competitor.GetDisplayName(),
                product.name,
                competitionProduct.name);
        }
		else
        {
			texts[1].text = SS("&newaiproductnoncompete>",
				competitor.GetDisplayName(),
				product.name);
        }
        
        string nameText = Drug.NAME_FROM_TYPE[product.type];
        images[0].SetSprite(nameText + "_base_highres_0000");
        images[1].SetSprite(nameText + "_colour_highres_0000");
        images[1].color = TWMath.CalculateColorFromEffects(product.GetEffects(), product.concentration);

        // Sets the product image's y to the midpoint between the bottom of the message text and a
        // point 0.57 height units above the button, then raises it by one spacer. Example with
        // heightScale 1, text y 1, text height 0.6 and button y -2: (1 - 0.6 - 2 + 0.57) / 2 + 0.2
        // = -0.315.
        images[0].transform.localPosition = new Vector3(images[0].transform.localPosition.x,
			(texts[1].transform.localPosition.y
                - texts[1].GetEstimatedMeshBoundsForString(texts[1].text).size.y
                + buttons[0].transform.localPosition.y + 0.57f * backbone.heightScale) / 2f + BUTTON_SPACER * backbone.heightScale,
				images[0].transform.localPosition.z);
        // The colour layer sits on the base layer, and the name label goes 0.55 scaled units below
        // it in the competitor's colour.
        images[1].transform.localPosition = images[0].transform.localPosition;
        texts[2].text = product.name;
        texts[2].color = competitor.GetColor();
        texts[2].transform.localPosition = images[0].transform.localPosition + new Vector3(0, -0.55f * backbone.heightScale, 0);
        
        buttons[0].OnClick += () =>
        {
            backbone.gameGUI.SwitchToTab((int)GameGUI.Tab.COMPANY_TAB);
			this.Dismiss();
        };
        
        // This sound plays before the appear sound that AnimateIn plays.
        backbone.soundBox.PlaySound("bad_news");

        DoOnEnter += () =>
        {
            backbone.gameGUI.SwitchToTab((int)GameGUI.Tab.COMPANY_TAB);
			this.Dismiss();
        };
        
        DoOnEscape += () =>
        {
			this.Dismiss();
        };

        AnimateIn();
    }

    public void SetTesting(Effect effect)
    {
        // The effect name is wrapped in a colour code for its level, with "&W>" appended after it.
        // A level of 0 or above picks the cure explanation; a negative level picks the side-effect
        // one.
        texts[0].text = SS("&testingcompletetext>", CureBox.GetColorCodeByLevel(effect.level) + "&" + effect.id + ">&W>");
        if (effect.level >= 0)
            texts[1].text = SS("&testingexplanationcure>");
        else
            texts[1].text = SS("&testingexplanationsideeffect>");
            
        effectItem.SetEffect(effect);

        buttons[0].OnClick += () =>
        {
			this.Dismiss();
        };

        DoOnEnter += () =>
        {
			this.Dismiss();
        };

        DoOnEscape += () =>
        {
			this.Dismiss();
        };

        AnimateIn();

        // Unlike the other Set methods, this one plays its sound after AnimateIn.
        backbone.soundBox.PlaySound("testing_complete");
    }

    public void SetPatentWarningDialog()
    {
        images[0].SetSprite(backbone.currentGame.playerData.face);

        // Sets the speed toggle's index to 1 directly instead of calling Toggle.
        DoOnDismiss += () =>
        {
            if (backbone.gameGUI.speedControls.toggleGroup.SelectedIndex == 0)
            {
                // Pause the game
                backbone.gameGUI.speedControls.toggleGroup.SelectedIndex = 1;
            }
        };

        buttons[0].OnClick += () =>
        {
			this.Dismiss();
        };

        DoOnEnter += () =>
        {
			this.Dismiss();
        };
        
        DoOnEscape += () =>
        {
			this.Dismiss();
        };

        AnimateIn();
    }

    public void SetEvent(EventSpec eventSpec, bool eventEnded)
    {
        // Title and body text keys are built from the event id; eventEnded switches the body to
        // the "eventended." key.
        texts[0].text = SS("&event." + eventSpec.id + ".title>");
        if (eventEnded)
            texts[1].text = SS("&eventended." + eventSpec.id + ">");
        else
            texts[1].text = SS("&event." + eventSpec.id + ">");

        // Places the button below the body text by the larger of 1.2 scaled units and the text
        // height, plus one spacer. Example with heightScale 1 and text y 0.5: a text height of 0.8
        // gives 0.5 - 1.2 - 0.2 = -0.9, and a height of 2.0 gives 0.5 - 2.0 - 0.2 = -1.7.
        buttons[0].transform.localPosition = new Vector3(buttons[0].transform.localPosition.x,
                                                         texts[1].transform.localPosition.y -
                                                         Mathf.Max(1.2f * backbone.heightScale, texts[1].GetEstimatedMeshBoundsForString(texts[1].text).size.y) - BUTTON_SPACER * backbone.heightScale,
                                                         buttons[0].transform.localPosition.z);

        // Background height is 100 times the button's distance below the origin, plus the button's
        // sliced height, plus 20 × heightScale. A button at -0.9 gives 90 + button height + 20 at
        // scale 1. This has to happen before AnimateIn, which positions the dialog from these
        // dimensions.
        background.dimensions = new Vector2(background.dimensions.x, (-buttons[0].transform.localPosition.y) * 100f + buttons[0].GetComponentInChildren<tk2dSlicedSprite>().dimensions.y + 20f * backbone.heightScale);

        // Centres the image vertically on the body text, at the text's y minus half its height.
        images[0].transform.localPosition = new Vector3(images[0].transform.localPosition.x,
                                                        texts[1].transform.localPosition.y - texts[1].GetEstimatedMeshBoundsForString(texts[1].text).size.y / 2f,
                                                        images[0].transform.localPosition.z);

        buttons[0].OnClick += () =>
        {
			this.Dismiss();
        };

        DoOnEnter += () =>
        {
			this.Dismiss();
        };

        DoOnEscape += () =>
        {
			this.Dismiss();
        };
        
        AnimateIn();
    }

    public void SetCannotSellPatentedProduct(ProductData product, Patent patent)
    {
        // The competitor shown is the owner of the patent, not necessarily the one who made the
        // product.
        CompanyData competitor = backbone.currentGame.companyByPlayer[patent.GetPlayer()];
        images[2].SetSprite(competitor.face);

        string nameText = Drug.NAME_FROM_TYPE[product.type];
        images[0].SetSprite(nameText + "_base_highres_0000");
        images[1].SetSprite(nameText + "_colour_highres_0000");
        images[1].color = TWMath.CalculateColorFromEffects(product.GetEffects(), product.concentration);
        texts[2].text = product.name;

        string effectsList = string.Empty;
        Effect patentEffect;
        // The first effect goes in as it is. After that, cures (level 0 or above) are put in front
        // and side effects are added at the end. Example: ids a (cure), b (side effect), c (cure)
        // give "a", then "a, b", then "c, a, b", each with its colour code.
        foreach (string id in patent.effectIds)
        {
            patentEffect = backbone.store.allEffects[id];
            if (effectsList.Equals(string.Empty)) { effectsList = CureBox.GetColorCodeByLevel(patentEffect.level, Drug.Type.PILL) + "&" + id + ">"; }
            else
            {
                if (patentEffect.level >= 0) { effectsList = CureBox.GetColorCodeByLevel(patentEffect.level, Drug.Type.PILL) + "&" + id + ">, " + effectsList; }
                else { effectsList = effectsList + ", " + CureBox.GetColorCodeByLevel(patentEffect.level, Drug.Type.PILL) + "&" + id + ">"; }
            }
        }

        texts[3].text = SS("&thepatentowned>",
            competitor.GetDisplayName(),
            "&" + Drug.NAME_FROM_TYPE[product.type] + ">",
            effectsList,
            TWMath.GetDurationValue(patent.expiresOnTick - backbone.tickManager.tickNumber));

        DoOnDismiss += () =>
        {
            // Toggles the speed controls only when the saved setting is "autopauseandfocus" and
            // the toggle is at index 0.
            if (backbone.store.globalSave.onProductPatented == "autopauseandfocus"
                && backbone.gameGUI.speedControls.toggleGroup.SelectedIndex == 0)
            {
                // Pause the game
                backbone.gameGUI.speedControls.Toggle();
            }
        };

        buttons[0].OnClick += () =>
        {
			this.Dismiss();
        };

        backbone.soundBox.PlaySound("bad_news");

        DoOnEnter += () =>
        {
			this.Dismiss();
        };

        DoOnEscape += () =>
        {
			this.Dismiss();
        };

        AnimateIn();
    }

    public void SetPatentCompletePlayer(Patent patent)
    {
        images[0].SetSprite(backbone.currentGame.playerData.face);

        string effectsList = string.Empty;
        Effect patentEffect;
        // Builds the effect list in the same order as SetCannotSellPatentedProduct: later cures in
        // front, side effects at the end.
        foreach (string id in patent.effectIds)
        {
            patentEffect = backbone.store.allEffects[id];
            if (effectsList.Equals(string.Empty)) { effectsList = CureBox.GetColorCodeByLevel(patentEffect.level, Drug.Type.PILL) + "&" + id + ">"; }
            else
            {
                if (patentEffect.level >= 0) { effectsList = CureBox.GetColorCodeByLevel(patentEffect.level, Drug.Type.PILL) + "&" + id + ">, " + effectsList; }
                else { effectsList = effectsList + ", " + CureBox.GetColorCodeByLevel(patentEffect.level, Drug.Type.PILL) + "&" + id + ">"; }
            }
        }
        texts[1].text = SS("&yourlawyers>", "&" + patent.type + ">", effectsList,
            TWMath.GetDurationValue(patent.expiresOnTick - backbone.tickManager.tickNumber));
        
        buttons[0].OnClick += () =>
        {
			this.Dismiss();
        };

        backbone.soundBox.PlaySound("good_news");

        DoOnEnter += () =>
        {
			this.Dismiss();
        };

        DoOnEscape += () =>
        {
			this.Dismiss();
        };
        
        AnimateIn();
    }

    public void SetPatentCompleteAI(Patent patent)
    {
        CompanyData competitor = backbone.currentGame.companyByPlayer[patent.GetPlayer()];
        images[0].SetSprite(competitor.face);
        texts[0].text = SS("&patentcompleteai>", competitor.GetDisplayName());

        string effectsList = string.Empty;
        Effect patentEffect;
        // Same effect list ordering as the other patent dialogs.
        foreach (string id in patent.effectIds)
        {
            patentEffect = backbone.store.allEffects[id];
            if (effectsList.Equals(string.Empty)) { effectsList = CureBox.GetColorCodeByLevel(patentEffect.level, Drug.Type.PILL) + "&" + id + ">"; }
            else
            {
                if (patentEffect.level >= 0) { effectsList = CureBox.GetColorCodeByLevel(patentEffect.level, Drug.Type.PILL) + "&" + id + ">, " + effectsList; }
                else { effectsList = effectsList + ", " + CureBox.GetColorCodeByLevel(patentEffect.level, Drug.Type.PILL) + "&" + id + ">"; }
            }
        }
        texts[1].text = SS("&ailawyers>", competitor.GetDisplayName(), "&" + patent.type + ">", effectsList,
            TWMath.GetDurationValue(patent.expiresOnTick - backbone.tickManager.tickNumber));
            
        buttons[0].OnClick += () =>
        {
			this.Dismiss();
        };
        
        backbone.soundBox.PlaySound("bad_news");

        DoOnEnter += () =>
        {
			this.Dismiss();
        };
        
        DoOnEscape += () =>
        {
			this.Dismiss();
        };

        AnimateIn();
    }

    public void SetPatentCancelled(Patent patent)
    {
        CompanyData competitor = backbone.currentGame.companyByPlayer[patent.GetPlayer()];
        images[0].SetSprite(backbone.currentGame.playerFace);
        texts[0].text = SS("&patentcancelled>", competitor.GetDisplayName());

        string effectsList = string.Empty;
        Effect patentEffect;
        // Same effect list ordering; this message has no remaining-duration argument.
        foreach (string id in patent.effectIds)
        {
            patentEffect = backbone.store.allEffects[id];
            if (effectsList.Equals(string.Empty)) { effectsList = CureBox.GetColorCodeByLevel(patentEffect.level, Drug.Type.PILL) + "&" + id + ">"; }
            else
            {
                if (patentEffect.level >= 0) { effectsList = CureBox.GetColorCodeByLevel(patentEffect.level, Drug.Type.PILL) + "&" + id + ">, " + effectsList; }
                else { effectsList = effectsList + ", " + CureBox.GetColorCodeByLevel(patentEffect.level, Drug.Type.PILL) + "&" + id + ">"; }
            }
        }
        texts[1].text = SS("&patentcancelledtext>", competitor.GetDisplayName(), "&" + patent.type + ">", effectsList);

        DoOnDismiss += () =>
        {
            // Toggles the speed controls whenever the toggle is at index 0, with no setting
            // checked.
            if (backbone.gameGUI.speedControls.toggleGroup.SelectedIndex == 0)
            {
                // Pause the game
                backbone.gameGUI.speedControls.Toggle();
            }
        };

        buttons[0].OnClick += () =>
        {
			this.Dismiss();
        };
        
        backbone.soundBox.PlaySound("bad_news");

        DoOnEnter += () =>
        {
			this.Dismiss();
        };
        
        DoOnEscape += () =>
        {
			this.Dismiss();
        };
        
        AnimateIn();
    }

    public void SetTrialCompletePlayer(TrialData trial)
    {
        string nameText = Drug.NAME_FROM_TYPE[trial.product.type];
        images[0].SetSprite(nameText + "_base_highres_0000");
        images[1].SetSprite(nameText + "_colour_highres_0000");
        images[1].color = TWMath.CalculateColorFromEffects(trial.product.GetEffects(), trial.product.concentration);

        texts[2].text = trial.product.name;
        texts[1].text = SS("&trialcompletetext1>");
        texts[3].text = SS("&trialcompletetext2>");

        texts[4].text = trial.GetResultDescriptions();
        texts[5].text = trial.GetResultRatings();

        // The summary starts with the overall rating. A cure and side-effect clause is added only
        // when the product has an active side effect and the two rating codes differ. The clause
        // uses "and" when the side-effect code is "&trialnormal>" and "but" otherwise.
        string resultSummaryText = SS("&trialcompletesummary>", trial.GetCompOverallRatingCode());
        string cureRatingCode, sideEffectsRatingCode;
        if (trial.product.ContainsAnActiveSideEffect())
        {
            cureRatingCode = trial.GetCompCureRatingCode();
            sideEffectsRatingCode = trial.GetCompSideEffectRatingCode();

            if (cureRatingCode != sideEffectsRatingCode)
            {
                if (sideEffectsRatingCode == "&trialnormal>")
                {
                    resultSummaryText += SS("&trialcompletecure>", cureRatingCode, "&trialcompleteand>",
                        SS("&trialcompletesideeffects>", sideEffectsRatingCode));
                }
                else
                {
                    resultSummaryText += SS("&trialcompletecure>", cureRatingCode, "&trialcompletebut>",
                        SS("&trialcompletesideeffects>", sideEffectsRatingCode));
                }
            }
        }
        texts[6].text = resultSummaryText;

        // With a gagging clause, texts[7] shows the summary with a normal rating and buttons[0] is
        // hidden. Without one, texts[7] and buttons 1 and 2 are hidden. This method adds a click
        // handler only to buttons[0].
        if (trial.gaggingClause)
        {
            texts[7].text = SS("&trialcompletesummary>", "&trialnormal>");
            buttons[0].gameObject.SetActive(false);
        }
        else
        {
            texts[7].gameObject.SetActive(false);
            buttons[1].gameObject.SetActive(false);
            buttons[2].gameObject.SetActive(false);
        }

        buttons[0].OnClick += () =>
        {
			this.Dismiss();
        };

        DoOnEnter += () =>
        {
			this.Dismiss();
        };

        DoOnEscape += () =>
        {
			this.Dismiss();
        };

        AnimateIn();
    }

	#region Animations

    #region Appear and dismiss

	private void AnimateIn()
	{
		// Resets the whole dialog root to the origin at MESSAGE_DEPTH before the tweens take their
		// start values from it.
		transform.position = new Vector3(0, 0, MESSAGE_DEPTH);

        // Offsets the dialog by half the background size: a 600 by 400 background gives (-3,
        // 2.35). The in tweens then start from this local position as their target.
        dialog.localPosition = new Vector3(-background.dimensions.x / 200f, background.dimensions.y / 200 + 0.35f, 0);

		// Move, scale and fade all run for 0.3 seconds, so they finish together.
		MOVE_IN.PlayTween(dialog.transform, 0.3f);
		SCALE_IN.PlayTween(dialog.transform, 0.3f);
		fader.FadeIn(0.3f);

		backbone.soundBox.PlaySound("message_dialog_appear", 1f, 0);

		// Camera scrolling stays off until Dismiss turns it back on, and the GUI records this as
		// its current message dialog.
		backbone.mainCamera.isScrollEnabled = false;
        backbone.gameGUI.messageDialog = this;
    }
	
	/// <summary>
	/// Forced dismissals always remove the bubble from the queue. Unforced ones remove it only if
	/// it is dismissable; otherwise the bubble is just deselected and stays queued.
	/// </summary>
	private void Dismiss(bool forced = false)
	{
		if (dismissed)
			return;
		dismissed = true;
		if (bubble != null)
		{
			if (forced || bubble.dismissable)
			{
				backbone.gameGUI.messageQueue.Dismiss(bubble, true);
			}
			else
			{
				backbone.gameGUI.messageQueue.Deselect(bubble);
			}
		}
		// Runs the per-dialog follow-up, such as the speed toggle changes, before the out
		// animation starts.
		if (DoOnDismiss != null)
            DoOnDismiss();

        // The out tweens run for 0.3 seconds, alongside a fade-out of the same length.
        MOVE_OUT.PlayTween(dialog.transform, 0.3f).play();
        SCALE_OUT.PlayTween(dialog.transform, 0.3f).play();

        // Removing the colliders stops further clicks on the blocker or exit item while the dialog
        // fades; the dismissed flag already guards key presses.
        Destroy(uiBlocker.collider);
        Destroy(dismissUIItem.collider);

        // The game object is destroyed only when the fade-out callback runs, so the dialog stays
        // visible until then.
        fader.FadeOut(0.3f, () =>
        {
            Destroy(gameObject);
        });

		backbone.mainCamera.isScrollEnabled = true;

		backbone.soundBox.PlaySound("message_dialog_dismiss", 1f, 0);
	}

    #endregion

	#endregion
}
