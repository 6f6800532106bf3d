/*
 * Builds the autoclave tk2d sprite collection from sprite files named after the name variable.
 * Each entry lists only the angles whose files exist, e.g. "_i" at 180 and 270 and "_j" at 270
 * alone. Its constructor computes a custom anchor for each such angle. CreateCollection registers
 * hooks that dice each sprite and set atlas options, then adds one sprite group per entry and
 * angle. A centered blank sprite is added last.
 */
using System;
using UnityEngine;

public class AutoclaveGenerator : tk2dDataDefinition
{
    public override void Define()
    {
        // The input path, output path, collection name and every file pattern are built from this
        // one string.
        string name = "autoclave";
        Settings.InputPath = "Sprites/machines/" + name + "/";
        Settings.OutputPath = "Collections/Machines/" + name + "/";
        Settings.PixelsPerMeter = 150F;
        CreateCollection(name, new AnimationAndAngles[] {
            new AnimationAndAngles(name + "_a_<a>", new int[] { 0, 90, 180, 270 }, 230, 210, 0F, 0.5F),
            new AnimationAndAngles(name + "_b_<a>", new int[] { 0, 90, 180, 270 }, 230, 210, 0F, 0.5F),
            new AnimationAndAngles(name + "_c_<a>", new int[] { 0, 90 }, 230, 210, 0F, 0.5F),
            new AnimationAndAngles(name + "_d_<a>", new int[] { 0 }, 230, 210, 0F, 0.5F),
            new AnimationAndAngles(name + "_e_<a>", new int[] { 0 }, 230, 210, 0F, 0.5F),
            new AnimationAndAngles(name + "_f_<a>", new int[] { 0 }, 230, 210, 0F, 0.5F),
            new AnimationAndAngles(name + "_g_<a>", new int[] { 0 }, 230, 210, 0F, 0.5F),
            new AnimationAndAngles(name + "_h_<a>", new int[] { 0, 90 }, 230, 210, 0F, 0.5F),
            new AnimationAndAngles(name + "_i_<a>", new int[] { 180, 270 }, 230, 210, 0F, 0.5F),
            new AnimationAndAngles(name + "_j_<a>", new int[] { 270 }, 230, 210, 0F, 0.5F),
            new AnimationAndAngles(name + "_k_<a>", new int[] { 0, 90, 180, 270 }, 230, 210, 0F, 0.5F)
        });
        Sprite.Add("blank.png").Anchor("MiddleCenter");
    }

    void CreateCollection(string collectionName, AnimationAndAngles[] aList)
    {
        // The two-argument overload dices into 64 by 64 units.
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
            // These dice settings differ from the other machine collections shown: tolerance is 30
            // instead of 15 and alpha sensitivity is 3 instead of 60.
            c.diceTolerance = 30;
            c.diceColorSensitivity = 15;
            c.diceAlphaSensitivity = 3;
            c.removeDupsEarly = true;
        };

        // add each sprite.
        foreach (AnimationAndAngles anim in aList)
        {
            foreach (int angle in anim.angles)
            {
                // E.g. "autoclave_i_<a>" at 180 becomes "autoclave_i_180_*.png", anchored at slot
                // 180 / 90 = 2.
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
        /// The offsets are rotated by the angle and scaled by 212 and 150, then truncated. With x
        /// 230, y 210 and offsets (0, 0.5), angle 0 gives (230, 210+75=285). Angle 90 gives
        /// (230+106=336, 210), because the cosine term there is only a tiny residue that truncates
        /// to 0.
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
