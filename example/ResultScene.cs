// The "Result" scene stand-in: UIResultManager with its five themed pictures, widgets, containers and
// buttons, both runners it shows, and the photo tools (CameraFeed, ImageProcessor, ImageCombiner,
// ImageReader).
using System.Reflection;
using UnityEngine;

public static class ResultScene
{
    /// <summary>The themed pictures: src/Resources/&lt;name&gt;.png, 96 x 72 (ImageCombiner's 960 x 720
    /// layout at a tenth), with a transparent hole where the face rectangles lie.</summary>
    public static readonly string[] Pictures = { "result_photo_0", "result_photo_1", "result_photo_2", "result_photo_3", "result_photo_4" };

    public static void Build()
    {
        Scenes.MainCamera(new Vector3(0f, 1.5f, -6f));
        Transform ui = Scenes.Make("UI Root").transform;
        GameObject managerObject = Scenes.Make("UIResult", ui);
        managerObject.AddComponent<AudioSource>().clip = Scenes.Sound("bgm_result");
        UIResultManager m = managerObject.AddComponent<UIResultManager>();

        UISprite crack = Scenes.Add<UISprite>("WindowCrack", ui);
        m.avatarMale = Runner("Male", Avatar.AvatarGender.MALE, -1f, crack);
        m.avatarFemale = Runner("Female", Avatar.AvatarGender.FEMALE, 1f, crack);

        m.photoList = Pictures;
        m.photoCaption = new[] { "Run through the city!", "Run through the market!", "Run through the park!", "Run through the old town!", "Run with the guest star!" };
        m.photoRectMale = new Rect[5];
        m.photoRectFemale = new Rect[5];
        for (int i = 0; i < 5; i++)
        {
            m.photoRectMale[i] = new Rect { x = 300f, y = 220f, width = 160f, height = 200f };
            m.photoRectFemale[i] = new Rect { x = 500f, y = 220f, width = 160f, height = 200f };
        }
        m.isMonochrome = new[] { false, false, false, true, false };

        // Result: score, best, the picture, retry, home and the shares.
        m.containerResult = Scenes.Add<UIWidget>("ContainerResult", ui);
        Transform result = m.containerResult.transform;
        m.labelScore = Scenes.Label("LabelScore", result, "0");
        m.labelHiScore = Scenes.Label("LabelBest", result, "0");
        m.photoHolder = Scenes.Add<UITexture>("Picture", result);
        Scenes.Button("ButtonRetry", result, m, "Retry");
        Scenes.Button("ButtonHome", result, m, "Home");
        Scenes.Button("ButtonShareNative", result, m, "ShareNative");
        Scenes.Button("ButtonShareInstagram", result, m, "ShareInstagram");
        Scenes.Button("ButtonShareTwitter", result, m, "ShareTwitter");
        Scenes.Button("ButtonShareFacebook", result, m, "Share");
        FacebookPost post = result.gameObject.AddComponent<FacebookPost>();
        post.result = m;
        m.buttonShare = Scenes.Button("ButtonPostFacebook", result, post, "Post");

        // Take photo (after a bonus): the picture, take/retake, skip or keep the last snap.
        m.containerTakePhoto = Scenes.Add<UIWidget>("ContainerTakePhoto", ui);
        Transform take = m.containerTakePhoto.transform;
        m.photoHolder2 = Scenes.Add<UITexture>("PictureTakePhoto", take);
        UIButton takeButton = Scenes.Button("ButtonTakePhoto", take, m, "ShowPhotoScreen");
        m.labelTakePhoto = Scenes.Label("LabelTakePhoto", takeButton.transform, "Take photo");
        m.labelSkip = Scenes.Button("ButtonSkip", take, m, "SkipPhoto").gameObject.AddComponent<UILabel>();
        ((UILabel)m.labelSkip).text = "Skip";
        m.labelNext = Scenes.Button("ButtonNext", take, m, "ContinueWithCurrentSnap").gameObject.AddComponent<UILabel>();
        ((UILabel)m.labelNext).text = "Next";

        // Camera: the live view, capture and back; its panel slides with a TweenPosition.
        m.containerCamera = Scenes.Add<UIWidget>("ContainerCamera", ui);
        Transform cam = m.containerCamera.transform;
        TweenPosition slide = cam.gameObject.AddComponent<TweenPosition>();
        slide.from = new Vector3(0f, -1920f, 0f);
        slide.to = Vector3.zero;
        slide.duration = 0.5f;
        slide.enabled = false;
        Scenes.Button("ButtonCapture", cam, m, "CapturePhoto");
        Scenes.Button("ButtonBack", cam, m, "SkipPhoto");

        CameraFeed feed = Scenes.Add<CameraFeed>("CameraFeed");
        feed.uiCamTextureFlipRight = Scenes.Add<UITexture>("CameraView", cam);
        feed.uiCamTextureFlipLeft = Scenes.Add<UITexture>("CameraViewLeft", cam);
        feed.uiCamTextureFlipLeft.gameObject.SetActive(false);
        feed.debugLabel = Scenes.Label("LabelCamera", cam, "");
        m.cameraModule = feed;

        // The snap is rotated into a 480 x 640 view, then a 320 x 320 face square is cropped from
        // its upper half and blended into the picture.
        ImageProcessor processor = Scenes.Add<ImageProcessor>("ImageProcessor");
        processor.camFeed = feed;
        processor.combiner = processor.gameObject.AddComponent<ImageCombiner>();
        processor.targetResultContainer = Scenes.Add<UITexture>("SnapView", cam);
        processor.targetResultContainer.SetDimensions(480, 640);
        processor.cropContainer = Scenes.Add<UITexture>("FaceCrop", cam);
        processor.cropContainer.SetDimensions(320, 320);
        m.imageProcessor = processor;

        // Channel tool: makes a premultiplied copy of the first picture once (kept in outputTexture).
        ImageReader reader = Scenes.Add<ImageReader>("ImageReader");
        reader.sourceTexture = Resources.Load<Texture2D>(Pictures[0]);
        reader.process = true;
    }

