/*
 * Camera follow that stays distance units behind target along the target's forward axis, turned by
 * an extra look rotation, with its height eased toward the target's height plus height, then aims
 * at the target. The extra rotation eases from lookRotationPrev toward lookRotationOffset each
 * frame, and ChangeLookRotation restarts that easing.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Follow")]
public class SmoothFollow : MonoBehaviour {
	public Transform target;
	public Transform targetForHeight;
	public Vector3 lookRotationPrev;
	public float lookRotationTime;
	public Vector3 lookOffset = Vector3.zero;
	public Vector3 lookRotationOffset = Vector3.zero;

	public float distance = 15f;
	public float height = 5f;
	public float heightDamping = 3f;
	public float rotationDamping = 3f;
	public float lookRotationDelay = 0.5f;

	void Start() {
		lookRotationPrev = transform.forward;
	}

	void Update () 
	{
		if(target)
		{
			// Moves rotationDamping*deltaTime of the way each frame and stores the result back, so
			// the rotation approaches lookRotationOffset exponentially; e.g. 3 at 60 fps covers 5%
			// per frame.
			Quaternion cameraRotation = Quaternion.Lerp(Quaternion.LookRotation(lookRotationPrev), Quaternion.LookRotation(lookRotationOffset), rotationDamping*Time.deltaTime);
			lookRotationPrev = cameraRotation * Vector3.forward;
			
	        // Applies the eased offset in the target's frame, so the offset turns with the target.
	        Quaternion rotation = Quaternion.LookRotation(target.forward) * cameraRotation;

			// Uses targetForHeight's y when set, so position and height can follow different
			// objects.
			float wantedHeight = targetForHeight == null ? target.position.y + height : targetForHeight.position.y + height;
			float currentHeight = transform.position.y;

			currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);

			Vector3 pos = target.position;
			pos -= rotation * Vector3.forward * distance;
			pos.y = currentHeight;
			transform.position = pos;

			Vector3 lookPos = target.position;
			if(targetForHeight != null) {
				lookPos.y = targetForHeight.position.y;
			}
			transform.LookAt(lookPos + lookOffset);
		}
	}

	/// <summary>
	/// The next easing starts from the old offset, not from the rotation the camera had eased to.
	/// </summary>
	public void ChangeLookRotation(Vector3 lookRotation) {
		lookRotationPrev = lookRotationOffset;
		lookRotationTime = 0;
		lookRotationOffset = lookRotation;
	}
}
