/*
 * Builds a "shaker" sprite collection from one sprite pattern per animation and angle. Each sprite
 * gets a custom anchor: a shared base point plus an offset rotated by that angle. Define sets the
 * folders and scale, then passes the animation list to CreateCollection. CreateCollection
 * registers pre-build handlers for 64×64 dicing and texture settings, then adds the sprites.
 */
using UnityEngine;

public class ShakerGenerator : tk2dDataDefinition
{
	/// <summary>
	/// Holds a name template, its angles and one anchor per angle, stored at index angle/90. Only
	/// angles from 0 to 359 fit the four slots, and angles such as 0 and 45 would share a slot.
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
				// Converts degrees to radians, rotates the offset, scales it by 212 in x and 150
				// in y, truncates toward zero and adds the base point. With (240, 330) and offset
				// (0, 0.5), 0° gives (240, 405) and 180° gives (240, 255).
				ang = (float)a/180f*Mathf.PI;
				this.anchorX[a/90] = x + (int)(((offsetX * Mathf.Cos(ang)) + (offsetY * Mathf.Sin(ang))) * 212);
				this.anchorY[a/90] = y + (int)(((offsetY * Mathf.Cos(ang)) - (offsetX * Mathf.Sin(ang))) * 150);
			}
		}
	}
	
	public override void Define()
	{
		Settings.InputPath = "Sprites/machines/shaker/";
		Settings.OutputPath = "Collections/Machines/shaker/";
		Settings.PixelsPerMeter = 150f;
		
		CreateCollection("shaker", new AnimationAndAngles[]
							{
								new AnimationAndAngles("shaker_a_<a>", new int[] { 0, 90, 180, 270 }, 240, 330, 0f, 0.5f),
								new AnimationAndAngles("shaker_b_<a>", new int[] { 0, 90, 180, 270 }, 240, 330, 0f, 0.5f),
								new AnimationAndAngles("shaker_c_<a>", new int[] { 0, 90 }, 240, 330, 0f, 0.5f),
								new AnimationAndAngles("shaker_d_<a>", new int[] { 0, 90, 180, 270 }, 240, 330, 0f, 0.5f),
								new AnimationAndAngles("shaker_e_<a>", new int[] { 0, 90, 180, 270 }, 240, 330, 0f, 0.5f),
								new AnimationAndAngles("shaker_f_<a>", new int[] { 0, 90 }, 240, 330, 0f, 0.5f),
								new AnimationAndAngles("shaker_g_<a>", new int[] { 0, 90, 180, 270 }, 240, 330, 0f, 0.5f),
								new AnimationAndAngles("shaker_h_<a>", new int[] { 0, 180, 270 }, 240, 330, 0f, 0.5f)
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
				// "shaker_a_<a>" at 90 becomes the file pattern "shaker_a_90_*.png", anchored at
				// slot 1.
				Sprite.Add( content.animation.Replace("<a>", a.ToString() + "") + "_*.png" ).Anchor( "Custom", content.anchorX[a/90], content.anchorY[a/90] );
			}
		}
	}
}
