/*
 * Opens carts as they pass through this trigger: the list is the carousel's own list, passed by
 * reference in ReInit, and the first cart whose triggerCollider object entered gets TryToOpen.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaruselUniqueTrigger : CachedBehaviour {

    private List<CaruselUniqueCart> carts = new List<CaruselUniqueCart>();

    public void ReInit(List<CaruselUniqueCart> carts)
    {
        this.carts = carts;
    }

    void OnTriggerEnter(Collider other)
    {
        foreach (CaruselUniqueCart cart in carts)
        {
            if (other.gameObject == cart.triggerCollider.gameObject)
            {
                cart.TryToOpen();
                break;
            }
        }
    }
}
