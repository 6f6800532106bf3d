/*
 * Builds a diced sprite collection for the sequencer: eleven parts, some in all four orientations
 * and others in only one or two, plus a blank sprite. Define derives the folders and part prefixes
 * from one machine name and passes AnimationAndAngles entries to CreateCollection.
 * CreateCollection substitutes each listed degree into "<a>" and anchors each sprite from slots
 * computed in the entry constructor. Dicing and texture settings are attached as pre-build
 * delegates.
 */
using UnityEngine;

public class SequencerGenerator : tk2dDataDefinition {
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
			// Each angle fills slot degree / 90, so only 0, 90, 180 and 270 fit. Example at 0 with
			// base (270, 250) and offset (-0.25, 0.75): X = 270 - 53 = 217, and Y = 250 + 112 =
			// 362, since 112.5 truncates to 112.
			foreach (int angleDegree in angles) {
				float angle = angleDegree / 180f * Mathf.PI;
				this.anchorX [angleDegree / 90] = x + (int)((offsetX * Mathf.Cos (angle) + offsetY * Mathf.Sin (angle)) * 212);
				this.anchorY [angleDegree / 90] = y + (int)((offsetY * Mathf.Cos (angle) - offsetX * Mathf.Sin (angle)) * 150);
			}
		}
	}

	public override void Define ()
	{
		// This single name sets both folders and every part prefix.
		string machineName = "sequencer";
		Settings.InputPath = "Sprites/machines/" + machineName + "/";
		Settings.OutputPath = "Collections/Machines/" + machineName + "/";
		Settings.PixelsPerMeter = 150;
		// The angle lists give 4 + 4 + 4 + 2 + 2 + 1 + 1 + 2 + 2 + 4 + 4 = 30 part sprites.
		CreateCollection (machineName, new AnimationAndAngles[] {
			new AnimationAndAngles (machineName + "_a_<a>" , new int[]{0, 90, 180, 270}, 270, 250, -0.25f, 0.75f), 
			new AnimationAndAngles (machineName + "_b_<a>" , new int[]{0, 90, 180, 270}, 270, 250, -0.25f, 0.75f), 
			new AnimationAndAngles (machineName + "_c_<a>" , new int[]{0, 90, 180, 270}, 270, 250, -0.25f, 0.75f), 
			new AnimationAndAngles (machineName + "_d_<a>" , new int[]{0, 90          }, 270, 250, -0.25f, 0.75f), 
			new AnimationAndAngles (machineName + "_e_<a>" , new int[]{0, 90          }, 270, 250, -0.25f, 0.75f), 
			new AnimationAndAngles (machineName + "_f_<a>" , new int[]{0              }, 270, 250, -0.25f, 0.75f), 
			new AnimationAndAngles (machineName + "_g_<a>" , new int[]{0              }, 270, 250, -0.25f, 0.75f), 
			new AnimationAndAngles (machineName + "_h_<a>" , new int[]{     90,     180}, 270, 250, -0.25f, 0.75f),
			new AnimationAndAngles (machineName + "_i_<a>" , new int[]{     90,     180}, 270, 250, -0.25f, 0.75f),
			new AnimationAndAngles (machineName + "_j_<a>" , new int[]{0, 90, 180, 270}, 270, 250, -0.25f, 0.75f), 
			new AnimationAndAngles (machineName + "_k_<a>" , new int[]{0, 90, 180, 270}, 270, 250, -0.25f, 0.75f),
		});

		// Registered after the part sprites, with a preset anchor.
		Sprite.Add ("blank.png").Anchor ("MiddleCenter");
	}
	private void CreateCollection(string collectionName, AnimationAndAngles[] aList){
		// Defaults the dice cell to 64 by 64; Define calls this overload.
		CreateCollection (collectionName, aList, 64, 64);
	}
	private void CreateCollection(string collectionName, AnimationAndAngles[] aList, int diceX, int diceY) 
	{
		tk2dDDLNS.SpriteCollection sc = SpriteCollection.Add(collectionName);
		// The delegate captures diceX and diceY, so every sprite definition in the collection is
		// diced into cells of that size.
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
				// For example, part h at 180 becomes "sequencer_h_180_*.png", anchored from slot
				// 2.
				Sprite.Add (a.animation.Replace("<a>",i + string.Empty) + "_*.png").Anchor ("Custom", a.anchorX [i / 90], a.anchorY [i / 90]);
			}
		}
	}
}
