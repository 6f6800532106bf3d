/*
 * Declares the evaporator sprite collection and a blank.png sprite with a MiddleCenter anchor.
 * Define fills a table whose entries precompute a pixel anchor per rotation. Each anchor comes
 * from rotating the offset (-0.25, 0.25) around the base (170, 185). CreateCollection first hooks
 * callbacks for 64 by 64 dicing and collection texture options. It then walks the entries in
 * order, and each entry's angles in order, adding a wildcard sprite pattern per pair with the
 * anchor from slot angle / 90.
 */
using System;

using UnityEngine;

public class EvaporatorGenerator : tk2dDataDefinition
{
    /// <summary>
    /// Bundles a name template containing &lt;a&gt;, the rotations drawn for it, and four anchor
    /// slots indexed by angle / 90.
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

            // Each angle must be 0, 90, 180 or 270; 360 or more overruns the four-element arrays
            // and throws.
            foreach (int i in angles)
            {
                float radian = (i / 180.0f) * Mathf.PI;
                anchorX[i / 90] = x + (int)((offsetX * Mathf.Cos(radian) + offsetY * Mathf.Sin(radian)) * 212f);
                // The Y term is scaled by 150 and truncated. At angle 0: X = 170 - 53 = 117, and Y
                // = 185 + (int)(37.5) = 222.
                anchorY[i / 90] = y + (int)((offsetY * Mathf.Cos(radian) - offsetX * Mathf.Sin(radian)) * 150f);
            }
        }
    }
    public override void Define()
    {
        string evaporatorName = "evaporator";
        Settings.InputPath = "Sprites/machines/" + evaporatorName + "/";
        Settings.OutputPath = "Collections/Machines/" + evaporatorName + "/";

        Settings.PixelsPerMeter = 150;
        CreateCollection(evaporatorName, new AnimationAndAngles[] {
                new AnimationAndAngles(evaporatorName + "_a_<a>",        new int[] { 0,90,180,270}, 170, 185, -0.25f, 0.25f),
                new AnimationAndAngles(evaporatorName + "_b_<a>",        new int[] { 0,90,180,270}, 170, 185, -0.25f, 0.25f),
                new AnimationAndAngles(evaporatorName + "_c_<a>",        new int[] { 0,90,180,270}, 170, 185, -0.25f, 0.25f),
                new AnimationAndAngles(evaporatorName + "_d_<a>",        new int[] { 0}, 170, 185, -0.25f, 0.25f),
                new AnimationAndAngles(evaporatorName + "_e_<a>",        new int[] { 0}, 170, 185, -0.25f, 0.25f),
                new AnimationAndAngles(evaporatorName + "_f_<a>",        new int[] { 0}, 170, 185, -0.25f, 0.25f),
                new AnimationAndAngles(evaporatorName + "_g_<a>",        new int[] { 0,90,180,270}, 170, 185, -0.25f, 0.25f),
                new AnimationAndAngles(evaporatorName + "_h_<a>",        new int[] { 0,270}, 170, 185, -0.25f, 0.25f),
                new AnimationAndAngles(evaporatorName + "_i_<a>",        new int[] { 0}, 170, 185, -0.25f, 0.25f),
                new AnimationAndAngles(evaporatorName + "_j_<a>",        new int[] { 0,90,180,270}, 170, 185, -0.25f, 0.25f),
                new AnimationAndAngles(evaporatorName + "_k_<a>",        new int[] { 270}, 170, 185, -0.25f, 0.25f),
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
                // Patterns are added in table order, and within each entry in the order its angles
                // are listed.
                Sprite.Add(aAndA.animation.Replace("<a>", i + string.Empty) + "_*.png").
                    Anchor("Custom", aAndA.anchorX[i / 90], aAndA.anchorY[i / 90]);
            }
        }


    }
}
