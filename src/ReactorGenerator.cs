/*
 * Builds a diced sprite collection for the reactor: three parts in all four orientations, plus a
 * blank sprite. Part names and folders come from one machine name. CreateCollection substitutes
 * each degree into "<a>" and anchors each sprite from slots computed in the entry constructor.
 * Dicing, one extra pixel of padding and mipmapped texture settings are attached as pre-build
 * delegates.
 */
using UnityEngine;

public class ReactorGenerator : tk2dDataDefinition {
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
			foreach (int angleDegree in angles) {
				float angle = angleDegree / 180f * Mathf.PI;
				// Example at 0 with base (250, 250) and offset (-0.5, 0.5): X = 250 - 106 = 144,
				// and Y = 250 + 75 = 325.
				this.anchorX [angleDegree / 90] = x + (int)((offsetX * Mathf.Cos (angle) + offsetY * Mathf.Sin (angle)) * 212);
				this.anchorY [angleDegree / 90] = y + (int)((offsetY * Mathf.Cos (angle) - offsetX * Mathf.Sin (angle)) * 150);
			}
		}
	}

	public override void Define ()
	{
		string machineName = "reactor";
		Settings.InputPath = "Sprites/machines/" + machineName + "/";
		Settings.OutputPath = "Collections/Machines/" + machineName + "/";
		Settings.PixelsPerMeter = 150;
		// Three entries with four angles each register 12 part sprites.
		CreateCollection (machineName, new AnimationAndAngles[] {
			new AnimationAndAngles (machineName + "_a_<a>" , new int[]{0, 90, 180, 270}, 250, 250, -0.50f, 0.50f), 
			new AnimationAndAngles (machineName + "_b_<a>" , new int[]{0, 90, 180, 270}, 250, 250, -0.50f, 0.50f), 
			new AnimationAndAngles (machineName + "_c_<a>" , new int[]{0, 90, 180, 270}, 250, 250, -0.50f, 0.50f),
		});
		
		Sprite.Add ("blank.png").Anchor ("MiddleCenter");
	}
	private void CreateCollection(string collectionName, AnimationAndAngles[] aList){
		CreateCollection (collectionName, aList, 64, 64);
	}
	private void CreateCollection(string collectionName, AnimationAndAngles[] aList, int diceX, int diceY) 
	{
		tk2dDDLNS.SpriteCollection sc = SpriteCollection.Add(collectionName);
		sc.OnPreBuildSprite += delegate(tk2dSpriteCollectionDefinition def) {
			def.dice = true;
			def.diceUnitX = diceX;
			def.diceUnitY = diceY;
			def.pad = tk2dSpriteCollectionDefinition.Pad.Extend;
			def.extraPadding = 1;
		};
		
		sc.OnPreBuildCollection += delegate(tk2dSpriteCollection c) {
			// Trilinear filtering, set below, blends between mip levels, which relies on the
			// mipmaps enabled here.
			c.mipmapEnabled = true;
			c.maxTextureSize = 4096;
			c.filterMode = FilterMode.Trilinear;
			c.diceTolerance = 15;
			c.diceColorSensitivity = 15;
			c.diceAlphaSensitivity = 60;
			c.removeDupsEarly = true;
		};
		
		foreach (AnimationAndAngles a in aList) {
			foreach(int i in a.angles){
				// Each sprite uses slot i / 90, so "reactor_b_180_*.png" reads slot 2.
				Sprite.Add (a.animation.Replace("<a>",i + string.Empty) + "_*.png").Anchor ("Custom", a.anchorX [i / 90], a.anchorY [i / 90]);
			}
		}
	}
}
