/*
 * Builds a diced sprite collection for the sachet maker: fourteen parts, each with its own set of
 * orientations, plus a blank sprite. Every entry shares the same offset, but several parts use a
 * different base point, so their anchors differ. CreateCollection substitutes each listed degree
 * into the "<a>" placeholder and anchors the sprite from slots filled by the entry constructor.
 * Dicing and texture settings are attached as pre-build delegates.
 */
using UnityEngine;

public class SachetMakerGenerator : tk2dDataDefinition {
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
			// Angles must be 0, 90, 180 or 270, because each fills slot degree / 90. Example, part
			// c at 0 with base (225, 162): X = 225 - 0.75 * 212 = 225 - 159 = 66, and Y = 162 +
			// 112 = 274, since 112.5 truncates to 112.
			foreach (int angleDegree in angles) {
				float angle = angleDegree / 180f * Mathf.PI;
				this.anchorX [angleDegree / 90] = x + (int)((offsetX * Mathf.Cos (angle) + offsetY * Mathf.Sin (angle)) * 212);
				this.anchorY [angleDegree / 90] = y + (int)((offsetY * Mathf.Cos (angle) - offsetX * Mathf.Sin (angle)) * 150);
			}
		}
	}

	public override void Define ()
	{
		Settings.InputPath = "Sprites/machines/sachet_maker/";
		Settings.OutputPath = "Collections/Machines/sachet_maker/";
		Settings.PixelsPerMeter = 150;
		// The angle lists give nine four-angle parts, three two-angle parts and two single-angle
		// parts, for 44 part sprites in all.
		CreateCollection ("sachet_maker", new AnimationAndAngles[] {
			new AnimationAndAngles ("sachet_maker_a_<a>" , new int[]{0, 90,  180, 270}, 275, 267, -0.75f, 0.75f), 
			new AnimationAndAngles ("sachet_maker_b_<a>" , new int[]{0, 90,  180, 270}, 275, 267, -0.75f, 0.75f), 
			new AnimationAndAngles ("sachet_maker_c_<a>" , new int[]{0, 90,  180, 270}, 225, 162, -0.75f, 0.75f), 
			new AnimationAndAngles ("sachet_maker_d_<a>" , new int[]{0, 90,  180, 270}, 140, 142, -0.75f, 0.75f), 
			new AnimationAndAngles ("sachet_maker_e_<a>" , new int[]{0, 90,  180, 270}, 200, 167, -0.75f, 0.75f), 
			new AnimationAndAngles ("sachet_maker_f_<a>" , new int[]{0, 90           }, 275, 267, -0.75f, 0.75f), 
			new AnimationAndAngles ("sachet_maker_h_<a>" , new int[]{0, 90,  180, 270}, 275, 267, -0.75f, 0.75f),
			new AnimationAndAngles ("sachet_maker_i_<a>" , new int[]{90,     180    }, 275, 267, -0.75f, 0.75f),
			new AnimationAndAngles ("sachet_maker_k_<a>" , new int[]{0, 90,  180, 270}, 155, 142, -0.75f, 0.75f), 
			new AnimationAndAngles ("sachet_maker_l_<a>" , new int[]{0              }, 275, 267, -0.75f, 0.75f), 
			new AnimationAndAngles ("sachet_maker_m_<a>" , new int[]{0, 90,  180, 270}, 275, 267, -0.75f, 0.75f), 
			new AnimationAndAngles ("sachet_maker_n_<a>" , new int[]{0              }, 275, 267, -0.75f, 0.75f), 
			new AnimationAndAngles ("sachet_maker_o_<a>" , new int[]{0, 90,  180, 270}, 275, 267, -0.75f, 0.75f),
			new AnimationAndAngles ("sachet_maker_p_<a>" , new int[]{0,             270}, 275, 267, -0.75f, 0.75f),

		});
		
		// Added after all part sprites, with a preset anchor.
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
				// Only listed angles are iterated, so the zero slots left for a part such as i,
				// which lists 90 and 180, are never used.
				Sprite.Add (a.animation.Replace("<a>",i + string.Empty) + "_*.png").Anchor ("Custom", a.anchorX [i / 90], a.anchorY [i / 90]);
			}
		}
	}
}
