/*
 * Scrolls a material texture along negative V each frame while the object is visible, wrapping the
 * offset from minus one back to zero.
 */
using UnityEngine;

public class waterAnimator : MonoBehaviour
{
    
    [SerializeField] private Material waterMat;
    private string texName;
    [SerializeField] private float moveSpeed;
    [Range(-1f, 0f)]
    float moveRange;

    private void OnBecameVisible()
    {
        enabled = true;
    }

    private void OnBecameInvisible()
    {
        enabled = false;
    }
    
    void Start()
    {
      // Picks the second texture property name, so the shader must expose at least two.
      texName = waterMat.GetTexturePropertyNames()[1];  
    }

    void Update()
    {
        moveRange -= moveSpeed * Time.deltaTime;
        if (moveRange <= -1f)
        {
            moveRange = 0f;
        }
        
        waterMat.SetTextureOffset(texName, moveRange*Vector2.up);

        
    }
    
}
