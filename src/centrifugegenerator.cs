/*
 * Builds the centrifuge tk2d sprite collection. Each AnimationAndAngles entry gives a file pattern
 * with an "<a>" angle slot and the angles it exists at. Its constructor turns a shared base point
 * and offset into a per-angle custom anchor. CreateCollection registers hooks that dice each
 * sprite into 64 by 64 units and set the atlas options. It then adds one sprite group per entry
 * and listed angle, and a centered blank sprite is added last.
 */
using System;
using UnityEngine;

public class CentrifugeGenerator : tk2dDataDefinition
{
    public override void Define()
    {
        Settings.InputPath = "Sprites/machines/centrifuge/";
        Settings.OutputPath = "Collections/Machines/centrifuge/";
        Settings.PixelsPerMeter = 150F;
        // All entries share the base (265, 250) and offsets (0.25, 0.75). Some list only 0, or 0
        // and 90, so only those angle variants are added.
        CreateCollection("centrifuge", new AnimationAndAngles[] {
            new AnimationAndAngles("centrifuge_a_<a>", new int[] { 0, 90, 180, 270 }, 265, 250, 0.25F, 0.75F),
            new AnimationAndAngles("centrifuge_b_<a>", new int[] { 0, 90, 180, 270 }, 265, 250, 0.25F, 0.75F),
            new AnimationAndAngles("centrifuge_c_<a>", new int[] { 0, 90, 180, 270 }, 265, 250, 0.25F, 0.75F),
            new AnimationAndAngles("centrifuge_d_<a>", new int[] { 0, 90, 180, 270 }, 265, 250, 0.25F, 0.75F),
            new AnimationAndAngles("centrifuge_e_<a>", new int[] { 0 }, 265, 250, 0.25F, 0.75F),
            new AnimationAndAngles("centrifuge_f_<a>", new int[] { 0, 90 }, 265, 250, 0.25F, 0.75F),
            new AnimationAndAngles("centrifuge_g_<a>", new int[] { 0, 90 }, 265, 250, 0.25F, 0.75F),
            new AnimationAndAngles("centrifuge_h_<a>", new int[] { 0 }, 265, 250, 0.25F, 0.75F),
            new AnimationAndAngles("centrifuge_i_<a>", new int[] { 0 }, 265, 250, 0.25F, 0.75F),
            new AnimationAndAngles("centrifuge_j_<a>", new int[] { 0, 90, 180, 270 }, 265, 250, 0.25F, 0.75F)
        });
        Sprite.Add("blank.png").Anchor("MiddleCenter");
    }

    void CreateCollection(string collectionName, AnimationAndAngles[] aList)
    {
        // The default overload passes 64 by 64 dice units.
        CreateCollection(collectionName, aList, 64, 64);
    }

    void CreateCollection(string collectionName, AnimationAndAngles[] aList, int diceX, int diceY)
    {
        var col = SpriteCollection.Add(collectionName);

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
                // angle / 90 indexes the four-slot anchor arrays, so only 0, 90, 180 and 270 are
                // valid here.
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
        /// Rotates (offsetX, offsetY) by the angle, scales by 212 and 150, truncates to int, and
        /// adds the base. E.g. angle 0 gives 265+(int)53=318 and 250+(int)112.5=362. Slots for
        /// angles the entry lacks stay 0 and are never read.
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
