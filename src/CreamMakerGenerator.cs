/*
 * Sets up the cream_maker sprite collection, plus a blank.png sprite with a MiddleCenter anchor.
 * Define sets the paths and scale and builds a table of AnimationAndAngles. Each entry's
 * constructor derives a custom anchor for every listed rotation from the base (225, 250) and
 * offset (0, 0.5). CreateCollection then adds a sprite pattern per entry and angle with the
 * matching anchor, after attaching callbacks for dicing and collection texture settings.
 */
using System;

using UnityEngine;

public class CreamMakerGenerator : tk2dDataDefinition
{
    class AnimationAndAngles
    {
        public int[] angles;
        public string animation;
        public int[] anchorX;
        public int[] anchorY;
        public bool dice;
        /// <summary>
        /// Angles index the anchor arrays as angle / 90. Any angle other than 0, 90, 180 or 270
        /// either shares a slot with another angle or overruns the four-element arrays.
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
                // The cast truncates toward zero. Angle 0 gives (225, 250 + 75) = (225, 325). At
                // angle 180 the offset flips, giving (225, 250 - 75) = (225, 175).
                anchorX[i / 90] = x + (int)((offsetX * Mathf.Cos(radian) + offsetY * Mathf.Sin(radian)) * 212f);
                anchorY[i / 90] = y + (int)((offsetY * Mathf.Cos(radian) - offsetX * Mathf.Sin(radian)) * 150f);
            }
        }
    }
    public override void Define()
    {

        Settings.InputPath = "Sprites/machines/cream_maker/";
        Settings.OutputPath = "Collections/Machines/cream_maker/";

        Settings.PixelsPerMeter = 150;
        CreateCollection("cream_maker", new AnimationAndAngles[] {
                new AnimationAndAngles("cream_maker_a_<a>",        new int[] { 0,90,180,270}, 225, 250, 0.0f, 0.5f),
                new AnimationAndAngles("cream_maker_b_<a>",        new int[] { 0,90,180,270}, 225, 250, 0.0f, 0.5f),
                new AnimationAndAngles("cream_maker_c_<a>",        new int[] { 0}, 225, 250, 0.0f, 0.5f),
                new AnimationAndAngles("cream_maker_d_<a>",        new int[] { 0}, 225, 250, 0.0f, 0.5f),
                new AnimationAndAngles("cream_maker_e_<a>",        new int[] { 0,90,180,270}, 225, 250, 0.0f, 0.5f),
                new AnimationAndAngles("cream_maker_f_<a>",        new int[] { 0,90}, 225, 250, 0.0f, 0.5f),
                new AnimationAndAngles("cream_maker_g_<a>",        new int[] { 0,90,180,270}, 225, 250, 0.0f, 0.5f),
                new AnimationAndAngles("cream_maker_h_<a>",        new int[] { 90,180}, 225, 250, 0.0f, 0.5f),
                new AnimationAndAngles("cream_maker_i_<a>",        new int[] { 0,90,180,270}, 225, 250, 0.0f, 0.5f) });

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
        // These apply to the collection as a whole rather than per sprite: a 4096 texture size
        // limit, trilinear filtering, the dicing tolerance and sensitivities, and early duplicate
        // removal.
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
