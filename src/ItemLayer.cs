using UnityEngine;

// this class just scales the drug itmes appropriatley to screen size

public class ItemLayer : MonoBehaviour
{
    void Start()
    {
        // Integer division truncates. Example: 1920x1080 gives 12x7, and under 150 pixels the
        // scale is 0.
        transform.localScale = new Vector3(Screen.width / 150, Screen.height / 150, 1);
    }
}
