/*
 * Runs a full-screen pass on the camera's rendered image. Each frame it copies transitionAmount
 * into the material's _TransitionAmount before blitting through it. Instance finds the scene's
 * component on first access and caches it.
 */
using UnityEngine;

public class TransitionEffect : MonoBehaviour {
    private static TransitionEffect instance;

    public static TransitionEffect Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<TransitionEffect>();
            }
            return instance;
        }
    }

    private const string transitionParameter = "_TransitionAmount";
    public float transitionAmount;
    public Material material;

    private void OnRenderImage(RenderTexture source, RenderTexture destination) {
        material.SetFloat(transitionParameter, transitionAmount);
        Graphics.Blit(source, destination, material);
    }
}
