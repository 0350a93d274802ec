/*
 * Runs a carousel: setup reads JSON parameters and spawns a pooled cart for every child of base_GO
 * whose name starts with socket, and ReInit hands those carts to the trigger. Once the gamer
 * enters the carousel's trigger, FixedUpdate turns base_GO at the configured speed and
 * counter-turns each stem. ReInit stops the turning and resets base_GO's rotation.
 */
using System.Collections.Generic;
using static GameEntities;
using JsonFx.Json;
using UnityEngine;

public class CaruselUniqueObject : BaseUniqueObject 
{
    /// <summary>
    /// Parameters deserialized from the entity's UniqueData JSON; the speed is in degrees per
    /// second and CartOpenedTime is passed to each cart.
    /// </summary>
    public class CaruselUniqueData
    {
        public ERotatingType CaruselRotationType;
        public float CaruselRotationSpeed;

        public string CartPrefabName;
        public float CartMass;
        public float CartOpenedTime;
    }

    public GameObject base_GO;
    public GameObject[] stems_GO;
    public CaruselUniqueTrigger trigger;

    public List<CaruselUniqueCart> carts = new List<CaruselUniqueCart>();

    private bool isUsed;
    private CaruselUniqueData uniqueData;

    public override void SetupScript(UniqueObjectEntity entity, Vector3 position, float angle)
    {
        base.SetupScript(entity, position, angle);
        // The object's own collider becomes a trigger so that OnTriggerEnter fires when the gamer
        // enters.
        collider.isTrigger = true;
        uniqueData = JsonReader.Deserialize<CaruselUniqueData>(entity.UniqueData);

        foreach (Transform child in base_GO.transform)
        {
            if (child.name.StartsWith("socket"))
            {
                // The prefab is loaded from Resources by the name given in the JSON; instances
                // without a CaruselUniqueCart go straight back to the pool.
                GameObject cartGO = PoolController.GetInstance(Resources.Load(uniqueData.CartPrefabName));
                if (cartGO != null)
                {
                    CaruselUniqueCart cart = cartGO.GetComponent<CaruselUniqueCart>();
                    if (cart != null)
                    {
                        cart.SetupScript(this, child.gameObject, uniqueData.CartOpenedTime);
                        carts.Add(cart);
                    }
                    else
                    {
                        PoolController.Release(cartGO);
                    }
                }
                else
                {
                    Debug.LogError(string.Format("Can't find bonus cart prefab for bonus carusel object! Path = {0}", uniqueData.CartPrefabName));
                }
            }
        }
    }

    public override void ReInit()
    {
        base.ReInit();

        ReInitParts();

        isUsed = false;
        base_GO.transform.rotation = Quaternion.identity;
    }

    private void ReInitParts()
    {
        foreach (CaruselUniqueCart cart in carts)
        {
            cart.ReInit();
        }

        if (trigger != null)
        {
            trigger.ReInit(carts);
        }
    }

    void OnTriggerEnter(Collider col)
    {
        // One entry by the gamer is enough; the flag stays set until ReInit.
        if (CheckCollisionWithGamer(col) && !isUsed)
        {
            isUsed = true;
        }
    }

    void FixedUpdate()
    {
        if (base_GO != null && isUsed)
        {
            switch (uniqueData.CaruselRotationType)
            {
                case ERotatingType.CLOCKWISE:
                    {
                        base_GO.transform.Rotate(Vector3.back, Time.fixedDeltaTime * uniqueData.CaruselRotationSpeed);
                    } break;
                case ERotatingType.COUNTERCLOCKWISE:
                    {
                        base_GO.transform.Rotate(Vector3.forward, Time.fixedDeltaTime * uniqueData.CaruselRotationSpeed);
                    } break;
            }
        }

        // Runs every step, turning or not: each stem's local z becomes the negative of base_GO's,
        // so base at 30 degrees gives -30, read back later as 330.
        foreach (GameObject stem in stems_GO)
        {
            if (base_GO != null && stem != null)
            {
                Vector3 localAngles = stem.transform.localEulerAngles;
                localAngles.z = -base_GO.transform.localEulerAngles.z;
                stem.transform.localEulerAngles = localAngles;
            }
        }
    }
}
