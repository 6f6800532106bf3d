/*
 * Resizes the sprites, sliced and tiled sprites, box colliders, UI masks, text wrap widths and
 * scroll areas under this object to suit the current screen size. Awake records each component's
 * starting value. Fit then turns the configured rules into two ratios and two linear offsets and
 * hands them to Scale, which rewrites each recorded component from its stored start. Because Scale
 * always begins from the recorded values, calling Fit again after a resolution change replaces the
 * earlier result instead of compounding it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class FitToRes : BigPharmaBase 
{
	/// <summary>
	/// Each rule adds to one of four totals when the screen dimension it tests falls inside its
	/// range; an empty array leaves every component at its starting size.
	/// </summary>
	public FitRule[] rules;
	
	/// <summary>
	/// Starting values keyed by component; only components found under this object when Awake ran
	/// are resized.
	/// </summary>
	private Dictionary<tk2dSprite,Vector2> spriteScales;
	private Dictionary<tk2dSlicedSprite,Vector2> slicedSpriteDims;
	private Dictionary<tk2dTiledSprite,Vector2> tiledSpriteDims;
	private Dictionary<BoxCollider,Vector3> boxColDims;
	private Dictionary<BoxCollider,Vector3> boxColCenters;
	private Dictionary<tk2dUIMask,Vector2> maskSize;
	private Dictionary<tk2dTextMesh,int> wordWraps;
	private Dictionary<tk2dUIScrollableArea,float> visibleLengths;
	
    private void Awake()
	{
		// Starting values must be captured before the first Fit, since Scale reads only these
		// dictionaries.
		GetStartingValues();
		Fit();
	}
	
	private void GetStartingValues()
	{
		spriteScales = new Dictionary<tk2dSprite, Vector2>();
		slicedSpriteDims = new Dictionary<tk2dSlicedSprite, Vector2>();
		tiledSpriteDims = new Dictionary<tk2dTiledSprite, Vector2>();
		boxColDims = new Dictionary<BoxCollider, Vector3>();
		boxColCenters = new Dictionary<BoxCollider, Vector3>();
		maskSize = new Dictionary<tk2dUIMask, Vector2>();
		wordWraps = new Dictionary<tk2dTextMesh, int>();
		visibleLengths = new Dictionary<tk2dUIScrollableArea, float>();
		tk2dSprite[] sprites = GetComponentsInChildren<tk2dSprite>();
		foreach(tk2dSprite sprite in sprites)
		{
			spriteScales[sprite] = sprite.scale;
		}
		tk2dSlicedSprite[] slicedSprites = GetComponentsInChildren<tk2dSlicedSprite>();
		foreach(tk2dSlicedSprite slicedSprite in slicedSprites)
		{
			slicedSpriteDims[slicedSprite] = slicedSprite.dimensions;
		}
		tk2dTiledSprite[] tiledSprites = GetComponentsInChildren<tk2dTiledSprite>();
		foreach(tk2dTiledSprite tiledSprite in tiledSprites)
		{
			tiledSpriteDims[tiledSprite] = tiledSprite.dimensions;
		}
		BoxCollider[] boxCols = GetComponentsInChildren<BoxCollider>();
		foreach(BoxCollider boxCol in boxCols)
		{
			// Size and centre are stored separately so Scale can rebuild both from the original
			// box.
			boxColDims[boxCol] = boxCol.size;
			boxColCenters[boxCol] = boxCol.center;
		}
		tk2dUIMask[] masks = GetComponentsInChildren<tk2dUIMask>();
		foreach(tk2dUIMask mask in masks)
		{
			maskSize[mask] = mask.size;
		}
		tk2dTextMesh[] textMeshes = GetComponentsInChildren<tk2dTextMesh>();
		foreach(tk2dTextMesh textMesh in textMeshes)
		{
			wordWraps[textMesh] = textMesh.wordWrapWidth;
		}
		tk2dUIScrollableArea[] scrollPanels = GetComponentsInChildren<tk2dUIScrollableArea>();
		foreach(tk2dUIScrollableArea scrollPanel in scrollPanels)
		{
			visibleLengths[scrollPanel] = scrollPanel.VisibleAreaLength;
		}
	}
	
	public void Fit()
	{
		float scaleX = 1F;
		float scaleY = 1F;
		float linearX = 0F;
		float linearY = 0F;
		
		float screenWidth = backbone.screenWidth;
		float screenHeight = backbone.screenHeight;
		
		foreach(FitRule rule in rules)
		{
			// nativeMinMax.x is the reference size and y..z the inclusive screen range; for XtoX
			// with (1920, 1280, 2560), factor 1 and a 2560 wide screen, scaleX becomes 1 +
			// (2560/1920 - 1) = 1.333. Several matching rules add their amounts together.
			if(rule.type == FitType.XtoX && screenWidth >= rule.nativeMinMax.y && screenWidth <= rule.nativeMinMax.z)
			{
				scaleX += ((screenWidth/rule.nativeMinMax.x)-1F)*rule.factor;
				continue;
			}
			if(rule.type == FitType.XtoY && screenHeight >= rule.nativeMinMax.y && screenHeight <= rule.nativeMinMax.z)
			{
				scaleX += ((screenHeight/rule.nativeMinMax.x)-1F)*rule.factor;
				continue;
			}
			if(rule.type == FitType.YtoY && screenHeight >= rule.nativeMinMax.y && screenHeight <= rule.nativeMinMax.z)
			{
				scaleY += ((screenHeight/rule.nativeMinMax.x)-1F)*rule.factor;
				continue;
			}
			if(rule.type == FitType.YtoX && screenWidth >= rule.nativeMinMax.y && screenWidth <= rule.nativeMinMax.z)
			{
				scaleY += ((screenWidth/rule.nativeMinMax.x)-1F)*rule.factor;
				continue;
			}
			if(rule.type == FitType.XtoXLinear && screenWidth >= rule.nativeMinMax.y && screenWidth <= rule.nativeMinMax.z)
			{
				// Linear rules add a fixed amount rather than a ratio: with x = 1920, a 2000 wide
				// screen and factor 0.5, linearX gains (2000 - 1920 - 1) * 0.5 = 39.5.
				linearX += (screenWidth-rule.nativeMinMax.x-1F)*rule.factor;
				continue;
			}
			if(rule.type == FitType.YtoYLinear && screenHeight >= rule.nativeMinMax.y && screenHeight <= rule.nativeMinMax.z)
			{
				linearY += (screenHeight-rule.nativeMinMax.x-1F)*rule.factor;
				continue;
			}
		}
		
		Scale(scaleX,scaleY,linearX,linearY);
	}
	
	private void Scale(float scaleX, float scaleY, float linearX, float linearY)
	{		
		foreach(tk2dSprite sprite in spriteScales.Keys)
		{
			// Sprite scale takes only the ratios; linear amounts are not applied and z is reset to
			// 1.
			sprite.scale = new Vector3(spriteScales[sprite].x*scaleX, spriteScales[sprite].y*scaleY,1F);
		}
		foreach(tk2dSlicedSprite slicedSprite in slicedSpriteDims.Keys)
		{
			// Linear offsets are added after the ratio and the sum is rounded to a whole number,
			// e.g. 200 * 1.333 + 39.5 = 306.1 becomes 306.
			slicedSprite.dimensions = new Vector2(Mathf.RoundToInt(slicedSpriteDims[slicedSprite].x*scaleX +linearX),Mathf.RoundToInt(slicedSpriteDims[slicedSprite].y*scaleY + linearY));
		}
		foreach(tk2dTiledSprite tiledSprite in tiledSpriteDims.Keys)
		{
			tiledSprite.dimensions = new Vector2(Mathf.RoundToInt(tiledSpriteDims[tiledSprite].x*scaleX + linearX),Mathf.RoundToInt(tiledSpriteDims[tiledSprite].y*scaleY + linearY));
		}
		foreach(BoxCollider boxCol in boxColDims.Keys)
		{
			// Only x and y change; the collider's depth keeps its starting value.
			boxCol.size = new Vector3(boxColDims[boxCol].x*scaleX + linearX,boxColDims[boxCol].y*scaleY + linearY,boxColDims[boxCol].z);
			// Centres are scaled too, so an offset collider keeps its place relative to its
			// resized size. The linear amounts widen the box about its centre.
			boxCol.center = new Vector3(boxColCenters[boxCol].x*scaleX,boxColCenters[boxCol].y*scaleY,boxColCenters[boxCol].z);
		}
		foreach(tk2dUIMask mask in maskSize.Keys)
		{
			mask.size = new Vector2(RoundToPixel(maskSize[mask].x*scaleX + linearX),RoundToPixel(maskSize[mask].y*scaleY + linearY));
		}
		foreach(tk2dTextMesh textMesh in wordWraps.Keys)
		{
			// Wrap width follows the horizontal factors only, and the cast truncates toward zero.
			textMesh.wordWrapWidth = (int)(wordWraps[textMesh]*scaleX + linearX);
		}
		foreach(tk2dUIScrollableArea scrollPanel in visibleLengths.Keys)
		{
			// Scroll areas follow the vertical factors only.
			scrollPanel.VisibleAreaLength = RoundToPixel(visibleLengths[scrollPanel]*scaleY + linearY);
		}
	}
	
	private float RoundToPixel(float p)
	{
		return TWMath.RoundToPixel(p);
	}
	
	[Serializable]
	public class FitRule
	{
		public FitType type;
		public Vector3 nativeMinMax;
		/// <summary>
		/// Defaults to 1 so a rule counts in full unless the factor is lowered.
		/// </summary>
		public float factor = 1F;
	}
	
	public enum FitType
	{
		XtoX,
		XtoY,
		YtoY,
		YtoX,
		XtoXLinear,
		YtoYLinear,
	};
}
