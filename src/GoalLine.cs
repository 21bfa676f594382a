/*
 * Copies a given material's properties onto the level line's renderer material; does nothing when
 * levelLine is unset.
 */
using UnityEngine;

public class GoalLine : MonoBehaviour {
    public GameObject levelLine;

    public void SetMaterial(Material mat) {
        if (levelLine == null) return;
        levelLine.GetComponent<MeshRenderer>().material.CopyPropertiesFromMaterial(mat);
    }
}
