/*
 * Builds a "steam" sprite collection from four component patterns, each centered, with no angle
 * variants or custom anchors. CreateCollection sets only the texture size and filtering before the
 * build. Unlike the machine collections, it turns on no dicing.
 */
using UnityEngine;

public class SteamGenerator : tk2dDataDefinition
{
	private class AnimationAndAngles
	{
		public string animation;
		public bool dice;
		
		public AnimationAndAngles( string animation )
		{
			this.animation = animation;
		}
	}
	
	public override void Define()
	{
		string intName = "steam";
		
		Settings.InputPath = "Sprites/" + intName + "/";
		Settings.OutputPath = "Collections/" + intName + "/";
		Settings.PixelsPerMeter = 150f;
		
		CreateCollection(intName, new AnimationAndAngles[]
							{
								new AnimationAndAngles(intName + "_comp01"),
								new AnimationAndAngles(intName + "_comp02"),
								new AnimationAndAngles(intName + "_comp03"),
								new AnimationAndAngles(intName + "_comp04")
							});
	}
	
	private void CreateCollection( string collectionName, AnimationAndAngles[] aList )
	{
		CreateCollection( collectionName, aList, 64, 64 );
	}
	
	private void CreateCollection( string collectionName, AnimationAndAngles[] aList, int diceX, int diceY )
	{
		tk2dDDLNS.SpriteCollection sc = SpriteCollection.Add( collectionName );
		
		// This handler is registered but changes nothing, so sprites keep their default definition
		// settings.
		sc.OnPreBuildSprite += delegate(tk2dSpriteCollectionDefinition def) {
		};
		
		sc.OnPreBuildCollection += delegate(tk2dSpriteCollection c) {
			c.maxTextureSize = 4096;
			c.filterMode = FilterMode.Trilinear;
		};
		
		foreach (AnimationAndAngles content in aList)
		{
			// For example, "steam_comp01" becomes the pattern "steam_comp01_*.png", anchored at
			// its center.
			Sprite.Add( content.animation + "_*.png" ).Anchor( "MiddleCenter" );
		}
	}
}
