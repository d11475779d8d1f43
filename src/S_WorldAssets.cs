/*
 * Holds level assets set in the inspector: static element, cage and machine prefabs, a merged-mesh
 * material, background animations and cat shading values. Properties expose them read-only, and
 * SetCatMaterialProperties copies the shading values into a material.
 */
using UnityEngine;

/// <summary>
/// Assets used by levels
/// </summary>
public class S_WorldAssets : MonoBehaviour
{
    [SerializeField] GameObject staticElementPrefab;
    [SerializeField] Material staticElementMergedMeshMaterial;
    [SerializeField] GameObject cageLeftPrefab;
    [SerializeField] GameObject cageRightPrefab;
    [SerializeField] GameObject[] machinePrefabs;

    public Texture2D toonRampTexture;
    public Color catHighlightColor;
    public Color catShadowColor;
    public Color catRimColor;
    public float catRimPower;

    [SerializeField]
    Animation[] backgroundAnimations;

    /// <summary>
    /// Writes into the given material itself, so every renderer sharing that material picks up the
    /// cat ramp, colours and rim power.
    /// </summary>
    public void SetCatMaterialProperties(Material catMaterial)
    {
       
        catMaterial.SetTexture("_Ramp", toonRampTexture);
        catMaterial.SetColor("_Color", catHighlightColor);
        catMaterial.SetColor("_SColor", catShadowColor);
        catMaterial.SetColor("_RimColor", catRimColor);
        catMaterial.SetFloat("_RimPower", catRimPower);

    }



    #region Properties
    public GameObject StaticElement
    {
        get { return staticElementPrefab; }
    }

    public Material MergedMeshMaterial
    {
        get { return staticElementMergedMeshMaterial; }
    }

    public GameObject CageLeftPrefab
    {
        get { return cageLeftPrefab; }
    }

    public GameObject CageRightPrefab
    {
        get { return cageRightPrefab; }
    }

    /// <summary>
    /// Returns the serialized array itself, so callers changing its elements change what this
    /// component holds.
    /// </summary>
    public GameObject[] MachinePrefabs
    {
        get { return machinePrefabs; }
    }

    public Animation[] BackgroundAnimations
    {
        get { return backgroundAnimations; }
    }

    #endregion
}
