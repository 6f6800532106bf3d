using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shown between the menu and a newly generated game: the player names the company and its CEO
/// and picks a face from the advisors. The names are remembered in the global save for next time,
/// and the game is then built behind the transition screen.
/// </summary>
public class CompanyIncorporationDialog : BigPharmaBase {
	/// <summary>
	/// Every advisor face. Each id is also an AI id in ai.data, a sprite in the face collection
	/// and a string code for the advisor's name.
	/// </summary>
	public static List<string> ADVISOR_NAMES = new List<string>(new string[] {
		"clara",
		"dmitri",
		"hiro",
		"amara",
		"felix",
		"ingrid",
		"kwame",
		"lucia"
	});

	const float FADE_TIME = 0.5f;

	private tk2dTextMesh _title = null;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private tk2dUITextInput _companyName = null;
	public tk2dUITextInput companyName {
		get {
			if (_companyName == null) {
				_companyName = transform.Find("CompanyName").GetComponent<tk2dUITextInput>();
			}
			return _companyName;
		}
	}

	private tk2dUITextInput _ceoName = null;
	public tk2dUITextInput ceoName {
		get {
			if (_ceoName == null) {
				_ceoName = transform.Find("CEOName").GetComponent<tk2dUITextInput>();
			}
			return _ceoName;
		}
	}

	private tk2dSprite _face = null;
	public tk2dSprite face {
		get {
			if (_face == null) {
				_face = transform.Find("Face").GetComponent<tk2dSprite>();
			}
			return _face;
		}
	}

	private tk2dTextMesh _faceName = null;
	public tk2dTextMesh faceName {
		get {
			if (_faceName == null) {
				_faceName = transform.Find("FaceName").GetComponent<tk2dTextMesh>();
			}
			return _faceName;
		}
	}

	private tk2dUIItem _previousFace = null;
	public tk2dUIItem previousFace {
		get {
			if (_previousFace == null) {
				_previousFace = transform.Find("PreviousFace").GetComponent<tk2dUIItem>();
			}
			return _previousFace;
		}
	}

	private tk2dUIItem _nextFace = null;
	public tk2dUIItem nextFace {
		get {
			if (_nextFace == null) {
				_nextFace = transform.Find("NextFace").GetComponent<tk2dUIItem>();
			}
			return _nextFace;
		}
	}

	private tk2dUIItem _startButton = null;
	public tk2dUIItem startButton {
		get {
			if (_startButton == null) {
				_startButton = transform.Find("StartButton").GetComponent<tk2dUIItem>();
			}
			return _startButton;
		}
	}

	private tk2dUIItem _backButton = null;
	public tk2dUIItem backButton {
		get {
			if (_backButton == null) {
				_backButton = transform.Find("BackButton").GetComponent<tk2dUIItem>();
			}
			return _backButton;
		}
	}

	private tk2dTextMesh _warning = null;
	public tk2dTextMesh warning {
		get {
			if (_warning == null) {
				_warning = transform.Find("Warning").GetComponent<tk2dTextMesh>();
			}
			return _warning;
		}
	}

	private SaveGame saveGame;
	private int faceIndex;

	void Start() {
		previousFace.OnClick += delegate {
			ShowFace(faceIndex - 1);
		};
		nextFace.OnClick += delegate {
			ShowFace(faceIndex + 1);
		};
		startButton.OnClick += Incorporate;
		backButton.OnClick += Back;
	}

	void Update() {
		if (saveGame == null) {
			return;
		}
		if (Input.GetKeyDown(KeyCode.Return)) {
			Incorporate();
		} else if (Input.GetKeyDown(KeyCode.Escape)) {
			Back();
		}
	}

	/// <summary>
	/// Runs while the transition screen covers everything; the cover then fades to show the
	/// dialog. The last names used are offered again, and the face is picked at random.
	/// </summary>
	public void AnimateIn(SaveGame saveGame) {
		this.saveGame = saveGame;
		gameObject.SetActive(true);

		title.text = SS("&incorporation>");
		warning.text = string.Empty;
		GlobalSave globalSave = backbone.store.globalSave;
		companyName.Text = globalSave.lastCompanyName != null ? globalSave.lastCompanyName : SS("&defaultcompanyname>");
		ceoName.Text = globalSave.lastCEOName != null ? globalSave.lastCEOName : SS("&defaultceoname>");
		ShowFace(Random.Range(0, ADVISOR_NAMES.Count));

		backbone.transitionScreen.FadeOut(FADE_TIME);
		backbone.soundBox.PlaySound("menu_dialog_appear");
	}

	private void ShowFace(int index) {
		faceIndex = (index % ADVISOR_NAMES.Count + ADVISOR_NAMES.Count) % ADVISOR_NAMES.Count;
		face.SetSprite(ADVISOR_NAMES[faceIndex]);
		faceName.text = SS("&" + ADVISOR_NAMES[faceIndex] + ">");
	}

	/// <summary>
	/// Both names must hold something other than spaces.
	/// </summary>
	private void Incorporate() {
		if (saveGame == null) {
			return;
		}
		string company = companyName.Text.Trim();
		string ceo = ceoName.Text.Trim();
		if (company.Length == 0 || ceo.Length == 0) {
			warning.text = SS("&namesrequired>");
			backbone.soundBox.PlaySound("invalid_position");
			return;
		}
		backbone.store.globalSave.SetLastCompanyCEOName(company, ceo);
		saveGame.generator.playerCompanyName = company;
		saveGame.playerFace = ADVISOR_NAMES[faceIndex];

		SaveGame starting = saveGame;
		saveGame = null;
		backbone.soundBox.PlaySound("menu_start_game");
		backbone.transitionScreen.FadeIn(FADE_TIME, delegate {
			gameObject.SetActive(false);
			backbone.CreateGameplayAndFadeOut(starting);
		});
	}

	private void Back() {
		if (saveGame == null) {
			return;
		}
		saveGame = null;
		backbone.transitionScreen.FadeIn(FADE_TIME, delegate {
			gameObject.SetActive(false);
			backbone.ReturnToMainMenu();
		});
	}
}
