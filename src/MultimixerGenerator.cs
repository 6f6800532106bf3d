/*
 * Builds a diced sprite collection for the multimixer, with one sprite pattern per listed
 * orientation of each part, plus a blank sprite. Define fills a table of AnimationAndAngles
 * entries whose names contain an "<a>" placeholder. CreateCollection substitutes each listed
 * degree into that placeholder and anchors the sprite from the entry's precomputed arrays. Dicing
 * and texture settings are attached as pre-build delegates rather than applied immediately.
 */
using UnityEngine;

public class MultimixerGenerator : tk2dDataDefinition {
	class AnimationAndAngles {
		public int[] angles;
		public string animation;
		public int[] anchorX; // because we have 4 angles
		public int[] anchorY;
		public bool dice;
		public AnimationAndAngles (string animation, int[] angles, int x, int y, float offsetX, float offsetY)
		{
			this.angles = angles;
			this.animation = animation;
			this.anchorX = new int[4];
			this.anchorY = new int[4];
			// Only listed angles get anchors, each stored at slot degree / 90, so values must be
			// 0, 90, 180 or 270; unlisted slots stay 0. Example for 180 with x = y = 250 and
			// offset (0, 0.5): X stays 250, and Y = 250 - 0.5 * 150 = 175.
			foreach (int angleDegree in angles) {
				// Dividing by 180f keeps this in floating point; an integer divisor would turn 90
				// into 0.
				float angle = angleDegree / 180f * Mathf.PI;
				this.anchorX [angleDegree / 90] = x + (int)((offsetX * Mathf.Cos (angle) + offsetY * Mathf.Sin (angle)) * 212);
				this.anchorY [angleDegree / 90] = y + (int)((offsetY * Mathf.Cos (angle) - offsetX * Mathf.Sin (angle)) * 150);
			}
		}
	}

	public override void Define ()
	{
		Settings.InputPath = "Sprites/machines/multimixer/";
		Settings.OutputPath = "Collections/Machines/multimixer/";
		Settings.PixelsPerMeter = 150;
		// The dice cell of 64 by 64 is passed explicitly; these are the same values the
		// two-argument overload supplies.
		CreateCollection ("multimixer", new AnimationAndAngles[] {
			new AnimationAndAngles ("multimixer_a_<a>" , new int[]{0, 90, 180, 270}, 250, 250, 0.00f, 0.50f), 
			new AnimationAndAngles ("multimixer_b_<a>" , new int[]{0, 90, 180, 270}, 250, 250, 0.00f, 0.50f), 
			new AnimationAndAngles ("multimixer_c_<a>" , new int[]{180}            , 250, 250, 0.00f, 0.50f),
			new AnimationAndAngles ("multimixer_d_<a>" , new int[]{180}            , 250, 250, 0.00f, 0.50f),
			new AnimationAndAngles ("multimixer_e_<a>" , new int[]{180}            , 250, 250, 0.00f, 0.50f),
			new AnimationAndAngles ("multimixer_f_<a>" , new int[]{90, 180}        , 250, 250, 0.00f, 0.50f), 
			new AnimationAndAngles ("multimixer_g_<a>" , new int[]{0, 90, 180, 270}, 250, 250, 0.00f, 0.50f), 
			new AnimationAndAngles ("multimixer_h_<a>" , new int[]{0, 90, 180, 270}, 250, 250, 0.00f, 0.50f),
			new AnimationAndAngles ("multimixer_i_<a>" , new int[]{0, 90, 180, 270}, 250, 250, 0.00f, 0.50f),
			new AnimationAndAngles ("multimixer_j_<a>" , new int[]{0, 90, 180, 270}, 250, 250, 0.00f, 0.50f), 
		}, 64, 64);
		
		// Registered after CreateCollection returns, so it comes after every part sprite, and it
		// uses a preset anchor rather than a custom one.
		Sprite.Add ("blank.png").Anchor ("MiddleCenter");
	}
	private void CreateCollection(string collectionName, AnimationAndAngles[] aList){
		CreateCollection (collectionName, aList, 64, 64);
	}
	private void CreateCollection(string collectionName, AnimationAndAngles[] aList, int diceX, int diceY) 
	{
		tk2dDDLNS.SpriteCollection sc = SpriteCollection.Add(collectionName);
		// The delegate captures diceX and diceY, so every sprite in this collection is diced into
		// cells of that size with extended padding.
		sc.OnPreBuildSprite += delegate(tk2dSpriteCollectionDefinition def) {
			def.dice = true;
			def.diceUnitX = diceX;
			def.diceUnitY = diceY;
			def.pad = tk2dSpriteCollectionDefinition.Pad.Extend;
		};
		
		sc.OnPreBuildCollection += delegate(tk2dSpriteCollection c) {
			c.maxTextureSize = 4096;
			c.filterMode = FilterMode.Trilinear;
			c.diceTolerance = 15;
			c.diceColorSensitivity = 15;
			c.diceAlphaSensitivity = 60;
			c.removeDupsEarly = true;
		};
		
		foreach (AnimationAndAngles a in aList) {
			foreach(int i in a.angles){
				// i + string.Empty turns the degree into text. For example, "multimixer_f_<a>"
				// with 90 becomes "multimixer_f_90_*.png", anchored from slot 1.
				Sprite.Add (a.animation.Replace("<a>",i + string.Empty) + "_*.png").Anchor ("Custom", a.anchorX [i / 90], a.anchorY [i / 90]);
			}
		}
	}
}
