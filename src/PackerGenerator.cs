/*
 * Builds a diced sprite collection for the packer: seven parts, each in all four orientations,
 * plus a blank sprite. Define derives the input folder, output folder and part prefixes from one
 * machine name. It passes AnimationAndAngles entries to CreateCollection, which substitutes each
 * degree into the "<a>" placeholder and anchors each sprite from slots computed in the entry's
 * constructor. Dicing and texture settings are attached as pre-build delegates.
 */
using UnityEngine;

public class PackerGenerator : tk2dDataDefinition {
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
			// The anchor slot is degree / 90, so angles must be 0, 90, 180 or 270. Example at 0
			// with base (220, 280) and offset (-0.25, 0.25): X = 220 - 53 = 167, and Y = 280 + 37
			// = 317, since 37.5 truncates to 37.
			foreach (int angleDegree in angles) {
				float angle = angleDegree / 180f * Mathf.PI;
				this.anchorX [angleDegree / 90] = x + (int)((offsetX * Mathf.Cos (angle) + offsetY * Mathf.Sin (angle)) * 212);
				this.anchorY [angleDegree / 90] = y + (int)((offsetY * Mathf.Cos (angle) - offsetX * Mathf.Sin (angle)) * 150);
			}
		}
	}
	public override void Define ()
	{
		// Changing this one name renames both folders and every part prefix together.
		string machineName = "packer";
		Settings.InputPath = "Sprites/machines/" + machineName + "/";
		Settings.OutputPath = "Collections/Machines/" + machineName + "/";
		Settings.PixelsPerMeter = 150;
		// Seven entries with four angles each register 28 part sprites.
		CreateCollection (machineName, new AnimationAndAngles[] {
			new AnimationAndAngles (machineName + "_a_<a>" , new int[]{0, 90, 180, 270}, 220, 280, -0.25f, 0.25f), 
			new AnimationAndAngles (machineName + "_b_<a>" , new int[]{0, 90, 180, 270}, 220, 280, -0.25f, 0.25f), 
			new AnimationAndAngles (machineName + "_c_<a>" , new int[]{0, 90, 180, 270}, 220, 280, -0.25f, 0.25f), 
			new AnimationAndAngles (machineName + "_d_<a>" , new int[]{0, 90, 180, 270}, 220, 280, -0.25f, 0.25f), 
			new AnimationAndAngles (machineName + "_e_<a>" , new int[]{0, 90, 180, 270}, 220, 280, -0.25f, 0.25f), 
			new AnimationAndAngles (machineName + "_f_<a>" , new int[]{0, 90, 180, 270}, 220, 280, -0.25f, 0.25f), 
			new AnimationAndAngles (machineName + "_g_<a>" , new int[]{0, 90, 180, 270}, 220, 280, -0.25f, 0.25f),
		});
		
		// Added after the part sprites, with a preset anchor instead of a computed one.
		Sprite.Add ("blank.png").Anchor ("MiddleCenter");
	}
	/// <summary>
	/// Supplies a default dice cell of 64 by 64; Define calls this overload.
	/// </summary>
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
				// For example, "packer_c_<a>" with 270 gives "packer_c_270_*.png", anchored from
				// slot 3.
				Sprite.Add (a.animation.Replace("<a>",i + string.Empty) + "_*.png").Anchor ("Custom", a.anchorX [i / 90], a.anchorY [i / 90]);
			}
		}
	}
}
