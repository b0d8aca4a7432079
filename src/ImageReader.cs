/*
 * When process is ticked, rebuilds outputTexture from sourceTexture channel by channel and shows
 * it on outputViewer if one is set; Update clears the flag so each tick runs one pass.
 */
using UnityEngine;

public class ImageReader : MonoBehaviour {
    public Texture2D sourceTexture;
    public Texture2D outputTexture;
    public UITexture outputViewer;
    public bool process;
    public bool channelR = true;
    public bool channelG = true;
    public bool channelB = true;
    public bool channelA = true;
    public bool channelAMultiplier = true;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (process) {
            process = false;
            Process();
        }
	}

    void Process() {
        Color[] pixels = sourceTexture.GetPixels();
        Color[] outputColors = new Color[pixels.Length];

        for (int i = 0; i < pixels.Length; i++) {
            // Channels switched off stay at 1; with channelAMultiplier, RGB are premultiplied by
            // source alpha, so (0.8, 0.4, 0.2, 0.5) becomes (0.4, 0.2, 0.1, 0.5) with all channels
            // on.
            Color outputColor = new Color(1, 1, 1, 1);

            float a = channelAMultiplier ? pixels[i].a : 1f;

            if (channelR) {
                outputColor.r = pixels[i].r * a;
            }
            if (channelG) {
                outputColor.g = pixels[i].g * a;
            }
            if (channelB) {
                outputColor.b = pixels[i].b * a;
            }
            if (channelA) {
                outputColor.a = pixels[i].a;
            }


            outputColors[i] = outputColor;
        }

        // A new RGBA32 texture without mipmaps, the source's size, on every pass.
        outputTexture = new Texture2D(sourceTexture.width, sourceTexture.height, TextureFormat.RGBA32, false);
        outputTexture.SetPixels(outputColors);
        outputTexture.Apply(false);


        if (outputViewer != null) {
            outputViewer.mainTexture = outputTexture;
        }
    }
}
