// Stand-in for 2D Toolkit (tk2d): the sprite-collection definition API that the *Generator files
// derive from (tk2dDataDefinition, namespace tk2dDDLNS, tk2dSpriteCollection and
// tk2dSpriteCollectionDefinition). A definition's Define says which collections, sprites (by file
// pattern, with their anchors) and animation clips (with their frames) to build; here Define is
// run, its requests are recorded in public lists, and the pre-build handlers are run on the build
// settings of each collection and sprite, as the editor's build would. RunDefine does all that and
// Describe prints what was recorded.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

public abstract class tk2dDataDefinition {
	protected readonly tk2dDDLNS.Settings Settings = new tk2dDDLNS.Settings();
	protected readonly tk2dDDLNS.SpriteCollectionList SpriteCollection;
	protected readonly tk2dDDLNS.SpriteList Sprite;
	protected readonly tk2dDDLNS.AnimationCollectionList AnimationCollection;
	protected readonly tk2dDDLNS.ClipList Clip;
	protected readonly tk2dDDLNS.FrameList Frame;

	// What Define asked for, in order.
	public readonly List<tk2dDDLNS.SpriteCollection> DefinedSpriteCollections = new List<tk2dDDLNS.SpriteCollection>();
	public readonly List<tk2dDDLNS.AnimationCollection> DefinedAnimationCollections = new List<tk2dDDLNS.AnimationCollection>();

	protected tk2dDataDefinition() {
		SpriteCollection = new tk2dDDLNS.SpriteCollectionList(this);
		Sprite = new tk2dDDLNS.SpriteList(this);
		AnimationCollection = new tk2dDDLNS.AnimationCollectionList(this);
		Clip = new tk2dDDLNS.ClipList(this);
		Frame = new tk2dDDLNS.FrameList(this);
	}

	internal tk2dDDLNS.Settings CurrentSettings {
		get { return Settings; }
	}

	internal float AnimationCollectionDefaultFps {
		get { return AnimationCollection.DefaultFps; }
	}

	public abstract void Define();

	// Runs every collection's pre-build handlers on fresh build settings, as the editor's build does.
	public void Build() {
		foreach (tk2dDDLNS.SpriteCollection c in DefinedSpriteCollections) {
			c.Build();
		}
	}

	// Makes the definition of the given type, runs its Define and then its build.
	public static tk2dDataDefinition RunDefine(Type definitionType) {
		tk2dDataDefinition definition = (tk2dDataDefinition)Activator.CreateInstance(definitionType);
		definition.Define();
		definition.Build();
		return definition;
	}

	// The same, finding the type by name among the loaded assemblies (null if there's none).
	public static tk2dDataDefinition RunDefine(string definitionTypeName) {
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
			Type type = assembly.GetType(definitionTypeName, false, true);
			if (type != null && typeof(tk2dDataDefinition).IsAssignableFrom(type) && !type.IsAbstract) {
				return RunDefine(type);
			}
		}
		return null;
	}

	// Everything recorded, one line per collection, sprite, animation collection and clip.
	public string Describe() {
		StringBuilder sb = new StringBuilder();
		sb.Append(GetType().Name).Append('\n');
		foreach (tk2dDDLNS.SpriteCollection c in DefinedSpriteCollections) {
			sb.Append("SpriteCollection ").Append(c.Name)
				.Append(" input=").Append(c.InputPath)
				.Append(" output=").Append(c.OutputPath)
				.Append(" pixelsPerMeter=").Append(c.PixelsPerMeter);
			if (c.Built != null) {
				sb.Append(" | ").Append(c.Built.Describe());
			}
			sb.Append('\n');
			foreach (tk2dDDLNS.Sprite s in c.Sprites) {
				sb.Append("  Sprite ").Append(s.Pattern).Append(" anchor=").Append(s.AnchorName);
				if (s.AnchorName == "Custom") {
					sb.Append('(').Append(s.AnchorX).Append(',').Append(s.AnchorY).Append(')');
				}
				if (s.Built != null) {
					sb.Append(" | ").Append(s.Built.Describe());
				}
				sb.Append('\n');
			}
		}
		foreach (tk2dDDLNS.AnimationCollection a in DefinedAnimationCollections) {
			sb.Append("AnimationCollection ").Append(a.Name).Append('\n');
			foreach (tk2dDDLNS.Clip clip in a.Clips) {
				sb.Append("  Clip ").Append(clip.Name).Append(" wrap=").Append(clip.WrapMode)
					.Append(" fps=").Append(clip.Fps).Append(" frames=");
				for (int i = 0; i < clip.Frames.Count; i++) {
					sb.Append(i == 0 ? "" : ",").Append(clip.Frames[i].Pattern);
				}
				sb.Append('\n');
			}
		}
		return sb.ToString();
	}
}

