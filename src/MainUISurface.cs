using UnityEngine;

// just used in tutorial to block out mouse commands

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(tk2dUIItem))]
public class MainUISurface : BigPharmaBase
{
    /// <summary>
    /// The size is set once at Start, so later scene size changes are not followed.
    /// </summary>
    void Start()
    {
        // 5 is a big arbitrary number to make sure the whole scene is covered
        GetComponent<BoxCollider>().size = new Vector3(
            backbone.sceneWidth * 5, backbone.sceneHeight * 5, 0.1f);
    }
}
