/*
 * When the monster is destroyed and not silenced, every Building-tagged collider within
 * explosionRadius is found and destroyed. The same radius is returned as this effect's value.
 */
using UnityEngine;

public class Exploder: MonsterEffect
{
    public float explosionRadius;

    private int layerMask;

    private void Start()
    {
        layerMask = 1 << 11;
    }

    private void OnDestroy()
    {
        if(!IsSilenced())
        {
            // The mask has only bit 11 set, so the overlap query returns colliders on that one
            // layer only.
            Collider[] colliders = Physics.OverlapSphere(transform.position, explosionRadius, layerMask);

            foreach (Collider col in colliders)
            {
                if (col.gameObject.tag == "Building")
                {
                    Building building = col.gameObject.GetComponent<Building>();
                    building.DestroyBuilding(false,false);
                }
            }
        }
    }

    public override string GetDescription()
    {
        return "Explodes on destruction, destroying towers in range";
    }

    public override float GetEffect()
    {
        return explosionRadius;
    }

    public override MonsterEffectType GetMonsterType()
    {
        return MonsterEffectType.Explosive;
    }
}
