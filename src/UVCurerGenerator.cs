/*
 * Builds a "uv_curer" sprite collection from eighteen animations, each listed only at the angles
 * it has. Every sprite is anchored at a base point plus an offset rotated by its angle.
 * CreateCollection registers handlers for per-sprite 64×64 dicing and collection texture settings.
 * It then adds one file pattern per animation and angle.
 */
using UnityEngine;

public class UVCurerGenerator : tk2dDataDefinition
{
	/// <summary>
	/// Anchors are stored at index angle/90. An animation without a given angle leaves that slot at
	/// zero, and that slot is never read.
	/// </summary>
	private class AnimationAndAngles
	{
		public int[] angles;
		public string animation;
		public int[] anchorX;
		public int[] anchorY;
		public bool dice;
		
		public AnimationAndAngles( string animation, int[] angles, int x, int y, float offsetX, float offsetY )
		{
			this.angles = angles;
			this.animation = animation;
			this.anchorX = new int[4];
			this.anchorY = new int[4];
			
			float ang;
			foreach (int a in angles)
			{
				// With base (265, 255) and offset (0.25, 0.75), 0° gives (318, 367). 270° gives x
				// 265 - 159 = 106 and y 255 + 37 = 292, since 37.5 truncates to 37.
				ang = (float)a/180f*Mathf.PI;
				this.anchorX[a/90] = x + (int)(((offsetX * Mathf.Cos(ang)) + (offsetY * Mathf.Sin(ang))) * 212);
				this.anchorY[a/90] = y + (int)(((offsetY * Mathf.Cos(ang)) - (offsetX * Mathf.Sin(ang))) * 150);
			}
		}
	}
	
	public override void Define()
	{
		Settings.InputPath = "Sprites/machines/uv_curer/";
		Settings.OutputPath = "Collections/Machines/uv_curer/";
		Settings.PixelsPerMeter = 150f;
		
		// The angle sets differ per animation. For example, e exists only at 0, n lacks 0, and q
		// has only 90 and 180, so only those patterns are added.
		CreateCollection("uv_curer", new AnimationAndAngles[]
							{
								new AnimationAndAngles("uv_curer_a_<a>", new int[] { 0, 90, 180, 270 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_b_<a>", new int[] { 0, 90 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_c_<a>", new int[] { 0, 90, 180, 270 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_d_<a>", new int[] { 0, 90 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_e_<a>", new int[] { 0 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_f_<a>", new int[] { 0, 270 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_g_<a>", new int[] { 0, 90 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_h_<a>", new int[] { 0, 90 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_i_<a>", new int[] { 0, 90 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_j_<a>", new int[] { 0, 90 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_k_<a>", new int[] { 0, 90 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_l_<a>", new int[] { 0, 90 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_m_<a>", new int[] { 0, 90, 180, 270 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_n_<a>", new int[] { 90, 180, 270 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_o_<a>", new int[] { 0, 90, 180, 270 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_p_<a>", new int[] { 0, 90, 180, 270 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_q_<a>", new int[] { 90, 180 }, 265, 255, 0.25f, 0.75f),
								new AnimationAndAngles("uv_curer_r_<a>", new int[] { 0, 90 }, 265, 255, 0.25f, 0.75f)
							});
		
		// The blank sprite is added after the collection's sprites, with a centered anchor instead
		// of a computed one.
		Sprite.Add("blank.png").Anchor("MiddleCenter");
	}
	
	private void CreateCollection( string collectionName, AnimationAndAngles[] aList )
	{
		CreateCollection( collectionName, aList, 64, 64 );
	}
	
	private void CreateCollection( string collectionName, AnimationAndAngles[] aList, int diceX, int diceY )
	{
		tk2dDDLNS.SpriteCollection sc = SpriteCollection.Add( collectionName );
		
		// These settings apply to each sprite definition when the pre-build event passes it in.
		sc.OnPreBuildSprite += delegate(tk2dSpriteCollectionDefinition def) {
			def.dice = true;
			def.diceUnitX = diceX;
			def.diceUnitY = diceY;
			def.pad = tk2dSpriteCollectionDefinition.Pad.Extend;
		};
		
		// Dice tolerance and sensitivities decide how closely tiles must match. removeDupsEarly
		// drops duplicate tiles during the build.
		sc.OnPreBuildCollection += delegate(tk2dSpriteCollection c) {
			c.maxTextureSize = 4096;
			c.filterMode = FilterMode.Trilinear;
			
			c.diceTolerance = 15;
			c.diceColorSensitivity = 15;
			c.diceAlphaSensitivity = 60;
			
			c.removeDupsEarly = true;
		};
		
		foreach (AnimationAndAngles content in aList)
		{
			foreach (int a in content.angles)
			{
				// Builds the pattern, for example "uv_curer_f_270_*.png". It reads the anchor from
				// slot 3, which is filled only because 270 is in f's angle list.
				Sprite.Add( content.animation.Replace("<a>", a.ToString() + "") + "_*.png" ).Anchor( "Custom", content.anchorX[a/90], content.anchorY[a/90] );
			}
		}
	}
}
