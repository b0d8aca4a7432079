/*
 * Spins the object about the y axis at rotationSpeed degrees per second, keeping x and z. It
 * derives the angle from Time.time, so objects with the same speed stay in step unless
 * syncedRotation is off.
 */
using UnityEngine;

public class RotatingObject : MonoBehaviour
{
    public float rotationSpeed = 360f;
    public bool syncedRotation = true;

    private const float DEGREE_OFFSET = 20f;
    private static float currentOffset = 0;
    public bool useOffset;
    public float rotationOffset;
    public bool randomStart;
	private float rotationTime;
    private float timeDisplacement;

    // Use this for initialization
    void Start()
    {
        // Seconds per turn; e.g. 360 degrees per second gives 1.
        rotationTime = 360f / rotationSpeed;
        timeDisplacement = Random.Range(0f, 1f);
        if (randomStart) { timeDisplacement += Random.Range(0f, rotationTime); }
        // currentOffset is static and shared, so each offsetting object takes the last value plus
        // 20: 20, 40, 60 in Start order.
        if (useOffset) currentOffset = rotationOffset = currentOffset + DEGREE_OFFSET;
    }

    // Update is called once per frame
    void Update()
    {
        float tempTime = Time.time;
        if (!syncedRotation) tempTime += timeDisplacement;
        tempTime %= rotationTime;
        Quaternion quat = transform.rotation;
        quat.eulerAngles = new Vector3(quat.eulerAngles.x, 360f * tempTime / rotationTime + rotationOffset, quat.eulerAngles.z);
        transform.rotation = quat;
    }
}
