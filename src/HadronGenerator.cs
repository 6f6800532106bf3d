/*
 * Defines the hadron sprite collection and a blank.png sprite anchored MiddleCenter. Define builds
 * entries that each derive per-rotation pixel anchors by turning the offset (0, 1) around the base
 * (330, 290). CreateCollection registers callbacks that dice each sprite and set texture options
 * for the whole collection. It then adds one wildcard sprite pattern for every entry and angle,
 * anchored from that angle's slot.
 */
using System;

using UnityEngine;

public class HadronGenerator : tk2dDataDefinition
{
    class AnimationAndAngles
    {
        public int[] angles;
        public string animation;
        public int[] anchorX;
        public int[] anchorY;
        public bool dice;
        /// <summary>
        /// Anchor slots are chosen by angle / 90, so angles must be multiples of 90 from 0 to 270;
        /// slots for unlisted angles stay 0 and are never read.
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
                // The full-unit offset swings 212 pixels in X and 150 in Y. Angle 0 gives (330,
                // 440), angle 90 gives (542, 290), and angle 270 gives (118, 290).
                anchorX[i / 90] = x + (int)((offsetX * Mathf.Cos(radian) + offsetY * Mathf.Sin(radian)) * 212f);
                anchorY[i / 90] = y + (int)((offsetY * Mathf.Cos(radian) - offsetX * Mathf.Sin(radian)) * 150f);
            }
        }
    }
    public override void Define()
    {
        string hadronName = "hadron";
        Settings.InputPath = "Sprites/machines/" + hadronName + "/";
        Settings.OutputPath = "Collections/Machines/" + hadronName + "/";

        Settings.PixelsPerMeter = 150;
        CreateCollection(hadronName, new AnimationAndAngles[] {
                new AnimationAndAngles(hadronName + "_a_<a>",        new int[] { 0,90,180,270}, 330, 290, 0.0f, 1f),
                new AnimationAndAngles(hadronName + "_b_<a>",        new int[] { 0,90,180,270}, 330, 290, 0.0f, 1f),
                new AnimationAndAngles(hadronName + "_c_<a>",        new int[] { 0,90,180,270}, 330, 290, 0.0f, 1f),
                new AnimationAndAngles(hadronName + "_d_<a>",        new int[] { 0,90,180,270}, 330, 290, 0.0f, 1f),
                new AnimationAndAngles(hadronName + "_e_<a>",        new int[] { 0,90,180,270}, 330, 290, 0.0f, 1f),
                new AnimationAndAngles(hadronName + "_f_<a>",        new int[] { 0,90,180,270}, 330, 290, 0.0f, 1f),
                new AnimationAndAngles(hadronName + "_g_<a>",        new int[] { 0}, 330, 290, 0.0f, 1f),
                new AnimationAndAngles(hadronName + "_h_<a>",        new int[] { 0,90,180,270}, 330, 290, 0.0f, 1f),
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

        // The lambda captures diceX and diceY, which CreateCollection(string,
        // AnimationAndAngles[]) sets to 64.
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
