/*
 * Each frame copies chosen parts of a target transform onto this object: world position, rotation
 * and local scale, each behind its own flag. Does nothing while target is unset.
 */
using UnityEngine;

public class CopyCat : MonoBehaviour {
    public Transform target;

    public bool position = true;
    public bool rotationX = true;
    public bool rotationY = true;
    public bool rotationZ = true;

    public bool scale = true;


    void Start() {
        
    }
    
    void Update () {
        if(target != null) {
            if(position)
                transform.position = target.position;
            if(rotationX && rotationY && rotationZ) {
                transform.rotation = target.rotation;
            } else if(rotationX || rotationY || rotationZ) {
                // With only some axes selected, copies those Euler angles from the target and
                // keeps this object's own values for the rest; e.g. rotationY alone keeps x and z.
                Vector3 eAngle = transform.eulerAngles;
                if(rotationX)
                    eAngle.x = target.eulerAngles.x;
                if(rotationY)
                    eAngle.y = target.eulerAngles.y;
                if(rotationZ)
                    eAngle.z = target.eulerAngles.z;
                transform.eulerAngles = eAngle;
            }

            if(scale)
                transform.localScale = target.localScale;
        }
	}
}
