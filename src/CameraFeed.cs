/*
 * Opens a device camera as a WebCamTexture and shows it on a UI texture, preferring a front-facing
 * camera and falling back to the first listed device. InitCamera runs from Start when autoStartCam
 * is set, and StopCamera runs on destroy so the device is released.
 */
using UnityEngine;

public class CameraFeed : MonoBehaviour {
	public string deviceName;
	[SerializeField]
	public UITexture uiCamTexture;
	[SerializeField]
	public UITexture uiCamTextureFlipRight;
	[SerializeField]
	public UITexture uiCamTextureFlipLeft;
	public WebCamTexture webCamTexture;
	public bool isCameraFound = false;
	public Texture2D camSnap;
	public UILabel debugLabel;
	public bool autoStartCam= false;
	
	// Use this for initialization
	void Start () {
		// The right-flipped container becomes the display target. InitCamera writes into
		// uiCamTexture, so a call made before Start uses whatever was assigned in the inspector.
		uiCamTexture = uiCamTextureFlipRight;
		if(autoStartCam) {
			InitCamera();	
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnDestroy() {
		StopCamera();
	}
	
	public void StopCamera() {
		if(webCamTexture != null) {
			webCamTexture.Stop();
			webCamTexture = null;
		}
	}
	
	public void InitCamera() {
		// A camera started by an earlier call is stopped before another is opened.
		StopCamera();
		WebCamDevice[] dev = WebCamTexture.devices;
		bool camFound = false;
		// Every front-facing device is taken in turn, so when there are several, the last one in
		// the list is the one shown.
		for(int i=0;i<dev.Length;i++) {
			if(dev[i].isFrontFacing) {
				Debug.Log("Found front camera");
				if(debugLabel!= null) {
					debugLabel.text="Found front camera: "+dev[i].name;
				}
				
				deviceName = dev[i].name;
				
				webCamTexture = new WebCamTexture(deviceName,480,640,12);
				
				uiCamTexture.mainTexture = webCamTexture;
				
				camFound = true;
			}
		}
		
		if(!camFound && dev.Length > 0) {
			//no front cam, use back camera
			Debug.Log("use back camera");
			if(debugLabel!= null) {
				debugLabel.text="use back camera: "+dev[0].name;
			}
			
			deviceName = dev[0].name;
			webCamTexture = new WebCamTexture(deviceName,480,640,12);
				
			uiCamTexture.mainTexture = webCamTexture;
			camFound = true;
		
		}
		
		if(!camFound) {
			Debug.Log("Cannnot find camera");
			if(debugLabel!= null) {
				debugLabel.text="Cannnot find camera";
			}
		} 
		else {
			webCamTexture.Play();
		}
		
		isCameraFound = camFound;
	}
}
