// The "Result" scene stand-in: UIResultManager with its five themed pictures, widgets, containers and
// buttons, both runners it shows, and the photo tools (CameraFeed, ImageProcessor, ImageCombiner,
// ImageReader).
using System.Reflection;
using UnityEngine;

public static class ResultScene
{
    public static void Build()
    {
        Scenes.MainCamera();
        var ui = Scenes.Make("UI Root").transform;
        var managerObject = Scenes.Make("UIResult", ui);
        Scenes.Source(managerObject, "bgm_result");
        var m = managerObject.AddComponent<UIResultManager>();

        var crack = Scenes.Add<UISprite>("WindowCrack", ui);
        m.avatarMale = Runner("Male", Avatar.AvatarGender.MALE, crack);
        m.avatarFemale = Runner("Female", Avatar.AvatarGender.FEMALE, crack);

        // The themed pictures: src/Resources/result_photo_N.png, 96 x 72 (ImageCombiner's 960 x 720 layout
        // at a tenth), with a transparent hole where the face rectangles lie.
        m.photoList = new string[5];
        m.photoRectMale = new Rect[5];
        m.photoRectFemale = new Rect[5];
        for (int i = 0; i < 5; i++)
        {
            m.photoList[i] = "result_photo_" + i;
            m.photoRectMale[i] = new Rect { x = 300f, y = 220f, width = 160f, height = 200f };
            m.photoRectFemale[i] = new Rect { x = 500f, y = 220f, width = 160f, height = 200f };
        }
        m.photoCaption = new[] { "Run through the city!", "Run through the market!", "Run through the park!", "Run through the old town!", "Run with the guest star!" };
        m.isMonochrome = new[] { false, false, false, true, false };

        // Result: score, best, the picture, retry, home and the shares.
        m.containerResult = Scenes.Add<UIWidget>("ContainerResult", ui);
        var result = m.containerResult.transform;
        m.labelScore = Scenes.Label("LabelScore", result, "0");
        m.labelHiScore = Scenes.Label("LabelBest", result, "0");
        m.photoHolder = Scenes.Add<UITexture>("Picture", result);
        Scenes.Button("ButtonRetry", result, m, "Retry");
        Scenes.Button("ButtonHome", result, m, "Home");
        Scenes.Button("ButtonShareNative", result, m, "ShareNative");
        Scenes.Button("ButtonShareInstagram", result, m, "ShareInstagram");
        Scenes.Button("ButtonShareTwitter", result, m, "ShareTwitter");
        Scenes.Button("ButtonShareFacebook", result, m, "Share");
        var post = result.gameObject.AddComponent<FacebookPost>();
        post.result = m;
        m.buttonShare = Scenes.Button("ButtonPostFacebook", result, post, "Post");

        // Take photo (after a bonus): the picture, take/retake, skip or keep the last snap.
        m.containerTakePhoto = Scenes.Add<UIWidget>("ContainerTakePhoto", ui);
        var take = m.containerTakePhoto.transform;
        m.photoHolder2 = Scenes.Add<UITexture>("PictureTakePhoto", take);
        var takeButton = Scenes.Button("ButtonTakePhoto", take, m, "ShowPhotoScreen");
        m.labelTakePhoto = Scenes.Label("LabelTakePhoto", takeButton.transform, "Take photo");
        m.labelSkip = Scenes.Label("ButtonSkip", take, "Skip");
        m.labelSkip.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(m, "SkipPhoto"));
        m.labelNext = Scenes.Label("ButtonNext", take, "Next");
        m.labelNext.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(m, "ContinueWithCurrentSnap"));

        // Camera: the live view, capture and back; its panel slides in.
        m.containerCamera = Scenes.Add<UIWidget>("ContainerCamera", ui);
        var cam = m.containerCamera.transform;
        Scenes.Move(cam.gameObject, 0, -1920, 0, 0);
        Scenes.Button("ButtonCapture", cam, m, "CapturePhoto");
        Scenes.Button("ButtonBack", cam, m, "SkipPhoto");

        var feed = Scenes.Add<CameraFeed>("CameraFeed");
        feed.uiCamTextureFlipRight = Scenes.Add<UITexture>("CameraView", cam);
        feed.debugLabel = Scenes.Label("LabelCamera", cam, "");
        m.cameraModule = feed;

        // The snap is rotated into a 480 x 640 view, then a 320 x 320 face square is cropped from
        // its upper half and blended into the picture.
        var processor = Scenes.Add<ImageProcessor>("ImageProcessor");
        processor.camFeed = feed;
        processor.combiner = processor.gameObject.AddComponent<ImageCombiner>();
        processor.targetResultContainer = Scenes.Add<UITexture>("SnapView", cam);
        processor.targetResultContainer.SetDimensions(480, 640);
        processor.cropContainer = Scenes.Add<UITexture>("FaceCrop", cam);
        processor.cropContainer.SetDimensions(320, 320);
        m.imageProcessor = processor;

        // Channel tool: makes a premultiplied copy of the first picture once and shows it.
        var reader = Scenes.Add<ImageReader>("ImageReader");
        reader.sourceTexture = Resources.Load<Texture2D>(m.photoList[0]);
        reader.outputViewer = Scenes.Add<UITexture>("ImageReaderView", ui);
        reader.process = true;
    }

    /// <summary>A runner as the result screen shows it: idle, with the parts Avatar.Awake reads.</summary>
    static GameObject Runner(string name, Avatar.AvatarGender gender, UISprite crack)
    {
        var go = Scenes.Make(name);
        go.AddComponent<MeshCollections>().skins = Scenes.Skins(name, 5);
        go.AddComponent<CameoAvatar>();
        var avatar = go.AddComponent<Avatar>();
        avatar.m_gender = gender;
        avatar.m_renderer = Scenes.Add<SkinnedMeshRenderer>("Body", go.transform);
        avatar.m_animation = go.AddComponent<Animation>();
        avatar.m_uiSWindowCrack = crack;
        // Every clip and sound slot gets a placeholder named after it, as the inspector held them.
        foreach (FieldInfo f in typeof(Avatar).GetFields())
        {
            if (f.FieldType == typeof(AnimationClip)) f.SetValue(avatar, Scenes.Clip(f.Name.Substring(6)));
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