    /// <summary>A runner as the result screen shows it: idle, with the parts Avatar.Awake reads.</summary>
    static GameObject Runner(string name, Avatar.AvatarGender gender, float x, UISprite crack)
    {
        GameObject go = Scenes.Make(name);
        go.transform.position = new Vector3(x, 0f, 0f);
        go.AddComponent<CapsuleCollider>().height = 1.8f;
        go.AddComponent<MeshCollections>().skins = new[] { new Mesh(), new Mesh(), new Mesh(), new Mesh(), new Mesh() };
        go.AddComponent<CameoAvatar>();
        Avatar avatar = go.AddComponent<Avatar>();
        avatar.m_gender = gender;
        avatar.m_type = Avatar.AvatarType.MAIN;
        avatar.m_renderer = Scenes.Add<SkinnedMeshRenderer>("Mesh", go.transform);
        avatar.m_animation = go.AddComponent<Animation>();
        avatar.m_uiSWindowCrack = crack;
        // Every clip and sound slot gets a placeholder named after it, as the inspector held them.
        foreach (FieldInfo f in typeof(Avatar).GetFields())
        {
            if (f.FieldType == typeof(AnimationClip))
            {
                AnimationClip clip = Scenes.Clip(f.Name.Substring(6));
                f.SetValue(avatar, clip);
                avatar.m_animation.AddClip(clip);
            }
            else if (f.FieldType == typeof(AudioSource)) f.SetValue(avatar, go.AddComponent<AudioSource>());
        }
        return go;
    }
}

/// <summary>The result screen's Facebook post button: shares the blended photo (after a snap) or
/// a score post through FBControl, then UIResultManager.OnFBShared disables the button.</summary>
public class FacebookPost : MonoBehaviour
{
    public UIResultManager result;

    public void Post()
    {
        if (result.isPhotoShare)
            FBControl.Instance.ShareResultWithPhoto(result.imageProcessor.combiner.resultTexture, "result",
                result.photoCaption[result.selectedIdx], null, null, null, result.OnFBShared);
        else
            FBControl.Instance.ShareResult(GameManager.score >= GameManager.hiScore, null, null, null, result.OnFBShared);
    }
}
