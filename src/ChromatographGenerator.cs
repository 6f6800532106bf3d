/*
 * Builds the chromatograph sprite collection and a centred blank.png sprite. Define sets the input
 * and output folders and the scale, then hands CreateCollection a table of entries. Each entry has
 * already computed one custom anchor per rotation by turning a fixed offset around a base point.
 * CreateCollection hooks callbacks that turn on 64 by 64 dicing per sprite and set collection-wide
 * texture options, then adds one wildcard sprite pattern per entry and listed angle.
 */
using System;

using UnityEngine;

public class ChromatographGenerator : tk2dDataDefinition
{
    class AnimationAndAngles
    {
        public int[] angles;
        public string animation;
        public int[] anchorX;
        public int[] anchorY;
        public bool dice;
        /// <summary>
        /// Angles must be multiples of 90 from 0 to 270, because i / 90 picks one of four anchor
        /// slots; 360 would throw IndexOutOfRangeException. Slots for unlisted angles stay 0 and
        /// are never read.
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
                // Rotates the offset by the angle, scales it by 212 in X and 150 in Y, and the
                // cast truncates toward zero. At angle 0 with base (230, 190) and offset (-0.5,
                // 0.5): X = 230 - 106 = 124, Y = 190 + 75 = 265.
                anchorX[i / 90] = x + (int)((offsetX * Mathf.Cos(radian) + offsetY * Mathf.Sin(radian)) * 212f);
                anchorY[i / 90] = y + (int)((offsetY * Mathf.Cos(radian) - offsetX * Mathf.Sin(radian)) * 150f);
            }
        }
    }
    public override void Define()
    {
        string chromatographName = "chromatograph";
        Settings.InputPath = "Sprites/machines/" + chromatographName + "/";
        Settings.OutputPath = "Collections/Machines/" + chromatographName + "/";

        Settings.PixelsPerMeter = 150;
        CreateCollection(chromatographName, new AnimationAndAngles[] {
                new AnimationAndAngles(chromatographName + "_a_<a>",        new int[] { 0,90,180,270}, 230, 190, -0.5f, 0.5f),
                new AnimationAndAngles(chromatographName + "_b_<a>",        new int[] { 0,90,180,270}, 230, 190, -0.5f, 0.5f),
                new AnimationAndAngles(chromatographName + "_c_<a>",        new int[] { 0,90,180,270}, 230, 190, -0.5f, 0.5f),
                new AnimationAndAngles(chromatographName + "_d_<a>",        new int[] { 0,270}, 230, 190, -0.5f, 0.5f),
                new AnimationAndAngles(chromatographName + "_e_<a>",        new int[] { 0,90,180,270}, 230, 190, -0.5f, 0.5f),
                new AnimationAndAngles(chromatographName + "_f_<a>",        new int[] { 0,90,180}, 230, 190, -0.5f, 0.5f),
                new AnimationAndAngles(chromatographName + "_g_<a>",        new int[] { 0}, 230, 190, -0.5f, 0.5f),
                new AnimationAndAngles(chromatographName + "_h_<a>",        new int[] { 0,90,180,270}, 230, 190, -0.5f, 0.5f),
                new AnimationAndAngles(chromatographName + "_i_<a>",        new int[] { 0, 90, 180, 270 }, 230, 190, -0.5f, 0.5f),
        });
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

        // diceX and diceY are captured by this lambda, so sprites built for this collection use
        // the values passed to this call.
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
                // The template chromatograph_a_<a> at angle 90 gives the pattern
                // chromatograph_a_90_*.png, which is anchored from slot 1.
                Sprite.Add(aAndA.animation.Replace("<a>", i + string.Empty) + "_*.png").
                    Anchor("Custom", aAndA.anchorX[i / 90], aAndA.anchorY[i / 90]);
            }
        }


    }
}