namespace tk2dDDLNS {
	// Where sprite files are read from and collections written to, and the scale; read by each
	// collection when it is added.
	public class Settings {
		public string InputPath = "";
		public string OutputPath = "";
		public float PixelsPerMeter = 100f;
	}

	// A sprite collection: its sprites and the handlers run before it and each sprite are built.
	public class SpriteCollection {
		public readonly string Name;
		public readonly string InputPath;
		public readonly string OutputPath;
		public readonly float PixelsPerMeter;
		public readonly List<Sprite> Sprites = new List<Sprite>();
		// The collection's build settings, once built.
		public tk2dSpriteCollection Built;

		public event Action<tk2dSpriteCollection> OnPreBuildCollection;
		public event Action<tk2dSpriteCollectionDefinition> OnPreBuildSprite;

		internal SpriteCollection(string name, Settings settings) {
			Name = name;
			InputPath = settings.InputPath;
			OutputPath = settings.OutputPath;
			PixelsPerMeter = settings.PixelsPerMeter;
		}

		internal void Build() {
			Built = new tk2dSpriteCollection();
			if (OnPreBuildCollection != null) {
				OnPreBuildCollection(Built);
			}
			foreach (Sprite s in Sprites) {
				s.Built = new tk2dSpriteCollectionDefinition();
				if (OnPreBuildSprite != null) {
					OnPreBuildSprite(s.Built);
				}
			}
		}
	}

	// The sprites made from the files in the input folder matching a pattern ("cooler_a_0_*.png").
	public class Sprite {
		public readonly string Pattern;
		public string AnchorName = "MiddleCenter";
		public int AnchorX;
		public int AnchorY;
		// The sprite's build settings, once built.
		public tk2dSpriteCollectionDefinition Built;

		internal Sprite(string pattern) {
			Pattern = pattern;
		}

		// A named anchor point ("MiddleCenter", "LowerLeft", ...).
		public Sprite Anchor(string anchorName) {
			AnchorName = anchorName;
			return this;
		}

		// "Custom" with the anchor at pixel (x, y) of the sprite.
		public Sprite Anchor(string anchorName, int x, int y) {
			AnchorName = anchorName;
			AnchorX = x;
			AnchorY = y;
			return this;
		}
	}

	public class AnimationCollection {
		public readonly string Name;
		public readonly List<Clip> Clips = new List<Clip>();

		internal AnimationCollection(string name) {
			Name = name;
		}
	}

	// An animation clip ("Loop", "Once", ...) of the frames added after it.
	public class Clip {
		public readonly string Name;
		public readonly string WrapMode;
		public readonly float Fps;
		public readonly List<Frame> Frames = new List<Frame>();

		internal Clip(string name, string wrapMode, float fps) {
			Name = name;
			WrapMode = wrapMode;
			Fps = fps;
		}
	}

	// The frames of a clip: the collection's sprites whose names match a pattern ("cooler_0_*").
	public class Frame {
		public readonly string Pattern;

