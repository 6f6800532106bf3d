/*
 * Builds the ioniser sprite collection and a blank.png sprite with a MiddleCenter anchor. Define
 * lists entries that each compute a pixel anchor per rotation by rotating the offset (-0.25, 0.25)
 * around the base (170, 190). CreateCollection attaches the dicing and texture callbacks. It then
 * adds a wildcard sprite pattern for every entry and listed angle, reading the anchor at angle /
 * 90.
 */
using System;

using UnityEngine;

public class IoniserGenerator : tk2dDataDefinition
{
    class AnimationAndAngles
    {
        public int[] angles;
        public string animation;
        public int[] anchorX;
        public int[] anchorY;
        public bool dice;
        /// <summary>
        /// Angles must be multiples of 90 from 0 to 270 to land in distinct slots of the
        /// four-element arrays; unlisted slots stay 0.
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
                anchorX[i / 90] = x + (int)((offsetX * Mathf.Cos(radian) + offsetY * Mathf.Sin(radian)) * 212f);
                // The cast truncates toward zero. Angle 0 gives X = 170 - 53 = 117, and Y = 190 +
                // (int)(37.5) = 227.
                anchorY[i / 90] = y + (int)((offsetY * Mathf.Cos(radian) - offsetX * Mathf.Sin(radian)) * 150f);
            }
        }
    }
    public override void Define()
    {
        string ioniserName = "ioniser";
        Settings.InputPath = "Sprites/machines/" + ioniserName + "/";
        Settings.OutputPath = "Collections/Machines/" + ioniserName + "/";

        Settings.PixelsPerMeter = 150;
        CreateCollection(ioniserName, new AnimationAndAngles[] {
                new AnimationAndAngles(ioniserName + "_a_<a>",        new int[] { 0,90,180,270}, 170, 190, -0.25f, 0.25f),
                new AnimationAndAngles(ioniserName + "_b_<a>",        new int[] { 0,90,180,270}, 170, 190, -0.25f, 0.25f),
                new AnimationAndAngles(ioniserName + "_c_<a>",        new int[] { 0,90,180,270}, 170, 190, -0.25f, 0.25f),
                new AnimationAndAngles(ioniserName + "_d_<a>",        new int[] { 0,90,180,270}, 170, 190, -0.25f, 0.25f),
                new AnimationAndAngles(ioniserName + "_e_<a>",        new int[] { 0}, 170, 190, -0.25f, 0.25f),
                new AnimationAndAngles(ioniserName + "_f_<a>",        new int[] { 0,90,180,270}, 170, 190, -0.25f, 0.25f),
        });
        Sprite.Add("blank.png").
                  Anchor("MiddleCenter");
    }

    /// <summary>
    /// This overload fixes the dicing unit at 64 by 64 pixels.
    /// </summary>
    private void CreateCollection(string collectionName, AnimationAndAngles[] aList)
    {
        CreateCollection(collectionName, aList, 64, 64);
    }

    private void CreateCollection(string collectionName, AnimationAndAngles[] aList, int diceX, int diceY)
    {
        var sColl = SpriteCollection.Add(collectionName);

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
                // Template ioniser_e_<a> lists only angle 0, so it adds the one pattern
                // ioniser_e_0_*.png anchored at (117, 227).
                Sprite.Add(aAndA.animation.Replace("<a>", i + string.Empty) + "_*.png").
                    Anchor("Custom", aAndA.anchorX[i / 90], aAndA.anchorY[i / 90]);
            }
        }


    }
}
