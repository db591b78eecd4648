/*
 * Holds a diver prefab, a camera spawn point and a purchase SKU.
 */
using UnityEngine;

public class DiverClose : MonoBehaviour {

    public Transform diverPrefab;
    public Transform cameraSpawn;

    public string purchaseSKU;

}
