/*
 * Sets up the incinerator sprite collection and a blank.png sprite anchored MiddleCenter. Define
 * gives every entry all four rotations and a zero offset around the base (150, 230).
 * CreateCollection hooks callbacks for per-sprite dicing and collection-wide texture settings. It
 * then adds one wildcard sprite pattern per entry and angle, with the custom anchor stored for
 * that angle.
 */
using System;

using UnityEngine;

public class IncineratorGenerator : tk2dDataDefinition
{
    class AnimationAndAngles
    {
        public int[] angles;
        public string animation;
        public int[] anchorX;
        public int[] anchorY;
        public bool dice;
        /// <summary>
        /// angle / 90 selects the anchor slot, so only 0, 90, 180 and 270 map one-to-one onto the
        /// four-element arrays.
        /// </summary>
        public AnimationAndAngles(string animation, int[] angles, int x, int y, float offsetX, float offsetY)
        {
            this.angles = angles;
            this.animation = animation;
            anchorX = new int[4];
            anchorY = new int[4];

            foreach (int i in angles)
            {
                float radian = (i / 180.0f) * Mathf.PI;
                // With offsets (0, 0), both rotated terms are zero at every angle, so all four
                // slots hold (150, 230).
                anchorX[i / 90] = x + (int)((offsetX * Mathf.Cos(radian) + offsetY * Mathf.Sin(radian)) * 212f);
                anchorY[i / 90] = y + (int)((offsetY * Mathf.Cos(radian) - offsetX * Mathf.Sin(radian)) * 150f);
            }
        }
    }
    public override void Define()
    {

        Settings.InputPath = "Sprites/machines/incinerator/";
        Settings.OutputPath = "Collections/Machines/incinerator/";

        Settings.PixelsPerMeter = 150;
        CreateCollection("incinerator", new AnimationAndAngles[] {
                new AnimationAndAngles("incinerator_a_<a>",        new int[] { 0,90,180,270}, 150, 230, 0.0f, 0f),
                new AnimationAndAngles("incinerator_b_<a>",        new int[] { 0,90,180,270}, 150, 230, 0.0f, 0f),
                new AnimationAndAngles("incinerator_c_<a>",        new int[] { 0,90,180,270}, 150, 230, 0.0f, 0f),
                new AnimationAndAngles("incinerator_d_<a>",        new int[] { 0,90,180,270}, 150, 230, 0.0f, 0f),
                new AnimationAndAngles("incinerator_e_<a>",        new int[] { 0,90,180,270}, 150, 230, 0.0f, 0f),
                new AnimationAndAngles("incinerator_f_<a>",        new int[] { 0,90,180,270}, 150, 230, 0.0f, 0f) });
        Sprite.Add("blank.png").
                  Anchor("MiddleCenter");
    }

    private void CreateCollection(string collectionName, AnimationAndAngles[] aList)
    {
        CreateCollection(collectionName, aList, 64, 64);
    }

    private void CreateCollection(string collectionName, AnimationAndAngles[] aList, int diceX, int diceY)
    {
        var sColl = SpriteCollection.Add(collectionName);

        // Each sprite is marked for dicing, using the unit size captured from this call, and gets
        // Extend padding.
        sColl.OnPreBuildSprite += (def) =>
        {
            def.dice = true;
            def.diceUnitX = diceX;
            def.diceUnitY = diceY;
            def.pad = tk2dSpriteCollectionDefinition.Pad.Extend;
            return;
        };
        sColl.OnPreBuildCollection += (c) =>
        {
            c.maxTextureSize = 4096;
            c.filterMode = FilterMode.Trilinear;
            c.diceTolerance = 15;
            c.diceColorSensitivity = 15;
            c.diceAlphaSensitivity = 60;
            c.removeDupsEarly = true;
            return;
        };

        foreach (AnimationAndAngles aAndA in aList)
        {
            foreach (int i in aAndA.angles)
            {
                // For example, incinerator_f_<a> at angle 180 becomes the pattern
                // incinerator_f_180_*.png, anchored from slot 2.
                Sprite.Add(aAndA.animation.Replace("<a>", i + string.Empty) + "_*.png").
                    Anchor("Custom", aAndA.anchorX[i / 90], aAndA.anchorY[i / 90]);
            }
        }


    }
}
