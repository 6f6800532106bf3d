/*
 * Shifts the vertex positions of tk2d sprite definitions whose names contain spriteContains. In
 * duplicate mode it clones matching definitions into new angle variants; otherwise it moves
 * matching definitions in place. DoChange builds sList from the original definitions, appends any
 * clones to it and writes it back as the collection's definitions at the end. CalculateOffset
 * supplies the shift, which DoChange divides by 150.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteDuplicator : MonoBehaviour
{
    public bool duplicate;
    public tk2dSpriteCollectionData data;
    public string spriteContains;
    public Vector2 isoOffset;
    public int angleOffsetToRemove;
    public int[] angleOffsetsToAdd;
    public Vector2[] planeOffset;
    public bool changeIdentifier;
    public string changeIdTo;

    public int offsetAngle;
    public Vector2 planeOffsetSingle;

    public void DoChange()
    {
        List<tk2dSpriteDefinition> sList = new List<tk2dSpriteDefinition>(data.spriteDefinitions);
        tk2dSpriteDefinition newDef;
        int gotYa = 0;
        // Only names holding this token are cloned, e.g. angleOffsetToRemove 0 gives "_0_". Each
        // clone's name swaps it for the new angle, so "x_0_3" becomes "x_90_3" for 90.
        string removeString = "_" + angleOffsetToRemove + "_";
        // Loops over the original array, not sList, so clones appended during this pass are never
        // matched again.
        for (int i = 0; i < data.spriteDefinitions.Length; i++)
        {
            if (duplicate)
            {
                if (data.spriteDefinitions[i].name.Contains(spriteContains) &&
                    data.spriteDefinitions[i].name.Contains(removeString))
                {
                    // planeOffset is indexed by j as well, so it needs at least as many entries as
                    // angleOffsetsToAdd.
                    for (int j = 0; j < angleOffsetsToAdd.Length; j++)
                    {
                        newDef = data.spriteDefinitions[i].Clone();
                        for (int k = 0; k < newDef.positions.Length; k++)
                        {
                            newDef.positions[k] = newDef.positions[k] + CalculateOffset(planeOffset[j], angleOffsetsToAdd[j], isoOffset, angleOffsetToRemove) / 150F;
                        }

                        newDef.name = newDef.name.Replace(removeString, "_" + angleOffsetsToAdd[j] + "_");
                        if (changeIdentifier)
                        {
                            newDef.name = newDef.name.Replace(spriteContains, changeIdTo);
                        }
                        sList.Add(newDef);
                        gotYa++;
                    }

                }

                
            }
            else
            {
                if (data.spriteDefinitions[i].name.Contains(spriteContains))
                {
                    // No clone is made here: the definition is edited in place. sList already
                    // references the same object, so the final write-back keeps the change.
                    newDef = data.spriteDefinitions[i];
                    for (int k = 0; k < newDef.positions.Length; k++)
                    {
                        newDef.positions[k] = newDef.positions[k] + CalculateOffset(planeOffsetSingle, offsetAngle, isoOffset, -1) / 150F;
                    }

                    gotYa++;
                }
            }
        }
        if (duplicate)
            Debug.Log(gotYa + " sprites duplicated!");
        else
            Debug.Log(gotYa + " offsets updated!");

        data.spriteDefinitions = sList.ToArray();
    }

    /// <summary>
    /// Negates planeOffset.y, subtracts the iso term for oldAngle and adds the iso term for
    /// newAngle. A negative oldAngle, such as the -1 from single mode, skips the subtraction. Each
    /// term is cast to int, truncating toward zero. E.g. planeOffset (10,20), isoOffset
    /// (0.25,0.25), newAngle 0 and oldAngle -1 start from (10,-20). The new term is (-53,37), from
    /// -53.0 and 37.5, giving (-43,17,0).
    /// </summary>
    private Vector3 CalculateOffset(Vector2 planeOffset, int newAngle, Vector2 isoOffset, int oldAngle)
    {
        Vector3 v = new Vector3(planeOffset.x, -planeOffset.y, 0F);
        if (oldAngle > -1)
        {
            float oldRads = oldAngle / 180F * Mathf.PI;
            v -= new Vector3((int)(-1 * (isoOffset.x * Mathf.Cos(oldRads) + isoOffset.y * Mathf.Sin(oldRads)) * 212F),
                (int)((isoOffset.y * Mathf.Cos(oldRads) - isoOffset.x * Mathf.Sin(oldRads)) * 150F), 0F);
        }

        float newRads = newAngle / 180F * Mathf.PI;
        v += new Vector3((int)(-1 * (isoOffset.x * Mathf.Cos(newRads) + isoOffset.y * Mathf.Sin(newRads)) * 212F),
            (int)((isoOffset.y * Mathf.Cos(newRads) - isoOffset.x * Mathf.Sin(newRads)) * 150F), 0F);

        return v;
    }
}
