/*
 * Builds the "drugs" sprite collection and a "drugsAnims" animation collection at 30 fps. For each
 * drug form name, it adds centered "_base" and "_colour" sprite groups and a clip for each with
 * wrap mode "Once". Each clip's frames come from the matching sprites.
 */
using UnityEngine;

public class DrugGenerator : tk2dDataDefinition
{
    public override void Define()
    {
        Settings.InputPath = "Sprites/drugs/";
        Settings.OutputPath = "Collections/Drugs/";
        Settings.PixelsPerMeter = 150F;
        CreateCollectionAndAnimation("drugs", new string[] {
            "cream", "crystal", "gas", "oil", "pill", "powder", "sachet", "solution", "syringe"
        });
    }

    void CreateCollectionAndAnimation(string collectionName, string[] name)
    {
        var col = SpriteCollection.Add(collectionName);
        
        col.OnPreBuildCollection += (c) =>
        {
            c.mipmapEnabled = true;
            c.maxTextureSize = 4096;
            c.filterMode = FilterMode.Point;
        };

        // The clips added below go into this animation collection, after the default frame rate is
        // set.
        AnimationCollection.Add(collectionName + "Anims");
        AnimationCollection.DefaultFps = 30F;

        // add each sprite and animate it.
        foreach (string s in name)
        {
            // E.g. "pill" gives sprites "pill_base_*.png" and a clip "pill_base" built from frames
            // "pill_base_*".
            Sprite.Add(s + "_base_*.png").Anchor("MiddleCenter");
            Clip.Add(s + "_base", "Once");
            Frame.Add(s + "_base_*");
            Sprite.Add(s + "_colour_*.png").Anchor("MiddleCenter");
            Clip.Add(s + "_colour", "Once");
            Frame.Add(s + "_colour_*");
        }
    }
}
