/*
 * Toggles this object's Renderer between the default and the fade material; isFade records which
 * one is applied, and GameController saves it.
 */
using UnityEngine;

public class SwitchMaterial : MonoBehaviour {
    [HideInInspector]
    public bool isFade;
    public Material DefaultMaterial; // 默认材质
    public Material FadeMaterial; // 淡化材质

    public void Switch() {
        isFade = !isFade;
        if (isFade) {
            GetComponent<Renderer>().material = FadeMaterial;
        } else {
            GetComponent<Renderer>().material = DefaultMaterial;
        }
    }
}
