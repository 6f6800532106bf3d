/*
 * Builds the agglomerator tk2d sprite collection. Each AnimationAndAngles entry holds a file
 * pattern with an "<a>" slot and the angles it exists at. Its constructor computes a custom anchor
 * for each of those angles. CreateCollection registers build hooks that dice each sprite and set
 * atlas options, then adds one sprite group per entry and angle. Define adds a centered blank
 * sprite last.
 */
using System;
using UnityEngine;

public class AgglomeratorGenerator : tk2dDataDefinition
{
    public override void Define()
    {
        Settings.InputPath = "Sprites/machines/agglomerator/";
        Settings.OutputPath = "Collections/Machines/agglomerator/";
        Settings.PixelsPerMeter = 150F;
        CreateCollection("agglomerator", new AnimationAndAngles[] {
            new AnimationAndAngles("agglomerator_a_<a>", new int[] { 0, 90, 180, 270 }, 160, 190, 0.25F, 0.25F),
            new AnimationAndAngles("agglomerator_b_<a>", new int[] { 0, 90, 180, 270 }, 160, 190, 0.25F, 0.25F),
            new AnimationAndAngles("agglomerator_c_<a>", new int[] { 0, 90, 180, 270 }, 160, 190, 0.25F, 0.25F),
            new AnimationAndAngles("agglomerator_d_<a>", new int[] { 0, 90, 180 }, 160, 190, 0.25F, 0.25F),
            new AnimationAndAngles("agglomerator_e_<a>", new int[] { 0, 90, 180, 270 }, 160, 190, 0.25F, 0.25F),
            new AnimationAndAngles("agglomerator_f_<a>", new int[] { 0, 90, 180, 270 }, 160, 190, 0.25F, 0.25F)
        });
        Sprite.Add("blank.png").Anchor("MiddleCenter");
    }

    /// <summary>
    /// The two-argument overload dices into 64 by 64 units.
    /// </summary>
    void CreateCollection(string collectionName, AnimationAndAngles[] aList)
    {
        CreateCollection(collectionName, aList, 64, 64);
    }

    void CreateCollection(string collectionName, AnimationAndAngles[] aList, int diceX, int diceY)
    {
        var col = SpriteCollection.Add(collectionName);

        // The diceX and diceY captured here are applied to each sprite when the collection is
        // built.
        col.OnPreBuildSprite += (def) =>
        {
            def.dice = true;
            def.diceUnitX = diceX;
            def.diceUnitY = diceY;
            def.pad = tk2dSpriteCollectionDefinition.Pad.Extend;
        };

        col.OnPreBuildCollection += (c) =>
        {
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
            foreach (int angle in anim.angles)
            {
                // "<a>" is replaced by the angle, e.g. "agglomerator_a_90_*.png". angle / 90 picks
                // the anchor slot, so angles must be 0, 90, 180 or 270.
                Sprite.Add((anim.animation.Replace("<a>", angle + string.Empty)) + "_*.png")
                    .Anchor("Custom", anim.anchorX[angle / 90], anim.anchorY[angle / 90]);
            }
        }
    }

    private class AnimationAndAngles
    {
        public int[] angles;
        public string animation;
        public int[] anchorX, anchorY;
        public bool dice;

        /// <summary>
        /// Each anchor is the base (x, y) plus the offsets rotated by the angle, scaled by 212
        /// horizontally and 150 vertically, then truncated to int. E.g. angle 0, x 160, y 190 and
        /// both offsets 0.25 give 160+53=213 and 190+(int)37.5=227. Slots for angles not listed
        /// stay 0 and are not read, since the sprite loop uses the same angles.
        /// </summary>
        public AnimationAndAngles(string animation, int[] angles, int x, int y, float offsetX, float offsetY)
        {
            this.angles = angles;
            this.animation = animation;
            anchorX = new int[4];
            anchorY = new int[4];
            foreach (int k in angles)
            {
                float rads = k / 180F * Mathf.PI;
                anchorX[k / 90] = x + (int)((offsetX * Mathf.Cos(rads) + offsetY * Mathf.Sin(rads)) * 212F);
                anchorY[k / 90] = y + (int)((offsetY * Mathf.Cos(rads) - offsetX * Mathf.Sin(rads)) * 150F);
            }
        }
    }
}
