using UnityEngine;


// only used in tutorial and map editor

public class KeyLogger : MonoBehaviour
{
    /// <summary>
    /// A static flag shared by every instance; it starts false.
    /// </summary>
    public static bool PRINT_SCREEN = false;
}
