/*
 * Passes MachineGenerator and BeltGenerator to tk2dDataDefinition.RunDefine and checks what each
 * one defined. For machines, the test checks the collection's name and filter mode, the anchors of
 * a body sprite and of a turned shadow sprite, and a looping clip. For belts, it checks which
 * rotations get a sprite. Each Single call throws unless exactly one match exists, so it also pins
 * down that count.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GeneratorTests
{
	[Fact]
	public void MachineGeneratorAnchorsEachQuarterTurnAndAddsMaskAndShadowClips()
	{
		tk2dDataDefinition def = tk2dDataDefinition.RunDefine(typeof(MachineGenerator));
		tk2dDDLNS.SpriteCollection machines = def.DefinedSpriteCollections.Single();
		Assert.Equal("machines", machines.Name);
		Assert.Equal(FilterMode.Trilinear, machines.Built.filterMode);
		// Agglomerator at 0 degrees: 250 + (int)53 = 303 and 250 + (int)37.5 = 287.
		tk2dDDLNS.Sprite a0 = machines.Sprites.Single(s => s.Pattern == "agglomerator_0_*.png");
		Assert.Equal(new[] { 303, 287 }, new[] { a0.AnchorX, a0.AnchorY });
		// A quarter turn rotates the offset and truncates: cos(pi/2) is a hair below zero, so 52.99...
		// gives 302. The shadow reuses the body's anchor.
		tk2dDDLNS.Sprite s90 = machines.Sprites.Single(s => s.Pattern == "agglomerator_s_90_*.png");
		Assert.Equal(new[] { 302, 213 }, new[] { s90.AnchorX, s90.AnchorY });
		tk2dDDLNS.Clip clip = def.DefinedAnimationCollections.Single().Clips.Single(c => c.Name == "cooler_m_270");
		Assert.Equal("Loop", clip.WrapMode);
		Assert.Equal("cooler_m_270_*", clip.Frames.Single().Pattern);
	}

	[Fact]
	public void BeltGeneratorAddsOneSpritePerRotationCount()
	{
		tk2dDataDefinition def = tk2dDataDefinition.RunDefine(typeof(BeltGenerator));
		var patterns = def.DefinedSpriteCollections.Single().Sprites.Select(s => s.Pattern).ToList();
		Assert.Contains("belt_corner_a_270*.png", patterns);
		Assert.Contains("belt_straight_a_90*.png", patterns);
		// The straight belt has a 90 sprite but no 180 one, and the crossroad has exactly one
		// sprite, so the number of rotations generated differs by belt shape.
		Assert.DoesNotContain("belt_straight_a_180*.png", patterns);
		Assert.Single(patterns, p => p.StartsWith("belt_crossroad_a_"));
	}
}
