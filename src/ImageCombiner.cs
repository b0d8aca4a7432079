/*
 * Lays a face image into a region of a front cover image and flattens them into one opaque
 * texture, with the cover's own alpha deciding where the face shows through. Update keeps a
 * preview of the face sized and placed by faceRect, and CombineImage builds and displays the
 * result.
 */
using UnityEngine;

public class ImageCombiner : MonoBehaviour {	
	/// <summary>
	/// Reference layout size that faceRect is given in; Combine scales the rect by the base
	/// texture's size over these values.
	/// </summary>
	public static int ORI_WIDTH = 960;
	public static int ORI_HEIGHT = 720;
	
	public Texture2D faceTexture;
	public Texture2D frontCoverTexture;

	public Rect faceRect;
	
	public Texture2D resultTexture;
	public UITexture faceContainer;
	public UITexture coverContainer;
	public UITexture resultContainer;
	
	public bool isFaceMonochrome = false;
	
	// Use this for initialization
	void Start () {
		Debug.Log(Application.persistentDataPath);
	}
	
	// Update is called once per frame
	void Update () {
		if(faceContainer != null && coverContainer != null) {
			if(faceContainer.mainTexture == null && faceTexture != null) {
				faceContainer.mainTexture = faceTexture;
				coverContainer.mainTexture = frontCoverTexture;
			}
			faceContainer.transform.localPosition = new Vector3(faceRect.x,faceRect.y);
			faceContainer.SetDimensions((int)faceRect.width,(int)faceRect.height);
		}
	}
	
	public void CombineImage() {
		resultTexture = Combine(frontCoverTexture,faceTexture,faceRect);
		if(resultContainer != null) {
			resultContainer.mainTexture = resultTexture;
		}
	}
	
	public Texture2D Combine(Texture2D baseTexture, Texture2D secondTexture, Rect location) {
		//snap to whole pixel
		location.x = (int)location.x;
		location.y = (int)location.y;
		location.width = (int)location.width;
		location.height = (int)location.height;
		
		Color[] precessedPix = baseTexture.GetPixels();
		Color[] coverPix = new Color[precessedPix.Length];
		
		Color[] locationPix = secondTexture.GetPixels();
		
		float widthScale = ((float)baseTexture.width) / ORI_WIDTH;//original size
		float heightScale = ((float)baseTexture.height) / ORI_HEIGHT;

		
		Debug.Log(widthScale+ " - "+heightScale);
		
		float widthScale2 = ((float)secondTexture.width) / location.width;
		float heightScale2 = ((float)secondTexture.height) / location.height;
		
		if(widthScale2 > 1.0f || heightScale2 >1.0f) {
			Debug.LogWarning("Image will be streched up, image combiner currently not support scaled up image!");
		}
		
		int offstride = baseTexture.width;
		
		int x1,y1;
		int offsetIndex = 0;
		// Steps over the base texture's own pixels inside the scaled region, so a base larger than
		// the reference layout gets every pixel filled.
		for(int x=0;x<location.width * widthScale;x++) {
			for(int y=0;y<location.height * heightScale;y++) {
				float pixelX = location.x * widthScale + x;
				float pixelY = location.y * heightScale + y;
				
				x1 = (int)pixelX;
				y1 = (int)pixelY;
				
				// The int cast truncates toward zero, so for a negative coordinate one is taken
				// off to round down.
				x1 -= (x1>pixelX)?1:0;
				y1 -= (y1>pixelY)?1:0;
				
				pixelX -= x1;
				pixelY -= y1;	
				
				offsetIndex = y1*offstride + x1;
				
				// Maps back to a face pixel. With a 1920-wide base (scale 2), a 200-wide rect and
				// a 200-wide face, the loop runs 400 columns and tx = x / 2, so each face pixel
				// fills two.
				int tx = (int)(x*widthScale2/widthScale);
				int ty = (int)(y*heightScale2/heightScale);
				
				Color alphaEval = locationPix[ty*secondTexture.width+tx];
				if(isFaceMonochrome) {
					float gs = alphaEval.grayscale;
					alphaEval.r = gs;
					alphaEval.g = gs;
					alphaEval.b = gs;
				}
				coverPix[offsetIndex] = alphaEval;
				
			}
		}
		
		for(int i=0;i<coverPix.Length;i++) {
			// Where the face is mostly opaque, the base alpha picks the mix: an opaque cover pixel
			// hides the face and a transparent one shows it. Elsewhere the base pixel stays.
			if(coverPix[i].a > 0.5f) {
				float ta = precessedPix[i].a;
				coverPix[i] =  precessedPix[i] * ta + coverPix[i] * (1- ta);
				
			} else {
				coverPix[i] = precessedPix[i];
			}
			
			coverPix[i].a = 1.0f;
		}
		
		Texture2D result = new Texture2D(baseTexture.width,baseTexture.height,TextureFormat.RGBA32, false);
		
		
		result.SetPixels(coverPix);
		result.Apply(false);
		
		return result;
	}
}
