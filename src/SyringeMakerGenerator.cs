/*
 * Builds a "syringe_maker" sprite collection, with one sprite pattern per animation and angle.
 * Each sprite is anchored at a base point plus an offset rotated by the angle. CreateCollection
 * turns on 64×64 dicing with extended padding for each sprite. It also sets the collection's
 * texture size, filtering and dice tolerances, then adds the sprites.
 */
using UnityEngine;

public class SyringeMakerGenerator : tk2dDataDefinition
{
	/// <summary>
	/// Keeps per-angle anchors at index angle/90, so its four slots hold 0, 90, 180 and 270.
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
				// Truncation toward zero drops half pixels. With base (275, 265) and offset
				// (-0.25, 0.75), 0° gives (222, 377), 90° gives (434, 302) from 37.5 becoming 37,
				// and 180° gives (328, 153).
				ang = (float)a/180f*Mathf.PI;
				this.anchorX[a/90] = x + (int)(((offsetX * Mathf.Cos(ang)) + (offsetY * Mathf.Sin(ang))) * 212);
				this.anchorY[a/90] = y + (int)(((offsetY * Mathf.Cos(ang)) - (offsetX * Mathf.Sin(ang))) * 150);
			}
		}
	}
	
	public override void Define()
	{
		Settings.InputPath = "Sprites/machines/syringe_maker/";
		Settings.OutputPath = "Collections/Machines/syringe_maker/";
		Settings.PixelsPerMeter = 150f;
		
		CreateCollection("syringe_maker", new AnimationAndAngles[]
							{
								new AnimationAndAngles("syringe_maker_a_<a>", new int[] { 0, 90, 180, 270 }, 275, 265, -0.25f, 0.75f),
								new AnimationAndAngles("syringe_maker_b_<a>", new int[] { 0, 90, 180, 270 }, 275, 265, -0.25f, 0.75f),
								new AnimationAndAngles("syringe_maker_c_<a>", new int[] { 0, 90 }, 275, 265, -0.25f, 0.75f),
								new AnimationAndAngles("syringe_maker_d_<a>", new int[] { 0, 90, 180, 270 }, 275, 265, -0.25f, 0.75f),
								new AnimationAndAngles("syringe_maker_e_<a>", new int[] { 0, 90, 180, 270 }, 275, 265, -0.25f, 0.75f),
								new AnimationAndAngles("syringe_maker_f_<a>", new int[] { 0, 90, 180, 270 }, 165, 195, -0.25f, 0.75f),
								new AnimationAndAngles("syringe_maker_g_<a>", new int[] { 0, 90, 180, 270 }, 165, 195, -0.25f, 0.75f),
								new AnimationAndAngles("syringe_maker_h_<a>", new int[] { 0, 90, 180, 270 }, 275, 265, -0.25f, 0.75f),
								new AnimationAndAngles("syringe_maker_i_<a>", new int[] { 0, 90, 180 }, 275, 265, -0.25f, 0.75f)
							});
		
		Sprite.Add("blank.png").Anchor("MiddleCenter");
	}
	
	private void CreateCollection( string collectionName, AnimationAndAngles[] aList )
	{
		CreateCollection( collectionName, aList, 64, 64 );
	}
	
	private void CreateCollection( string collectionName, AnimationAndAngles[] aList, int diceX, int diceY )
	{
		tk2dDDLNS.SpriteCollection sc = SpriteCollection.Add( collectionName );
		
		// The closure captures diceX and diceY, so every sprite in this collection is diced with
		// the same unit size.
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
		
		foreach (AnimationAndAngles content in aList)
		{
			foreach (int a in content.angles)
			{
				// Each angle adds its own pattern, such as "syringe_maker_i_180_*.png", with the
				// anchor from slot 2.
				Sprite.Add( content.animation.Replace("<a>", a.ToString() + "") + "_*.png" ).Anchor( "Custom", content.anchorX[a/90], content.anchorY[a/90] );
			}
		}
	}
}