		internal Frame(string pattern) {
			Pattern = pattern;
		}
	}

	// SpriteCollection.Add in a definition: starts a collection; later sprites go into it.
	public class SpriteCollectionList {
		readonly tk2dDataDefinition owner;

		internal SpriteCollectionList(tk2dDataDefinition owner) {
			this.owner = owner;
		}

		public SpriteCollection Add(string name) {
			SpriteCollection c = new SpriteCollection(name, owner.CurrentSettings);
			owner.DefinedSpriteCollections.Add(c);
			return c;
		}
	}

	// Sprite.Add in a definition: adds sprites to the current collection.
	public class SpriteList {
		readonly tk2dDataDefinition owner;

		internal SpriteList(tk2dDataDefinition owner) {
			this.owner = owner;
		}

		public Sprite Add(string pattern) {
			Sprite s = new Sprite(pattern);
			owner.DefinedSpriteCollections[owner.DefinedSpriteCollections.Count - 1].Sprites.Add(s);
			return s;
		}
	}

	// AnimationCollection.Add in a definition: starts an animation collection; later clips go into
	// it, at DefaultFps frames a second.
	public class AnimationCollectionList {
		readonly tk2dDataDefinition owner;
		public float DefaultFps = 30f;

		internal AnimationCollectionList(tk2dDataDefinition owner) {
			this.owner = owner;
		}

		public AnimationCollection Add(string name) {
			AnimationCollection a = new AnimationCollection(name);
			owner.DefinedAnimationCollections.Add(a);
			return a;
		}
	}

	// Clip.Add in a definition: adds a clip to the current animation collection.
	public class ClipList {
		readonly tk2dDataDefinition owner;

		internal ClipList(tk2dDataDefinition owner) {
			this.owner = owner;
		}

		public Clip Add(string name, string wrapMode) {
			List<AnimationCollection> animations = owner.DefinedAnimationCollections;
			Clip c = new Clip(name, wrapMode, owner.AnimationCollectionDefaultFps);
			animations[animations.Count - 1].Clips.Add(c);
			return c;
		}
	}

	// Frame.Add in a definition: adds frames to the current clip.
	public class FrameList {
		readonly tk2dDataDefinition owner;

		internal FrameList(tk2dDataDefinition owner) {
			this.owner = owner;
		}

		public Frame Add(string pattern) {
			List<AnimationCollection> animations = owner.DefinedAnimationCollections;
			List<Clip> clips = animations[animations.Count - 1].Clips;
			Frame f = new Frame(pattern);
			clips[clips.Count - 1].Frames.Add(f);
			return f;
		}
	}
}

// A sprite collection's build settings, as the pre-build handler leaves them.
public class tk2dSpriteCollection {
	public int maxTextureSize = 2048;
	public FilterMode filterMode = FilterMode.Bilinear;
	public bool mipmapEnabled;
	public int diceTolerance;
	public int diceColorSensitivity;
	public int diceAlphaSensitivity;
	public bool removeDupsEarly;

	public string Describe() {
		return "maxTextureSize=" + maxTextureSize + " filterMode=" + filterMode + " mipmapEnabled=" + mipmapEnabled
			+ " diceTolerance=" + diceTolerance + " diceColorSensitivity=" + diceColorSensitivity
			+ " diceAlphaSensitivity=" + diceAlphaSensitivity + " removeDupsEarly=" + removeDupsEarly;
	}
}

// A sprite's build settings, as the pre-build handler leaves them.
public class tk2dSpriteCollectionDefinition {
	public enum Pad {
		Default,
		Extend
	}

	public bool dice;
	public int diceUnitX;
	public int diceUnitY;
	public Pad pad = Pad.Default;
	public int extraPadding;

	public string Describe() {
		return "dice=" + dice + " diceUnit=" + diceUnitX + "x" + diceUnitY + " pad=" + pad + " extraPadding=" + extraPadding;
	}
}
