/*
 * Builds a diced sprite collection for the pill maker: six parts, some drawn in all four
 * orientations and some in only one or two, plus a blank sprite. CreateCollection turns each
 * listed degree into a sprite pattern by replacing "<a>" in the part name. It anchors each sprite
 * from slots filled by the entry constructor. Dicing and texture settings are attached as
 * pre-build delegates.
 */
using UnityEngine;

public class PillMakerGenerator : tk2dDataDefinition {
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
			// Only listed angles are computed. For part e, which lists only 0, slots 1 to 3 stay
			// 0, but they are never read because CreateCollection iterates the same list. Example
			// at 0: X = 175 - 53 = 122, and Y = 210 + 37 = 247.
			foreach (int angleDegree in angles) {
				float angle = angleDegree / 180f * Mathf.PI;
				this.anchorX [angleDegree / 90] = x + (int)((offsetX * Mathf.Cos (angle) + offsetY * Mathf.Sin (angle)) * 212);
				this.anchorY [angleDegree / 90] = y + (int)((offsetY * Mathf.Cos (angle) - offsetX * Mathf.Sin (angle)) * 150);
			}
		}
	}

	public override void Define ()
	{
		Settings.InputPath = "Sprites/machines/pill_maker/";
		Settings.OutputPath = "Collections/Machines/pill_maker/";
		Settings.PixelsPerMeter = 150;
		// The angle lists give 4 + 2 + 4 + 2 + 1 + 4 = 17 part sprites.
		CreateCollection ("pill_maker", new AnimationAndAngles[] {
			new AnimationAndAngles ("pill_maker_a_<a>" , new int[]{0, 90, 180, 270}, 175, 210, -0.25f, 0.25f), 
			new AnimationAndAngles ("pill_maker_b_<a>" , new int[]{0, 90          }, 175, 210, -0.25f, 0.25f), 
			new AnimationAndAngles ("pill_maker_c_<a>" , new int[]{0, 90, 180, 270}, 175, 210, -0.25f, 0.25f), 
			new AnimationAndAngles ("pill_maker_d_<a>" , new int[]{0, 90          }, 175, 210, -0.25f, 0.25f), 
			new AnimationAndAngles ("pill_maker_e_<a>" , new int[]{0              }, 175, 210, -0.25f, 0.25f), 
			new AnimationAndAngles ("pill_maker_f_<a>" , new int[]{0, 90, 180, 270}, 175, 210, -0.25f, 0.25f),
		});
		
		// Registered last, with a preset anchor rather than a custom one.
		Sprite.Add ("blank.png").Anchor ("MiddleCenter");
	}
	private void CreateCollection(string collectionName, AnimationAndAngles[] aList){
		// Defaults the dice cell to 64 by 64 for Define.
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
				// For example, part b at 90 becomes "pill_maker_b_90_*.png", anchored from slot 1.
				Sprite.Add (a.animation.Replace("<a>",i + string.Empty) + "_*.png").Anchor ("Custom", a.anchorX [i / 90], a.anchorY [i / 90]);
			}
		}
	}
}
