/*
 * Moves a background object and up to three groups of parallax layers as the player and the camera
 * move. Each FixedUpdate shifts the object and its layers horizontally in proportion to the
 * player's x position across the stage width. It then shifts the layers vertically by the camera's
 * movable offset, with each group divided by its own coefficient. SetupScript records the starting
 * world positions of the first two layer groups.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseBackgroundObject : BaseGameObject<GameEntities.BackgroundObjectEntity> 
{
    public GameObject[] paralax00;
    public GameObject[] paralax01;
    public GameObject[] paralax02;

    [SerializeField]
    private float paralax00coefX = 0f;
    [SerializeField]
    private float paralax00coefY = 0f;
    [SerializeField]
    private float paralax01coefX = 0f;
    [SerializeField]
    private float paralax01coefY = 0f;
    [SerializeField]
    private float paralax02coefX = 0f;
    [SerializeField]
    private float paralax02coefY = 0f;

    public GameObject[] highQualityObjects;

    private float maxParalaxOffsetX = 0f;

    private Dictionary<GameObject, Vector3> paralaxLayersPositions00 = new Dictionary<GameObject, Vector3>();
    private Dictionary<GameObject, Vector3> paralaxLayersPositions01 = new Dictionary<GameObject, Vector3>();
    private Dictionary<GameObject, Vector3> paralaxLayersPositions02 = new Dictionary<GameObject, Vector3>();

    private void Awake()
    {
        // Read once on Awake, so later changes to the global setting are not picked up.
        maxParalaxOffsetX = GameDictionaries.GlobalSettings.StageParalaxOffsetX;
    }

    public override void SetupScript(GameEntities.BackgroundObjectEntity entity, Vector3 position, float angle)
    {
        base.SetupScript(entity, position, angle);

        // Cleared before refilling so that a repeated setup does not throw on duplicate keys when
        // the same layer objects are added again.
        paralaxLayersPositions00.Clear();

        foreach (var layerGO in paralax00)
            paralaxLayersPositions00.Add(layerGO, layerGO.transform.position);

        paralaxLayersPositions01.Clear();

        foreach (var layerGO in paralax01)
            paralaxLayersPositions01.Add(layerGO, layerGO.transform.position);
    }

    private void FixedUpdate()
    {
        // X is updated for every group before Y; each X call also rewrites this object's own x,
        // and all three calls leave it at the same value.
        UpdateParalaxPositionX(paralax00, paralax00coefX);
        UpdateParalaxPositionX(paralax01, paralax01coefX);
        UpdateParalaxPositionX(paralax02, paralax02coefX);

        UpdateParalaxPositionY(paralax00, paralax00coefY);
        UpdateParalaxPositionY(paralax01, paralax01coefY);
        UpdateParalaxPositionY(paralax02, paralax02coefY);
    }

    private void UpdateParalaxPositionX(GameObject[] layer, float coeffX)
    {
        float stageWidth = Stage2DController.BottomRightMark.x - Stage2DController.TopLeftMark.x;
        // Expects the player and its script to exist, since there is no null check here.
        float gamerPosX = GamerController.gamer.GamerScript.Position.x;

        // The player's x as a fraction of the stage width scales the configured maximum offset; a
        // stage 20 wide, player x 5, max offset 2 and scale 1 give dist 0.5.
        float dist = (gamerPosX / stageWidth) * maxParalaxOffsetX * Stage2DController.ScaleSize;

        Vector3 newPos = transform.localPosition;
        // The object itself moves by the full -dist and each layer moves by -dist/coeffX, so a
        // larger coefficient moves a layer less.
        newPos.x = -dist;
        transform.localPosition = newPos;

        // Null entries are skipped, so a removed layer object does not stop the update; a layer
        // whose coefficient is 0 keeps its place.
        for (int i = 0; i < layer.Length; i++)
        {
            if (layer[i] != null && coeffX != 0)
            {
                Vector3 pos = layer[i].transform.localPosition;
                pos.x = -dist / coeffX;
                layer[i].transform.localPosition = pos;
            }
        }
    }

    private void UpdateParalaxPositionY(GameObject[] layer, float coeffY)
    {
        // Unlike X, the vertical shift uses the camera offset directly, divided by the
        // coefficient; an offset of 3 with coefficient 2 puts the layer at y 1.5. Null entries and
        // zero coefficients are skipped as in the X update.
        float offset = CameraController.MovableOffset;

        for (int i = 0; i < layer.Length; i++)
        {
            if (layer[i] != null && coeffY != 0)
            {
                Vector3 pos = layer[i].transform.localPosition;
                pos.y = offset / coeffY;
                layer[i].transform.localPosition = pos;
            }
        }
    }        
}
