// Stand-in for CameraFilterPack: camera image-effect components, here empty MonoBehaviours with the public fields the game sets.
using UnityEngine;

/// <summary>
/// Setting these fields changes nothing on screen here. In CameraFilterPack, each component renders
/// its effect on the camera image every frame.
/// </summary>
public class CameraFilterPack_3D_Ghost : MonoBehaviour
{
    public float GhostSize;
    public float Intensity;
}

public class CameraFilterPack_AAA_SuperComputer : MonoBehaviour
{
    public float Radius;
    public float ShapeFormula;
}

public class CameraFilterPack_AAA_SuperHexagon : MonoBehaviour
{
    public float Radius;
}

public class CameraFilterPack_Atmosphere_Rain_Pro : MonoBehaviour
{
    public float Fade;
    public float StormFlashOnOff;
}

public class CameraFilterPack_Broken_Screen : MonoBehaviour
{
    public float Fade;
}

public class CameraFilterPack_Broken_Simple : MonoBehaviour
{
    public float _Broke2;
    public float _PosX;
}

public class CameraFilterPack_Color_GrayScale : MonoBehaviour
{
    public float _Fade;
}

public class CameraFilterPack_Colors_HUE_Rotate : MonoBehaviour
{
}

public class CameraFilterPack_Distortion_Aspiration : MonoBehaviour
{
    public float Value;
}

public class CameraFilterPack_Distortion_BlackHole : MonoBehaviour
{
    public float PositionY;
    public float Size;
}

public class CameraFilterPack_Distortion_Twist : MonoBehaviour
{
    public float Distortion;
}

public class CameraFilterPack_Drawing_Manga_FlashWhite : MonoBehaviour
{
    public float Intensity;
    public float Size;
    public float Speed;
}

public class CameraFilterPack_FX_Drunk : MonoBehaviour
{
    public float Fade;
}

public class CameraFilterPack_FX_EarthQuake : MonoBehaviour
{
    public float Speed;
    public float X;
    public float Y;
}

public class CameraFilterPack_FX_Glitch1 : MonoBehaviour
{
    public float Glitch;
}

public class CameraFilterPack_TV_Tiles : MonoBehaviour
{
    public float Fade;
}

public class CameraFilterPack_TV_WideScreenHorizontal : MonoBehaviour
{
    public float Size;
    public float Smooth;
}

public class CameraFilterPack_TV_WideScreenVertical : MonoBehaviour
{
    public float Size;
    public float Smooth;
}

public class CameraFilterPack_Vision_Aura : MonoBehaviour
{
    public Color Color;
    public float PosX;
    public float PosY;
    public float Speed;
    public float Twist;
}

public class CameraFilterPack_Vision_AuraDistortion : MonoBehaviour
{
    public Color Color;
    public float PosX;
    public float PosY;
    public float Speed;
    public float Twist;
}

public class CameraFilterPack_Vision_Rainbow : MonoBehaviour
{
    public float Colors;
    public float PosX;
    public float PosY;
    public float Speed;
    public float Vision;
}

public class CameraFilterPack_Vision_Warp2 : MonoBehaviour
{
    public float Intensity;
}
