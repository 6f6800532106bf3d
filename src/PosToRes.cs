/*
 * Moves this object, or every descendant when recursive is set, to a position fitted to the screen
 * size. Awake records the starting local positions and calls Fit, which sums matching rules into
 * two ratios and two offsets. Pos then rebuilds each position from its recorded start.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PosToRes : BigPharmaBase 
{
	public bool recursive;
	public bool preservePixels;
	public PosRule[] rules;
	
	private Vector3 startingPosition;
	
	private Dictionary<Transform,Vector3> startingPositions;
	
    private void Awake()
	{
		if(recursive)
		{
			startingPositions = new Dictionary<Transform, Vector3>();
			// The result includes this transform itself, which is skipped so only descendants
			// move.
			Transform[] children = GetComponentsInChildren<Transform>();
			foreach(Transform child in children)
			{
				if(child != transform)
				{
					startingPositions[child] = child.transform.localPosition;
				}
			}
		}
		else
		{
			startingPosition = transform.localPosition;
		}
		Fit();
	}
	
	private void Fit()
	{
		float scaleX = 1F;
		float scaleY = 1F;
		float linearX = 0F;
		float linearY = 0F;
		
		float screenWidth = backbone.screenWidth;
		float screenHeight = backbone.screenHeight;
		
		foreach(PosRule rule in rules)
		{
			if(rule.type == PosType.XtoX && screenWidth >= rule.nativeMinMax.y && screenWidth <= rule.nativeMinMax.z)
			{
				scaleX += ((screenWidth/rule.nativeMinMax.x)-1F)*rule.factor;
				continue;
			}
			if(rule.type == PosType.XtoY && screenHeight >= rule.nativeMinMax.y && screenHeight <= rule.nativeMinMax.z)
			{
				scaleX += ((screenHeight/rule.nativeMinMax.x)-1F)*rule.factor;
				continue;
			}
			if(rule.type == PosType.YtoY && screenHeight >= rule.nativeMinMax.y && screenHeight <= rule.nativeMinMax.z)
			{
				scaleY += ((screenHeight/rule.nativeMinMax.x)-1F)*rule.factor;
				continue;
			}
			if(rule.type == PosType.YtoX && screenWidth >= rule.nativeMinMax.y && screenWidth <= rule.nativeMinMax.z)
			{
				scaleY += ((screenWidth/rule.nativeMinMax.x)-1F)*rule.factor;
				continue;
			}
			if(rule.type == PosType.XtoXLinear && screenWidth >= rule.nativeMinMax.y && screenWidth <= rule.nativeMinMax.z)
			{
				// Linear rules here add (screen - x) * factor, e.g. (2000 - 1920) * 0.5 = 40.
				linearX += (screenWidth-rule.nativeMinMax.x)*rule.factor;
				continue;
			}
			if(rule.type == PosType.YtoYLinear && screenHeight >= rule.nativeMinMax.y && screenHeight <= rule.nativeMinMax.z)
			{
				linearY += (screenHeight-rule.nativeMinMax.x)*rule.factor;
				continue;
			}
		}
		
		Pos(scaleX,scaleY,linearX,linearY);
	}
	
	private void Pos(float scaleX, float scaleY, float linearX, float linearY)
	{
		if(recursive)
		{
			foreach(Transform child in startingPositions.Keys)
			{
				if(child != transform)
				{
					// Linear amounts are divided by 100 before being added, so an offset of 40
					// moves the position by 0.4; z keeps its starting value.
					child.localPosition = new Vector3(RoundToPixel(startingPositions[child].x*scaleX+linearX/100F),RoundToPixel(startingPositions[child].y*scaleY + linearY/100F),startingPositions[child].z);
				}
			}
		}
		else
		{
			transform.localPosition = new Vector3(RoundToPixel(startingPosition.x*scaleX+linearX/100F),RoundToPixel(startingPosition.y*scaleY + linearY/100F),startingPosition.z);
		}
	}
	
	private float RoundToPixel(float p)
	{
		// With preservePixels the value is rounded away from zero to two decimals: 1.234 becomes
		// 1.24 and -1.234 becomes -1.24.
		if(!preservePixels)
		{
			return TWMath.RoundToPixel(p);
		}
		if(p < 0F)
		{
			return Mathf.Floor(p*100F)/100F;
		}
		return Mathf.Ceil(p*100F)/100F;
	}
	
	[Serializable]
	public class PosRule
	{
		public PosType type;
		public Vector3 nativeMinMax;
		/// <summary>
		/// Has no initializer, so it starts at 0 and a rule adds nothing until a factor is set.
		/// </summary>
		public float factor;
	}
	
	public enum PosType
	{
		XtoX,
		XtoY,
		YtoY,
		YtoX,
		XtoXLinear,
		YtoYLinear,
	};
}
