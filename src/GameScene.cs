/*
 * Gives other code lazy, cached access to the scene's parts. Most getters look up a direct child
 * of this object's transform by name on first access and keep its component. The drug manager is
 * instead created as a new child object, and money is read from this same GameObject.
 */
using UnityEngine;

public class GameScene : BigPharmaBase 
{
	private Grid _grid;
	public Grid grid
	{
		get
		{
			// Unity's overloaded null check also treats a destroyed component as null, so a
			// destroyed cached reference is looked up again.
			if (_grid == null)
			{
				// Find with a plain name searches only direct children. A missing "Grid" child
				// makes Find return null and this line throw.
				_grid = transform.Find("Grid").GetComponent<Grid>();
			}
			return _grid;
		}
	}
	
	private MainCamera _mainCamera;
	public MainCamera mainCamera
	{
		get
		{
			if (_mainCamera == null)
			{
				_mainCamera = transform.Find("MainCamera").GetComponent<MainCamera>();
			}
			return _mainCamera;
		}
	}

	private CharacterManager _characterManager;
	public CharacterManager characterManager
	{
		get
		{
			if (_characterManager == null)
			{
				_characterManager = transform.Find("CharacterManager").GetComponent<CharacterManager>();
			}
			return _characterManager;
		}
	}

	private DrugButtonManager _drugButtonManager;
	public DrugButtonManager drugButtonManager
	{
		get
		{
			if (_drugButtonManager == null)
			{
				_drugButtonManager = transform.Find("DrugButtonManager").GetComponent<DrugButtonManager>();
			}
			return _drugButtonManager;
		}
	}

	private SteamSpriteManager _steamManager;
	public SteamSpriteManager steamManager
	{
		get
		{
			if (_steamManager == null)
			{
				_steamManager = transform.Find("SteamManager").GetComponent<SteamSpriteManager>();
			}
			return _steamManager;
		}
	}

	private DrugManager _drugManager;
	public DrugManager drugManager
	{
		get
		{
			if (_drugManager == null)
			{
				// Whenever the cache is null, a fresh child with a new DrugManager is built rather
				// than an existing one being found.
				GameObject go = new GameObject();
				go.name = "DrugManager";
				go.transform.parent = transform;
				_drugManager = go.AddComponent<DrugManager>();
			}
			return _drugManager;
		}
	}

	private Money _money;
	public Money money
	{
		get
		{
			if (_money == null)
			{
				_money = GetComponent<Money>();
			}
			return _money;
		}
	}

	// MonoBehaviour methods

	void Awake()
	{
		// Renames the object at load, replacing whatever name it had in the scene.
		this.name = "GameScene";
	}
}
