/*
 * Spins the object about the world up axis at five degrees per second.
 */
using UnityEngine;

public class update1 : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        this.transform.Rotate(Vector3.up * Time.deltaTime * 5,Space.World);

    }


}
