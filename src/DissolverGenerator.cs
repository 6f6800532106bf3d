/*
 * Produces the dissolver sprite collection and a centred blank.png sprite. Every table entry in
 * Define shares the base (160, 190) and offset (-0.25, 0.25). Each entry turns that offset by each
 * of its listed angles to get per-rotation pixel anchors. CreateCollection attaches per-sprite
 * dicing and collection-wide texture settings, then adds one wildcard sprite pattern per entry and
 * angle, anchored from the slot for that angle.
 */
using System;

using UnityEngine;

public class DissolverGenerator : tk2dDataDefinition
{
    class AnimationAndAngles
    {
        public int[] angles;
        public string animation;
        public int[] anchorX;
        public int[] anchorY;
        public bool dice;
        /// <summary>
        /// Only slots for listed angles are written; the others stay 0 and are never read by
        /// CreateCollection.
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
                // At angle 0: X = 160 + (int)(-0.25 * 212) = 160 - 53 = 107, and Y = 190 +
                // (int)(37.5) = 227. The cast truncates 37.5 toward zero.
                anchorY[i / 90] = y + (int)((offsetY * Mathf.Cos(radian) - offsetX * Mathf.Sin(radian)) * 150f);
            }
        }
    }
    public override void Define()
    {
        string dissolverName = "dissolver";
        Settings.InputPath = "Sprites/machines/" + dissolverName + "/";
        Settings.OutputPath = "Collections/Machines/" + dissolverName + "/";

        Settings.PixelsPerMeter = 150;
        CreateCollection(dissolverName, new AnimationAndAngles[] {
                new AnimationAndAngles(dissolverName + "_a_<a>",        new int[] { 0,90,180,270}, 160, 190, -0.25f, 0.25f),
                new AnimationAndAngles(dissolverName + "_b_<a>",        new int[] { 0,90,180,270}, 160, 190, -0.25f, 0.25f),
                new AnimationAndAngles(dissolverName + "_c_<a>",        new int[] { 0}, 160, 190, -0.25f, 0.25f),
                new AnimationAndAngles(dissolverName + "_d_<a>",        new int[] { 0,90,180,270}, 160, 190, -0.25f, 0.25f),
                new AnimationAndAngles(dissolverName + "_e_<a>",        new int[] { 0,90,180,270}, 160, 190, -0.25f, 0.25f),
        });
        // blank.png is added after CreateCollection returns and uses a fixed MiddleCenter anchor,
        // not a computed one.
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
                // Replace swaps <a> for the angle's digits, so dissolver_c_<a> at angle 0 becomes
                // the pattern dissolver_c_0_*.png.
                Sprite.Add(aAndA.animation.Replace("<a>", i + string.Empty) + "_*.png").
                    Anchor("Custom", aAndA.anchorX[i / 90], aAndA.anchorY[i / 90]);
            }
        }


    }
}
