/*
 * On disable, resets local position, rotation and scale to the set values, each only if its flag
 * is on. Rotation is given as Euler angles in degrees.
 */
using UnityEngine;

public class TransformOnDisable : MonoBehaviour
{
    [Header("Local Position")]
    public bool enablePosition;
    [Header("Local Rotation")]
    public bool enableRotation;
    [Header("Local Scale")]
    public bool enableScale;

    public Vector3 setPosition;
    public Vector3 setRotation;
    public Vector3 setScale;

    public void OnDisable()
    {        
        if (enablePosition)
            transform.localPosition = setPosition;

        if (enableRotation)
            transform.localRotation = Quaternion.Euler(setRotation);

        if (enableScale)
            transform.localScale = setScale;
    }
}
