/*
 * A brick type with three crumble particle prefabs and three crumbling materials. Its tiles pick
 * them by touch count, and the brick counts crumbling bricks built when it enters the field.
 */
using UnityEngine;
/// <summary>
/// Setting S_CrumblingBrick class.
/// </summary>

public class S_CrumblingBrick : S_Brick {

    #region Crumble Tile Specific Variables
    [SerializeField]
    protected GameObject[] p_crumbleParticleObjects = new GameObject[3];

    [SerializeField]
    private Material[] p_crumblingMaterials = new Material[3];
    #endregion

    /// <summary>
    /// touchCount indexes an array sized 3, so valid values are 0 to 2.
    /// </summary>
    public void InstantiateCrumbleEffects(int touchCount, Vector3 position) {
        Instantiate(p_crumbleParticleObjects[touchCount], position, Quaternion.identity);
    }

    #region Brick Specific Methods
    public Material GetCrumblingBrickMaterial(int index) {
        return p_crumblingMaterials[index];
    }

    public override void InsertIntoActiveField(BrickStatus newStatus = BrickStatus.JUST_CREATED, bool updateStats = false) {
        // Counted only outside the editor and only when the caller asks for stats.
        if(!S_Brick_Manager.instance().isEditor && updateStats) {
            S_StatsInLevel.instance().IncreaseStat(S_StatsManager.StatTypes.BRICKS_CRUMBLING_BUILDED, 1);
        }

        base.InsertIntoActiveField(newStatus, updateStats);
    }
    #endregion
}
