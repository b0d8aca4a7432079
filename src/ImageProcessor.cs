/*
 * Takes a still from the camera feed, or from sourceImage when one is set, rotates it a quarter
 * turn into portrait, crops a region matching cropContainer, and hands the crop to the combiner.
 * ProcessImage and CropTexture run as chained coroutines that share the isProcessing flag, and a
 * call that finds the flag set returns without doing any work. onCompleteCallback fires once after
 * combining and is then cleared.
 */
using UnityEngine;
using System.Collections;

public class ImageProcessor : MonoBehaviour {
	public delegate void OnComplete();
	
	private Texture2D rawTexture;
	public CameraFeed camFeed;
	public ImageCombiner combiner;
	
	public Texture2D sourceImage; //texture for testing 
	public WebCamTexture webCamTexture;
	private Texture sourceTexture;
	public Texture2D resultTexture;
	public UITexture targetResultContainer;
	public Texture2D croppedTexture;
	public UIWidget cropContainer = null;
	
	public OnComplete onCompleteCallback;
	
	public bool isProcessing = false;
	public int canvasOffsetX=0;
	public int canvasOffsetY=0;
	
	// Use this for initialization
	void Start () {
		isProcessing = false;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SnapPicture() {
		
		webCamTexture = camFeed.webCamTexture;
		
		//for testing
		if(sourceImage != null) {
			sourceTexture = sourceImage;
		}
		//---
		
		if(sourceTexture == null) {
			sourceTexture = webCamTexture;
		}
		StartCoroutine(ProcessImage());
	}
	
	IEnumerator ProcessImage() {
		if(isProcessing) {//busy
			yield return 0;
			yield break;
		}
		
		Debug.Log("ProcessImage");
		
		int texWidth,texHeight;
		Color32[] colors;
		if(sourceImage != null) {
			texWidth = sourceImage.width;
			texHeight = sourceImage.height;
			colors = sourceImage.GetPixels32();
		} else {
			texWidth = webCamTexture.width;
			texHeight = webCamTexture.height;
			colors = webCamTexture.GetPixels32();
		}
		
		Debug.Log("width: "+texWidth);
		Debug.Log("height : "+texHeight);
		Debug.Log("data len : "+colors.Length);
		
		isProcessing = true;
		
		yield return new WaitForEndOfFrame();
		
		//GetPixels move img clockwise, so need to revert them
		//camera phone (cam 0) default capture at landscape mode too, so swap w-h to get portrait image
				
		Color32[] canvas = new Color32[colors.Length];
		
		// Width and height swap for the rotated image, so a 640 by 480 frame becomes a 480 by 640
		// canvas.
		int canvasWidth = texHeight;
		int canvasHeight = texWidth;
		
		float rotationRad = 90f*Mathf.Deg2Rad;
		rotationRad = -rotationRad;
		
		float cosbg = Mathf.Cos(rotationRad);
		float sinbg = Mathf.Sin(rotationRad);
		
		float centerX = (texWidth-1)/2.0f;
		float centerY = (texHeight-1)/2.0f;
		float centerCanvasX = (canvasWidth-1)/2.0f;
		float centerCanvasY = (canvasHeight-1)/2.0f;
		float stX = 0;
		float stY = 0;
		
		float rx = 0.0f;
		float ry = 0.0f;
		Debug.Log("start copy");
		for(int i=0;i<canvas.Length;i++) {
			stX = i % texWidth;
			stY = i/texWidth;
			rx = (stX - centerX);
			ry = (stY - centerY);
			stX = rx * cosbg - ry * sinbg + centerCanvasX;
			stY = rx * sinbg + ry * cosbg + centerCanvasY;
			
			// Both axes are mirrored as the index is built, so combined with the -90 degree turn
			// above, the net move is a quarter turn the other way. In a 4 by 2 image, pixel 0
			// lands at index 1 and pixel 3 at index 7 of the 2 by 4 canvas. RoundToInt absorbs the
			// float error in the cosine of 90 degrees.
			int canvasIdx = Mathf.RoundToInt((canvasHeight-1-stY)*canvasWidth+canvasWidth-stX-1);
			canvas[canvasIdx] = colors[i];	
		}
		Debug.Log("end copy");
		
		
		
		// RGB24 drops the alpha channel.
		resultTexture = new Texture2D(canvasWidth,canvasHeight, TextureFormat.RGB24, false);
		resultTexture.SetPixels32(canvas);
		
		resultTexture.Apply(false);
		
		if(targetResultContainer != null) {
			targetResultContainer.mainTexture = resultTexture;
		}
		
		
		
		Debug.Log("done process");
		
		// Cleared before starting the crop, because the crop's own busy check would otherwise stop
		// it at once.
		isProcessing = false;
		
		StartCoroutine(CropTexture());
	}
	
	IEnumerator CropTexture() {
		Debug.Log(isProcessing);
		if(isProcessing) {//busy
			Debug.Log("busy");
			yield return 0;
			yield break;
		}
		
		Debug.Log("Cropping");
		
		
		isProcessing = true;
		yield return new WaitForEndOfFrame();
		
		// Ratio of texture pixels to UI units, used to turn the containers' sizes into pixel
		// counts.
		float widthScale = ((float)resultTexture.width) / targetResultContainer.width;
		float heightScale = ((float)resultTexture.height) / targetResultContainer.height;

		int targetWidth = (int)(cropContainer.width * widthScale);
		int targetHeight = (int)(cropContainer.height * heightScale);
		
		canvasOffsetX = (int)((targetResultContainer.width - cropContainer.width)/2 * widthScale);
		// GetPixels32 rows run from the bottom, so starting at half height takes the crop from the
		// middle row upward, centred horizontally.
		canvasOffsetY = (int)((targetResultContainer.height/2) * heightScale);
		
		
		Color32[] snapPix = resultTexture.GetPixels32();
		Color32[] canvas = new Color32[targetWidth * targetHeight];
		
		Debug.Log("snapPix length: "+snapPix.Length);
		Debug.Log("Canvas length: "+canvas.Length);
		
		
		int canvasIdx=0;
		
		
		//simple memcopy from source to canvas
		int stride = resultTexture.width-targetWidth;
		Debug.Log("Stride: "+stride);
		
		// After each row of targetWidth pixels, stride skips the rest of the source row to land on
		// the same column of the next row. With a 480-wide texture and a 300-wide crop starting at
		// column 90, it skips 180 to reach column 90 again.
		int snapPixIdx = canvasOffsetX + canvasOffsetY*resultTexture.width;
		while(snapPixIdx < snapPix.Length && canvasIdx < canvas.Length) {
			for(int i=0;i<targetWidth;i++) {
				canvas[canvasIdx++] = snapPix[snapPixIdx++];
			}//end inner loop
			
			snapPixIdx+=stride;
		}
		
		
		
		croppedTexture = new Texture2D(targetWidth,targetHeight, TextureFormat.RGB24, false);
		
		croppedTexture.SetPixels32(canvas);
		croppedTexture.Apply(false);
		
		
		if(cropContainer) {
			cropContainer.mainTexture = croppedTexture;
		}
		
		isProcessing = false;
		
		
		// The callback fires only when a combiner is set.
		if(combiner != null) {
			combiner.faceTexture = croppedTexture;
			combiner.CombineImage();
			if(onCompleteCallback != null) {
				onCompleteCallback();
				onCompleteCallback = null;
			}
		}
	}
	
}
