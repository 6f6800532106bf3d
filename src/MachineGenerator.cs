/*
 * Builds one sprite collection and one animation collection for twelve machines. Each machine gets
 * looping clips for four quarter-turn orientations, plus mask and shadow variants of each. Define
 * sets the input folder, output folder and scale, then passes a table of AnimationAndAngles
 * entries to CreateCollectionAndAnimation. That method registers a sprite pattern, a clip and a
 * frame pattern for every entry, angle and variant. Each entry computes its per-angle anchor
 * pixels once in its constructor, so the loop only reads them.
 */
using UnityEngine;

public class MachineGenerator : tk2dDataDefinition {
	class AnimationAndAngles{
		public int angles;
		public string animation;
		public int[] anchorX = new int[4]; // because we have 4 angles
		public int[] anchorY = new int[4];
		public bool hasShadow;
		public bool hasMask;

		/// <summary>
		/// For each index i, the offset (offsetX, offsetY) is rotated by i quarter turns, so at 90
		/// degrees it becomes (offsetY, -offsetX). The result is scaled by 212 horizontally and 150
		/// vertically, truncated toward zero and added to (x, y). Example, agglomerator at index 0:
		/// 250 + 0.25 * 212 = 303, and 250 + 0.25 * 150 = 250 + 37 = 287, since 37.5 truncates to
		/// 37.
		/// </summary>
		public AnimationAndAngles (string animation, int angles, int x, int y, float offsetX, float offsetY, bool hasShadow, bool hasMask)
		{
			this.angles = angles;
			this.animation = animation;
			for (int i = 0; i < 4; i++) {
				float angle = i * Mathf.PI / 2;
				anchorX [i] = x + (int)((offsetX * Mathf.Cos (angle) + offsetY * Mathf.Sin (angle)) * 212);
				anchorY [i] = y + (int)((offsetY * Mathf.Cos (angle) - offsetX * Mathf.Sin (angle)) * 150);
			}
			this.hasMask = hasMask;
			this.hasShadow = hasShadow;
		}
	}
	public override void Define ()
	{
		Settings.InputPath = "Sprites/machines/";
		Settings.OutputPath = "Collections/Machines/";
		Settings.PixelsPerMeter = 150;
		CreateCollectionAndAnimation ("machines", new AnimationAndAngles[] {
			new AnimationAndAngles ("agglomerator"      , 4, 250, 250,  0.25f,  0.25f, true, true), 
			new AnimationAndAngles ("centrifuge"      	, 4, 350, 350,  0.25f,  0.75f, true, true),
			new AnimationAndAngles ("cooler"      		, 4, 350, 350,  0.00f,  0.50f, true, true), 
			new AnimationAndAngles ("cream_maker" 		, 4, 350, 350,  0.00f,  0.50f, true, true),
			new AnimationAndAngles ("dissolver" 		, 4, 250, 250, -0.25f,  0.25f, true, true),
			new AnimationAndAngles ("evaporator"		, 4, 250, 250, -0.25f,  0.25f, true, true),
			new AnimationAndAngles ("multimixer"		, 4, 350, 350,  0.00f,  0.50f, true, true),
			new AnimationAndAngles ("pill_maker"		, 4, 250, 250, -0.25f,  0.25f, true, true), 
			new AnimationAndAngles ("sachet_maker"		, 4, 350, 350, -0.75f,  0.75f, true, true),
			new AnimationAndAngles ("shaker"			, 4, 350, 350,  0.00f,  0.50f, true, true), 
			new AnimationAndAngles ("syringe_maker"		, 4, 350, 350, -0.25f,  0.75f, true, true),
			new AnimationAndAngles ("uv_curer"			, 4, 350, 350,  0.25f,  0.75f, true, true)
		});
	}
	private void CreateCollectionAndAnimation(string collectionName, AnimationAndAngles[] aList) {
		tk2dDDLNS.SpriteCollection sc = SpriteCollection.Add (collectionName);
		// The delegate is only attached here; its texture settings are applied when the
		// collection's pre-build event fires.
		sc.OnPreBuildCollection += delegate(tk2dSpriteCollection c) {
			c.mipmapEnabled = true;
			c.maxTextureSize = 4096;
			c.filterMode = FilterMode.Trilinear;
		};
		
		AnimationCollection.Add(collectionName + "Anims");
		AnimationCollection.DefaultFps = 30f;
	
		
		// Every entry here has angles = 4 with mask and shadow set, so 12 entries give 144 sprite
		// patterns and 144 clips. An angles value above 4 would read past the four-slot anchor
		// arrays.
		foreach (AnimationAndAngles a in aList) {
			for (int i = 0; i < a.angles; i++) {
				// The index becomes a degree value in each name: index 1 gives clip "cooler_90"
				// and pattern "cooler_90_*.png".
				Sprite.Add (a.animation + "_" + i * 90 + "_*.png").Anchor ("Custom", a.anchorX [i], a.anchorY [i]);
				Clip.Add (a.animation + "_" + i * 90, "Loop");
				Frame.Add (a.animation + "_" + i * 90 + "_*");
			
				
				// The mask and shadow layers reuse the base anchor, so all three layers line up.
				// Their names insert "_m_" or "_s_" before the degree, as in "cooler_m_90".
				if(a.hasMask){
					Sprite.Add (a.animation + "_m_" + i * 90 + "_*.png").Anchor ("Custom", a.anchorX [i], a.anchorY [i]);
					Clip.Add (a.animation + "_m_" + i * 90, "Loop");
					Frame.Add (a.animation + "_m_" + i * 90 + "_*");
				}
				
				if(a.hasShadow){
					Sprite.Add (a.animation + "_s_" + i * 90 + "_*.png").Anchor ("Custom", a.anchorX [i], a.anchorY [i]);
					Clip.Add (a.animation + "_s_" + i * 90, "Loop");
					Frame.Add (a.animation + "_s_" + i * 90 + "_*");
				}
			}
		}
	}
}
