/*
 * Points the tk2d sprite definitions whose names contain spriteContains at newMaterial, and logs
 * how many were changed. If the collection's material array lacks the material, it is appended
 * first, so every changed definition gets a valid materialId.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialChanger : MonoBehaviour
{
    public tk2dSpriteCollectionData data;
    public string spriteContains;
    public Material newMaterial;

    public void ChangeMaterial()
    {
        // Works on a list copy; data.materials is replaced only when the material has to be
        // appended.
        List<Material> materialList = new List<Material>(data.materials);

        if (!materialList.Contains(newMaterial))
        {
            materialList.Add(newMaterial);
            data.materials = materialList.ToArray();
        }
        
        // After the append newMaterial is in the list, so this search always finds it; e.g.
        // appended to two materials, it gets index 2.
        int materialIndex = 0;
        for (int i = 0; i < materialList.Count; i++)
        {
            if (materialList[i] == newMaterial)
            {
                materialIndex = i;
                break;
            }
        }

        int updated = 0;
        for (int i = 0; i < data.spriteDefinitions.Length; i++)
        {
            if (data.spriteDefinitions[i].name.Contains(spriteContains))
            {
                data.spriteDefinitions[i].material = newMaterial;
                data.spriteDefinitions[i].materialId = materialIndex;
                updated++;
            }
        }

        Debug.Log(updated + " materials updated!");
    }
}
