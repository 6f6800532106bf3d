/*
 * Builds the "belts" tk2d sprite collection. Each AnimationAndAngles entry pairs a file pattern
 * with a count of 90-degree rotations. For each entry, the rotations 0, 90 and so on up to the
 * count are added as center-anchored sprite groups. Build hooks dice each sprite into 64 by 64
 * units with extend padding. They also turn off mipmaps, use point filtering and cap the atlas at
 * 4096. No custom anchors are computed and no blank sprite is added.
 */
using System;
using UnityEngine;

public class BeltGenerator : tk2dDataDefinition
{
    public override void Define()
    {
        Settings.InputPath = "Sprites/belts/";
        Settings.OutputPath = "Collections/Belts/";
        Settings.PixelsPerMeter = 150F;
        CreateCollectionAndAnimation("belts", new AnimationAndAngles[] {
            new AnimationAndAngles("belt_straight_a_<a>", 2),
            new AnimationAndAngles("belt_straight_b_<a>", 2),
            new AnimationAndAngles("belt_straight_c_<a>_f", 2),
            new AnimationAndAngles("belt_straight_c_<a>_b", 2),
            new AnimationAndAngles("belt_corner_a_<a>", 4),
            new AnimationAndAngles("belt_corner_b_<a>", 4),
            new AnimationAndAngles("belt_corner_c_<a>_f", 4),
            new AnimationAndAngles("belt_corner_c_<a>_b", 4),
            new AnimationAndAngles("belt_junction_a_<a>", 4),
            new AnimationAndAngles("belt_junction_b_<a>_i", 4),
            new AnimationAndAngles("belt_junction_b_<a>_o", 4),
            new AnimationAndAngles("belt_junction_c_<a>_i", 4),
            new AnimationAndAngles("belt_junction_c_<a>_o", 4),
            new AnimationAndAngles("belt_junction_d_<a>_i", 4),
            new AnimationAndAngles("belt_junction_d_<a>_o", 4),
            new AnimationAndAngles("belt_junction_s_<a>", 4),
            new AnimationAndAngles("belt_crossroad_a_<a>", 1),
            new AnimationAndAngles("belt_crossroad_b_<a>_i", 1),
            new AnimationAndAngles("belt_crossroad_b_<a>_o", 1),
            new AnimationAndAngles("belt_crossroad_c_<a>_i", 1),
            new AnimationAndAngles("belt_crossroad_c_<a>_o", 1),
            new AnimationAndAngles("belt_crossroad_d_<a>_i", 1),
            new AnimationAndAngles("belt_crossroad_d_<a>_o", 1),
            new AnimationAndAngles("belt_crossroad_e_<a>_i", 1),
            new AnimationAndAngles("belt_crossroad_e_<a>_o", 1),
            new AnimationAndAngles("belt_crossroad_s_<a>", 1),
            new AnimationAndAngles("belt_scanner_a_<a>", 1),
            new AnimationAndAngles("belt_scanner_b_<a>", 1),
            new AnimationAndAngles("belt_scanner_c_<a>", 1)
        });
    }

    void CreateCollectionAndAnimation(string collectionName, AnimationAndAngles[] aList)
    {
        var col = SpriteCollection.Add(collectionName);

        // Unlike the machine generators, the dice size is fixed here rather than passed in.
        col.OnPreBuildSprite += (def) =>
        {
            def.dice = true;
            def.diceUnitX = 64;
            def.diceUnitY = 64;
            def.pad = tk2dSpriteCollectionDefinition.Pad.Extend;
        };

        col.OnPreBuildCollection += (c) =>
        {
            c.mipmapEnabled = false;
            c.maxTextureSize = 4096;
            c.filterMode = FilterMode.Point;
            c.diceTolerance = 15;
            c.diceColorSensitivity = 15;
            c.diceAlphaSensitivity = 60;
            c.removeDupsEarly = true;
        };

        // add each sprite.
        foreach (AnimationAndAngles anim in aList)
        {
            // A count of 1 adds only angle 0, 2 adds 0 and 90, and 4 adds 0 through 270.
            for (int i = 0; i < anim.angles; i++)
            {
                // "*.png" is appended directly, without an underscore, so a pattern suffix such as
                // "_f" stays before the wildcard. E.g. "belt_straight_c_<a>_f" with i=1 gives
                // "belt_straight_c_90_f*.png".
                Sprite.Add((anim.animation.Replace("<a>", (i * 90) + string.Empty)) + "*.png")
                    .Anchor("MiddleCenter");
            }
        }
    }

    /// <summary>
    /// Holds only the pattern and rotation count. Every belt sprite is centered, so no anchor data
    /// is needed.
    /// </summary>
    private class AnimationAndAngles
    {
        public int angles;
        public string animation;

        public AnimationAndAngles(string animation, int angles)
        {
            this.angles = angles;
            this.animation = animation;
        }
    }
}
