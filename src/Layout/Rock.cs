/*
 * Pooled rock sprite: Awake adds a random sorting offset of 0 to 63 once, and each enable passes
 * its world scale to the shader.
 */
using UnityEngine;

public class Rock : Poolable {
    SpriteRenderer spriteRenderer;
    MaterialPropertyBlock propertyBlock;

    private void Awake(){
        spriteRenderer = GetComponent<SpriteRenderer>();
        propertyBlock = new MaterialPropertyBlock();
        spriteRenderer.sortingOrder += UnityEngine.Random.Range(0, 64);
    }

    private void OnEnable() {
        spriteRenderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetVector("_ObjectScale", transform.lossyScale);
        spriteRenderer.SetPropertyBlock(propertyBlock);
    }
}
