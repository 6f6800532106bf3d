/*
 * Builds the "character" tk2d sprite collection from the sprites under Sprites/character/. Sixteen
 * entries each exist at 0, 90, 180 and 270 degrees, giving sixty-four sprite groups. It uses the
 * same machinery as the machine generators: an AnimationAndAngles constructor computes a per-angle
 * anchor, and CreateCollection registers dice and atlas hooks before adding one group per entry
 * and angle. No blank sprite is added.
 */
using System;
using UnityEngine;

public class CharacterGenerator : tk2dDataDefinition
{
    public override void Define()
    {
        Settings.InputPath = "Sprites/character/";
        Settings.OutputPath = "Collections/Character/";
        Settings.PixelsPerMeter = 150F;
        // Every entry passes zero offsets, so the rotation term is zero at each angle. Every
        // sprite is therefore anchored at (100, 125).
        CreateCollection("character", new AnimationAndAngles[] {
            new AnimationAndAngles("ch1_mana_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch1c_mana_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch1_manb_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch1c_manb_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch1_womana_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch1c_womana_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch1_womanb_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch1c_womanb_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch2_man_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch2c_man_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch2_woman_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch2c_woman_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch3_man_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch3c_man_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch3_woman_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
            new AnimationAndAngles("ch3c_woman_<a>", new int[] { 0, 90, 180, 270 }, 100, 125, 0F, 0F),
        });
    }

    void CreateCollection(string collectionName, AnimationAndAngles[] aList)
    {
        // Delegates with 64 by 64 dice units, the only size Define uses.
        CreateCollection(collectionName, aList, 64, 64);
    }

    void CreateCollection(string collectionName, AnimationAndAngles[] aList, int diceX, int diceY)
    {
        var col = SpriteCollection.Add(collectionName);

        // Runs for each sprite at build time: it enables dicing with the captured unit size and
        // extends padding.
        col.OnPreBuildSprite += (def) =>
        {
            def.dice = true;
            def.diceUnitX = diceX;
            def.diceUnitY = diceY;
            def.pad = tk2dSpriteCollectionDefinition.Pad.Extend;
        };
        // Runs once for the collection at build time, setting a 4096 texture cap, point filtering,
        // dice thresholds and early duplicate removal.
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
            // E.g. "ch2c_woman_<a>" at 270 becomes "ch2c_woman_270_*.png" with anchor slot 3.
            foreach (int angle in anim.angles)
            {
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
        /// Fills anchor slots only for the listed angles, at index k / 90. An angle outside 0, 90,
        /// 180 and 270 would index past the four slots. With offsets of 0 both terms vanish, so
        /// every slot holds the base values.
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
