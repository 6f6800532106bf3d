using UnityEngine;
using System.IO;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Scene object that plays every sound: the title music, the gameplay music and factory ambience
/// loops, and one-shot sounds by id from sounds.data. Volumes are kept per AudioSlider.Type in the
/// AUDIO section of the settings file, and each sound's own volume is scaled by its type's volume.
/// </summary>
public class SoundBox : BigPharmaBase {
	const int N_ONE_SHOT_SOURCES = 16;
	/// <summary>
	/// Belt building and deleting can ask for many sounds in one frame. Only this many belt sounds
	/// play between two BeltReset calls.
	/// </summary>
	const int MAX_BELT_SOUNDS = 3;
	/// <summary>
	/// The factory is heard faintly behind the other tabs.
	/// </summary>
	const float FACTORY_OFF_TAB_FACTOR = 0.3f;

	public const string TITLE_MUSIC = "title_music";
	public const string GAMEPLAY_MUSIC = "gameplay_music";
	public const string FACTORY_AMBIENCE = "factory_ambience";
	const string ANNOUNCER_PREFIX = "VO.";

	private Dictionary<string, SoundSpec.Item> itemById;
	private Dictionary<AudioSlider.Type, float> volumes = new Dictionary<AudioSlider.Type, float>();
	private List<AudioSource> oneShots = new List<AudioSource>();
	private int nextOneShot;
	private int beltSounds;
	private float factoryTabFactor = 1f;

	private AudioSource titleMusic;
	private AudioSource gameplayMusic;
	private AudioSource factoryAmbience;

	/// <summary>
	/// Read on first use, after the store exists.
	/// </summary>
	private Dictionary<string, SoundSpec.Item> items {
		get {
			if (itemById == null) {
				itemById = new Dictionary<string, SoundSpec.Item>();
				string path = Backbone.GAME_DATA_PATH + "sounds.data";
				if (backbone.store.modPath != null && File.Exists(backbone.store.modPath + "sounds.data")) {
					path = backbone.store.modPath + "sounds.data";
				}
				SoundSpec spec = JsonMapper.ToObject<SoundSpec>(File.ReadAllText(path));
				foreach (SoundSpec.Item item in spec.sounds) {
					item.SetType();
					itemById[item.id] = item;
				}
			}
			return itemById;
		}
	}

	public float GetVolumeSetting(AudioSlider.Type type) {
		if (!volumes.ContainsKey(type)) {
			volumes[type] = Mathf.Clamp01(backbone.store.GetFloatSetting(Store.SECTION_AUDIO, type.ToString(), 1f));
		}
		return volumes[type];
	}

	public void ChangeVolumeSetting(AudioSlider.Type type, float volume) {
		volumes[type] = Mathf.Clamp01(volume);
		backbone.store.SetFloatSetting(Store.SECTION_AUDIO, type.ToString(), volumes[type]);
		UpdateLoopVolumes();
	}

	/// <summary>
	/// volume scales the sound's own volume, and delay is added to the delay sounds.data gives it.
	/// Unknown ids play nothing. Announcer lines are skipped when the announcer is off.
	/// </summary>
	public void PlaySound(string id, float volume = 1f, float delay = 0f) {
		SoundSpec.Item item;
		if (!items.TryGetValue(id, out item)) {
			return;
		}
		if (id.StartsWith(ANNOUNCER_PREFIX) && backbone.store.globalSave != null && backbone.store.globalSave.announcerLanguage == "none") {
			return;
		}
		if (id.Contains("belt")) {
			if (beltSounds >= MAX_BELT_SOUNDS) {
				return;
			}
			beltSounds++;
		}

		AudioSource source = NextOneShot();
		source.Stop();
		source.clip = LoadClip(item.file);
		source.loop = false;
		source.volume = item.GetVolume() * volume * GetVolumeSetting(item.GetType());
		source.PlayDelayed(delay + (float)item.delay);
	}

	/// <summary>
	/// Called once a frame while the game runs, so the belt sound cap counts per frame.
	/// </summary>
	public void BeltReset() {
		beltSounds = 0;
	}

	public void PlayTitleMusic() {
		titleMusic = StartLoop(titleMusic, TITLE_MUSIC);
	}

	public void StopTitleMusic() {
		if (titleMusic != null) {
			titleMusic.Stop();
		}
	}

	/// <summary>
	/// The scene exists but is still covered: the factory starts humming underneath.
	/// </summary>
	public void OnGameplayCreated() {
		StopTitleMusic();
		factoryTabFactor = 1f;
		factoryAmbience = StartLoop(factoryAmbience, FACTORY_AMBIENCE);
	}

	/// <summary>
	/// The cover has gone: the music starts.
	/// </summary>
	public void OnGameplayStart() {
		gameplayMusic = StartLoop(gameplayMusic, GAMEPLAY_MUSIC);
	}

	public void OnGameplayExit() {
		if (gameplayMusic != null) {
			gameplayMusic.Stop();
		}
		if (factoryAmbience != null) {
			factoryAmbience.Stop();
		}
		beltSounds = 0;
	}

	public void OnTabSwitch(GameGUI.Tab tab) {
		factoryTabFactor = tab == GameGUI.Tab.PRODUCTION_TAB ? 1f : FACTORY_OFF_TAB_FACTOR;
		UpdateLoopVolumes();
	}

	private AudioSource StartLoop(AudioSource source, string id) {
		if (source == null) {
			source = CreateSource(id);
		}
		source.Stop();
		source.clip = LoadClip(items[id].file);
		source.loop = true;
		UpdateLoopVolumes();
		source.Play();
		return source;
	}

	private void UpdateLoopVolumes() {
		if (titleMusic != null) {
			titleMusic.volume = LoopItemVolume(TITLE_MUSIC) * GetVolumeSetting(AudioSlider.Type.MUSIC_VOLUME);
		}
		if (gameplayMusic != null) {
			gameplayMusic.volume = LoopItemVolume(GAMEPLAY_MUSIC) * GetVolumeSetting(AudioSlider.Type.MUSIC_VOLUME);
		}
		if (factoryAmbience != null) {
			factoryAmbience.volume = LoopItemVolume(FACTORY_AMBIENCE) * GetVolumeSetting(AudioSlider.Type.FACTORY_VOLUME) * factoryTabFactor;
		}
	}

	private float LoopItemVolume(string id) {
		return items[id].GetVolume();
	}

	private AudioSource NextOneShot() {
		if (oneShots.Count < N_ONE_SHOT_SOURCES) {
			oneShots.Add(CreateSource("OneShot" + oneShots.Count));
		}
		AudioSource source = oneShots[nextOneShot];
		nextOneShot = (nextOneShot + 1) % N_ONE_SHOT_SOURCES;
		return source;
	}

	private AudioSource CreateSource(string name) {
		GameObject go = new GameObject(name);
		go.transform.parent = transform;
		return go.AddComponent<AudioSource>();
	}

	private AudioClip LoadClip(string file) {
		return Resources.Load("Sounds/" + file, typeof(AudioClip)) as AudioClip;
	}
}
