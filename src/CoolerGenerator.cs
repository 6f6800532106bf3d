/*
 * Declares the cooler sprite collection and a blank.png sprite anchored MiddleCenter. Each table
 * entry in Define turns one offset around a shared base point to get a pixel anchor for every
 * rotation it lists. CreateCollection reads those anchors back by angle / 90 when it adds each
 * angle's wildcard sprite pattern. It also registers build callbacks that dice every sprite and
 * set texture options for the whole collection.
 */
using System;

using UnityEngine;

public class CoolerGenerator : tk2dDataDefinition
{
    /// <summary>
    /// Holds a name template with an &lt;a&gt; marker for the angle, the rotations that exist for
    /// it, and one precomputed anchor per rotation slot.
    /// </summary>
    class AnimationAndAngles
    {
        public int[] angles;
        public string animation;
        public int[] anchorX;
        public int[] anchorY;
        public bool dice;
        public AnimationAndAngles(string animation, int[] angles, int x, int y, float offsetX, float offsetY)
        {
            this.angles = angles;
            this.animation = animation;
            anchorX = new int[4];
            anchorY = new int[4];

            // Each listed angle fills slot i / 90, so only multiples of 90 up to 270 fit the
            // four-element arrays.
            foreach (int i in angles)
            {
                float radian = (i / 180.0f) * Mathf.PI;
                // With base (250, 305) and offset (0, 0.5), angle 0 gives (250, 305 + 75) = (250,
                // 380). Angle 90 gives (250 + 106, 305) = (356, 305), because the half-unit offset
                // turns onto the X axis and is scaled by 212.
                anchorX[i / 90] = x + (int)((offsetX * Mathf.Cos(radian) + offsetY * Mathf.Sin(radian)) * 212f);
                anchorY[i / 90] = y + (int)((offsetY * Mathf.Cos(radian) - offsetX * Mathf.Sin(radian)) * 150f);
            }
        }
    }
    public override void Define()
    {

        Settings.InputPath = "Sprites/machines/cooler/";
        Settings.OutputPath = "Collections/Machines/cooler/";

        Settings.PixelsPerMeter = 150;
        CreateCollection("cooler", new AnimationAndAngles[] {
                new AnimationAndAngles("cooler_a_<a>",        new int[] { 0,90,180,270}, 250, 305, 0.0f, 0.5f),
                new AnimationAndAngles("cooler_b_<a>",        new int[] { 0,90,180,270}, 250, 305, 0.0f, 0.5f),
                new AnimationAndAngles("cooler_c_<a>",        new int[] { 0}, 250, 305, 0.0f, 0.5f),
                new AnimationAndAngles("cooler_d_<a>",        new int[] { 0}, 250, 305, 0.0f, 0.5f),
                new AnimationAndAngles("cooler_e_<a>",        new int[] { 0}, 250, 305, 0.0f, 0.5f),
                new AnimationAndAngles("cooler_f_<a>",        new int[] { 0, 90}, 250, 305, 0.0f, 0.5f),
                new AnimationAndAngles("cooler_g_<a>",        new int[] { 90, 180, 270 }, 250, 305, 0.0f, 0.5f),
                new AnimationAndAngles("cooler_h_<a>",        new int[] { 0,90,180,270}, 250, 305, 0.0f, 0.5f),
        });
        Sprite.Add("blank.png").
                  Anchor("MiddleCenter");
    }

    private void CreateCollection(string collectionName, AnimationAndAngles[] aList)
    {
        // The default overload uses 64 by 64 dicing units.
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
                Sprite.Add(aAndA.animation.Replace("<a>", i + string.Empty) + "_*.png").
                    Anchor("Custom", aAndA.anchorX[i / 90], aAndA.anchorY[i / 90]);
            }
        }


    }
}
