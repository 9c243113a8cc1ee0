/*
 * Drives full-screen camera effects by enabling filter components on the same GameObject and
 * animating their parameters with DOTween, then disabling them again. Start publishes the
 * component as Instance and caches each filter, so every other method depends on Start having run
 * first. Fight, GameOver, PlayGame and Resurgence each run two chained tweens and call cb between
 * them and cb2 at the end. UseMagic picks a private Magic_ method by number through reflection,
 * and that method ends by calling the stored callback through CallBack. Every effect method
 * enables its filter only for the duration of its own tweens.
 */
using UnityEngine;
using DG.Tweening;

public class CFPManager : MonoBehaviour {

    /// <summary>
    /// Stays null until Start runs, so callers must not use it earlier.
    /// </summary>
    public static CFPManager Instance{ get; private set;}

    private CameraFilterPack_Atmosphere_Rain_Pro rain_Pro;
    private CameraFilterPack_Distortion_Twist twist;
    private CameraFilterPack_Color_GrayScale grayScale;
    private CameraFilterPack_TV_WideScreenHorizontal wideScreenHorizontal;
    private CameraFilterPack_TV_WideScreenVertical wideScreenVertical;
    private CameraFilterPack_FX_EarthQuake earthQuake;
    private CameraFilterPack_FX_Glitch1 glitch1;
    private CameraFilterPack_Vision_AuraDistortion auraDistortion;
    private CameraFilterPack_Vision_Rainbow rainbow;
    private CameraFilterPack_Vision_Aura aura;
    private CameraFilterPack_Drawing_Manga_FlashWhite flashWhite;
    private CameraFilterPack_AAA_SuperHexagon superHexagon;
    private CameraFilterPack_AAA_SuperComputer superComputer;
    private CameraFilterPack_Broken_Screen screen;
    private CameraFilterPack_TV_Tiles tiles;
    private CameraFilterPack_FX_Drunk drunk;
    private CameraFilterPack_Vision_Warp2 warp2;
    private CameraFilterPack_Broken_Simple simple;
    private CameraFilterPack_Colors_HUE_Rotate rotate;
    private CameraFilterPack_Distortion_BlackHole blackHole;
    private CameraFilterPack_3D_Ghost ghost;
    private CameraFilterPack_Distortion_Aspiration aspiration;
    /// <summary>
    /// Holds the callback for the current UseMagic call; CallBack reads it when the effect
    /// finishes.
    /// </summary>
    private System.Action callbcak;
	// Use this for initialization
	void Start () {
        // GetComponent returns null for any filter not attached to this GameObject, which leaves
        // that field null.
        Instance = this;
        rain_Pro = this.gameObject.GetComponent<CameraFilterPack_Atmosphere_Rain_Pro>();
        earthQuake = this.gameObject.GetComponent<CameraFilterPack_FX_EarthQuake>();
        glitch1 = this.gameObject.GetComponent<CameraFilterPack_FX_Glitch1>();
        auraDistortion = this.gameObject.GetComponent<CameraFilterPack_Vision_AuraDistortion>();
        rainbow = this.gameObject.GetComponent<CameraFilterPack_Vision_Rainbow>();
        aura = this.gameObject.GetComponent<CameraFilterPack_Vision_Aura>();
        flashWhite = this.gameObject.GetComponent<CameraFilterPack_Drawing_Manga_FlashWhite>();
        superHexagon = this.gameObject.GetComponent<CameraFilterPack_AAA_SuperHexagon>();
        superComputer = this.gameObject.GetComponent<CameraFilterPack_AAA_SuperComputer>();
        screen = this.gameObject.GetComponent<CameraFilterPack_Broken_Screen>();
        tiles = this.gameObject.GetComponent<CameraFilterPack_TV_Tiles>();
        drunk = this.gameObject.GetComponent<CameraFilterPack_FX_Drunk>();
        warp2 = this.gameObject.GetComponent<CameraFilterPack_Vision_Warp2>();
        simple = this.gameObject.GetComponent<CameraFilterPack_Broken_Simple>();
        rotate = this.gameObject.GetComponent<CameraFilterPack_Colors_HUE_Rotate>();
        blackHole = this.gameObject.GetComponent<CameraFilterPack_Distortion_BlackHole>();
        ghost = this.gameObject.GetComponent<CameraFilterPack_3D_Ghost>();
        aspiration = this.gameObject.GetComponent<CameraFilterPack_Distortion_Aspiration>();
        twist = this.gameObject.GetComponent<CameraFilterPack_Distortion_Twist>();
        grayScale = this.gameObject.GetComponent<CameraFilterPack_Color_GrayScale>();
        wideScreenHorizontal = this.gameObject.GetComponent<CameraFilterPack_TV_WideScreenHorizontal>();
        wideScreenVertical = this.gameObject.GetComponent<CameraFilterPack_TV_WideScreenVertical>();
    }

    /// <summary>
    /// Moves the rain fade one 0.1 step up or down at random, then tweens it there over 2 seconds.
    /// </summary>
    void SetRain()
    {
        float minfade = 0.2f;
        float maxfade = 0.8f;

        float initfade = rain_Pro.Fade;
        float newfade = initfade;

        // Random.Range with int arguments excludes its upper bound, so this branch is taken for 0
        // and the else branch for 1.
        if (Random.Range(0, 2) == 0)
        {
            // Only the branch that is taken is clamped. For example, fade 0.25 goes down to 0.15
            // and is clamped to 0.2, while fade 1.0 goes down to 0.9 and is left unclamped.
            newfade -= 0.1f;
            if (newfade < minfade)
            {
                newfade = minfade;
            }
        }else
        {
            newfade += 0.1f;
            if(newfade > maxfade)
            {
                newfade = maxfade;
            }
        }

        // Bands share their edges and the first match wins, so 0.55 gets 0. Any value from 0.15 up
        // to 0.55 turns the storm flash off, and values above 0.55 up to 0.85 turn it on. For
        // example, 0.75 plus 0.1 is clamped to 0.8 and gets 1. A value outside 0.15 to 0.85, such
        // as 0.9, leaves StormFlashOnOff unchanged.
        if(newfade >= 0.15f && newfade <= 0.25f)
        {
            rain_Pro.StormFlashOnOff = 0f;
        }
        else if (newfade >= 0.25f && newfade <= 0.35f)
        {
            rain_Pro.StormFlashOnOff = 0f;
        }
        else if (newfade >= 0.35f && newfade <= 0.45f)
        {
            rain_Pro.StormFlashOnOff = 0f;
        }
        else if (newfade >= 0.45f && newfade <= 0.55f)
        {
            rain_Pro.StormFlashOnOff = 0f;
        }
        else if (newfade >= 0.55f && newfade <= 0.65f)
        {
            rain_Pro.StormFlashOnOff = 1f;
        }
        else if (newfade >= 0.65f && newfade <= 0.75f)
        {
            rain_Pro.StormFlashOnOff = 1f;
        }
        else if (newfade >= 0.75f && newfade <= 0.85f)
        {
            rain_Pro.StormFlashOnOff = 1f;
        }


        // The getter returns the captured starting fade, so the tween runs from initfade to
        // newfade.
        DOTween.To(delegate ()
        {
            return initfade;
        }, delegate (float x)
        {
            rain_Pro.Fade = x;
        }, newfade, 2f);
    }

    /// <summary>
    /// Drives one progress value x from 0 to 1 over 0.6 seconds. The bars' softness goes from 0 to
    /// 0.4 while Size shrinks from 1 to 0, so the Size of 0.8 set above is replaced on the first
    /// update. Then cb runs.
    /// </summary>
    public void Fight(System.Action cb, System.Action cb2)
    {
        wideScreenVertical.enabled = true;
        wideScreenVertical.Size = 0.8f;
        wideScreenVertical.Smooth = 0.001f;

        DOTween.To(delegate ()
        {
            return 0f;
        }, delegate (float x)
        {
            wideScreenVertical.Smooth = x * 0.4f;
            wideScreenVertical.Size = 1f - x;
        }, 1f, 0.6f).OnComplete(delegate ()
        {
            cb();
            // Takes x from 0.4 to 0.001 over 0.4 seconds, so Size goes from 0 back to 0.798. The
            // filter is disabled before cb2 runs.
            DOTween.To(delegate ()
            {
                return 0.4f;
            }, delegate (float x)
            {
                wideScreenVertical.Smooth = x;
                wideScreenVertical.Size = 0.8f - x * 2;
            }, 0.001f, 0.4f).OnComplete(delegate ()
            {
                wideScreenVertical.enabled = false;
                cb2();
            });
        });
    }

    /// <summary>
    /// Fades to grayscale over 2 seconds while the horizontal bars soften from 0 to 0.4. Size stays
    /// at 0.8 for the whole effect.
    /// </summary>
    public void GameOver(System.Action cb, System.Action cb2)
    {
        grayScale.enabled = true;
        grayScale._Fade = 0;

        wideScreenHorizontal.enabled = true;
        wideScreenHorizontal.Size = 0.8f;
        wideScreenHorizontal.Smooth = 0.001f;

        DOTween.To(delegate ()
        {
            return 0f;
        }, delegate (float x)
        {
            grayScale._Fade = x;
            wideScreenHorizontal.Smooth = x * 0.4f;
        }, 1f, 2f).OnComplete(delegate ()
        {
            // Sharpens the bars back to 0.001 over 0.5 seconds, then disables both filters. After
            // that, cb and cb2 run one after the other with no gap.
            DOTween.To(delegate ()
            {
                return 0.4f;
            }, delegate (float x)
            {
                wideScreenHorizontal.Smooth = x;
            }, 0.001f, 0.5f).OnComplete(delegate ()
            {
                wideScreenHorizontal.enabled = false;
                grayScale.enabled = false;
                cb();
                cb2();
            });
        });
    }

    public void PlayGame(System.Action cb, System.Action cb2)
    {
        twist.enabled = true;
        twist.Distortion = 0;

        // Turns the random 0 or 1 into -1 or 1, so the twist turns either way with equal chance.
        int direction = Random.Range(0, 2);
        if(direction == 0)
        {
            direction = -1;
        }

        // Half of this angle is about 1.57, so Distortion goes from 0 to plus or minus 1.57 in 1
        // second, cb runs, and then Distortion returns to 0 in 0.5 seconds.
        float angle = 3.14f;
        DOTween.To(delegate() {
            return 0f;
        }, delegate (float x)
        {
            twist.Distortion = x;
        }, angle * 0.5f * direction, 1f).OnComplete(delegate()
        {
            cb();
            DOTween.To(delegate ()
            {
                return angle * 0.5f * direction;
            }, delegate (float x)
            {
                twist.Distortion = x;
            }, 0, 0.5f).OnComplete(delegate ()
            {
                // cb2 runs before the twist is disabled.
                cb2();
                twist.enabled = false;
            });
        });
    }

    public void Resurgence(System.Action cb, System.Action cb2)
    {
        aspiration.enabled = true;
        aspiration.Value = 1;

        // After a 0.1 second delay, Value goes from 1 to 0.2 over 1 second. cb runs at about 1.1
        // seconds, then Value returns to 1 over 0.2 seconds, the filter is disabled and cb2 runs.
        DOTween.To(delegate() {
            return 1f;
        }, delegate (float x)
        {
            aspiration.Value = x;
        }, 0.2f, 1f).SetDelay(0.1f).OnComplete(delegate ()
        {
            cb();
            DOTween.To(delegate () {
                return 0.2f;
            }, delegate (float x) {
                aspiration.Value = x;
            }, 1f, 0.2f).OnComplete(delegate()
            {
                aspiration.enabled = false;
                cb2();
            });
        });
    }

    /// <summary>
    /// Builds the method name from the number, so 504 resolves to Magic_504. Only private or other
    /// non-public instance methods match.
    /// </summary>
    public void UseMagic(int magicSysId,System.Action cb)
    {
        // Stored before the lookup. If no Magic_ method exists for the number, nothing is invoked
        // and the callback is never called. A second call before the first effect ends replaces
        // the stored callback, so only the newest one runs at the end.
        callbcak = cb;
        var method = this.GetType().GetMethod("Magic_" + magicSysId.ToString(), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        if(method != null)
        {
            // No arguments are passed, which fits because every Magic_ method takes no parameters.
            method.Invoke(this, null);
        }
    }

    private void CallBack()
    {
        if(callbcak != null)
        {
            callbcak();
        }
    }

    /// <summary>
    /// Gives 505 the same effect as 504.
    /// </summary>
    void Magic_505()
    {
        Magic_504();
    }

    /// <summary>
    /// Intensity reaches 1 in 0.2 seconds while GhostSize grows from 1 to 1.5 over 1.2 seconds.
    /// </summary>
    void Magic_305()
    {

        ghost.enabled = true;
        DOTween.To(delegate () {
            return 0f;
        }, delegate (float x) {
            ghost.Intensity = x;
        }, 1f, 0.2f);
        DOTween.To(delegate () {
            return 1f;
        }, delegate (float x) {
            ghost.GhostSize = x;
        }, 1.5f, 1.2f).OnComplete(delegate () {
            // Brings GhostSize back to 1 over 0.8 seconds. The fade-out of Intensity below waits
            // 0.6 seconds and lasts 0.2, so both tweens end together at 2 seconds, which is when
            // the filter is disabled and the callback runs.
            DOTween.To(delegate () {
                return 1.5f;
            }, delegate (float x) {
                ghost.GhostSize = x;
            }, 1f, 0.8f).OnComplete(delegate () {
                ghost.enabled = false;
                CallBack();
            });
            DOTween.To(delegate () {
                return 1f;
            }, delegate (float x) {
                ghost.Intensity = x;
            }, 0f, 0.2f).SetDelay(0.6f);
        });
    }

    /// <summary>
    /// Enables the hue rotation together with the black hole for the whole effect.
    /// </summary>
    void Magic_408()
    {
        rotate.enabled = true;
        blackHole.enabled = true;
        blackHole.PositionY = 1f;
        blackHole.Size = -1;

        // These three tweens run at the same time. Size opens from -1 to 0.2 in 0.2 seconds, the
        // position sweeps from 1 to -1 over 1 second, and Size closes back to -1 from 0.8 to 1.0
        // seconds, which matches the moment the sweep completes and both filters turn off.
        DOTween.To(delegate ()
        {
            return -1f;
        }, delegate (float x)
        {
            blackHole.Size = x;
        }, 0.2f, 0.2f);

        DOTween.To(delegate ()
        {
            return 1f;
        }, delegate (float x)
        {
            blackHole.PositionY = x;
        }, -1f, 1f).OnComplete(delegate ()
        {
            blackHole.enabled = false;
            rotate.enabled = false;
            CallBack();
        });

        DOTween.To(delegate ()
        {
            return 0.2f;
        }, delegate (float x)
        {
            blackHole.Size = x;
        }, -1f, 0.2f).SetDelay(0.8f);
    }

    void Magic_203()
    {
        simple._Broke2 = 0;
        simple._PosX = 0;
        simple.enabled = true;
        // Breakage and offset rise together from 0 to 1 over 1.5 seconds. The second tween waits
        // 1.5 seconds and then brings both back to 0, so the callback runs at 3 seconds.
        DOTween.To(delegate ()
        {
            return 0f;
        }, delegate (float x)
        {
            simple._Broke2 = x;
            simple._PosX = x;
        }, 1f, 1.5f);

        DOTween.To(delegate ()
        {
            return 1f;
        }, delegate (float x)
        {
            simple._Broke2 = x;
            simple._PosX = x;
        }, 0f, 1.5f).SetDelay(1.5f).OnComplete(delegate () {
            simple.enabled = false;
            CallBack();
        });
    }

    void Magic_310()
    {
        warp2.Intensity = 0;
        warp2.enabled = true;
        // Reaches intensity 2 in 0.5 seconds and holds it until the 3 second delay ends. It is
        // back at 0 and the callback runs at 3.5 seconds.
        DOTween.To(delegate ()
        {
            return 0f;
        }, delegate (float x)
        {
            warp2.Intensity = x;
        }, 2, 0.5f);

        DOTween.To(delegate ()
        {
            return 2f;
        }, delegate (float x)
        {
            warp2.Intensity = x;
        }, 0f, 0.5f).SetDelay(3f).OnComplete(delegate () {
            warp2.enabled = false;
            CallBack();
        });
    }

    void Magic_304()
    {
        drunk.Fade = 0;
        drunk.enabled = true;
        // Fades in over 0.5 seconds and holds until 2.5 seconds. It has faded out by 3 seconds,
        // when the callback runs.
        DOTween.To(delegate ()
        {
            return 0f;
        }, delegate (float x)
        {
            drunk.Fade = x;
        }, 1, 0.5f);

        DOTween.To(delegate ()
        {
            return 1f;
        }, delegate (float x)
        {
            drunk.Fade = x;
        }, 0f, 0.5f).SetDelay(2.5f).OnComplete(delegate () {
            drunk.enabled = false;
            CallBack();
        });
    }

    void Magic_306()
    {
        tiles.Fade = 0;
        tiles.enabled = true;
        // Fades in over 1 second and fades out from 1.5 to 2 seconds.
        DOTween.To(delegate ()
        {
            return 0f;
        }, delegate (float x)
        {
            tiles.Fade = x;
        }, 1, 1f);

        DOTween.To(delegate ()
        {
            return 1f;
        }, delegate (float x)
        {
            tiles.Fade = x;
        }, 0f, 0.5f).SetDelay(1.5f).OnComplete(delegate () {
            tiles.enabled = false;
            CallBack();
        });
    }

    void Magic_507()
    {
        screen.Fade = 0;
        screen.enabled = true;
        // Both fades take 0.05 seconds, so the broken screen appears almost at once, stays for
        // about 1 second, and the callback runs at about 1.05 seconds.
        DOTween.To(delegate ()
        {
            return 0f;
        }, delegate (float x)
        {
            screen.Fade = x;
        }, 1, 0.05f);

        DOTween.To(delegate ()
        {
            return 1f;
        }, delegate (float x)
        {
            screen.Fade = x;
        }, 0f, 0.05f).SetDelay(1).OnComplete(delegate () {
            screen.enabled = false;
            CallBack();
        });
    }

    /// <summary>
    /// Same timing as Magic_504: Radius closes from 1 to 0 over 2 seconds and reopens by 2.5
    /// seconds. The only difference is ShapeFormula -5 instead of 10.
    /// </summary>
    void Magic_405()
    {
        superComputer.ShapeFormula = -5;
        superComputer.Radius = 1;
        superComputer.enabled = true;
        DOTween.To(delegate ()
        {
            return 1f;
        }, delegate (float x)
        {
            superComputer.Radius = x;
        }, 0f, 2f);

        DOTween.To(delegate ()
        {
            return 0f;
        }, delegate (float x)
        {
            superComputer.Radius = x;
        }, 1f, 0.5f).SetDelay(2).OnComplete(delegate () {
            superComputer.enabled = false;
            CallBack();
        });
    }

    void Magic_504()
    {
        superComputer.ShapeFormula = 10;
        superComputer.Radius = 1;
        superComputer.enabled = true;
        DOTween.To(delegate ()
        {
            return 1f;
        }, delegate (float x)
        {
            superComputer.Radius = x;
        }, 0f, 2f);

        DOTween.To(delegate ()
        {
            return 0f;
        }, delegate (float x)
        {
            superComputer.Radius = x;
        }, 1f, 0.5f).SetDelay(2).OnComplete(delegate () {
            superComputer.enabled = false;
            CallBack();
        });
    }

    /// <summary>
    /// Radius is set to 1, but the first tween's getter returns 0.7, so the tween runs from 0.7 to
    /// -0.5 over 2 seconds. The second tween returns it to 0.7 by 2.5 seconds.
    /// </summary>
    void Magic_506()
    {
        superHexagon.Radius = 1;
        superHexagon.enabled = true;
        DOTween.To(delegate ()
        {
            return 0.7f;
        }, delegate (float x)
        {
            superHexagon.Radius = x;
        }, -0.5f, 2f);

        DOTween.To(delegate ()
        {
            return -0.5f;
        }, delegate (float x)
        {
            superHexagon.Radius = x;
        }, 0.7f, 0.5f).SetDelay(2).OnComplete(delegate () {
            superHexagon.enabled = false;
            CallBack();
        });
    }

    void Magic_307()
    {
        flashWhite.Size = 1;
        flashWhite.Speed = 0;
        flashWhite.Intensity = 0;
        flashWhite.enabled = true;

        // Int getter and setter, so Speed climbs in whole steps from 0 to 16 over 3 seconds. It
        // ends at the same moment the intensity fade-out finishes and the callback runs.
        DOTween.To(delegate ()
        {
            return 0;
        }, delegate (int x)
        {
            flashWhite.Speed = x;
        }, 16, 3f);

        DOTween.To(delegate ()
        {
            return 0f;
        }, delegate (float x)
        {
            flashWhite.Intensity = x;
        }, 1f, 0.5f);

        DOTween.To(delegate ()
        {
            return 1f;
        }, delegate (float x)
        {
            flashWhite.Intensity = x;
        }, 0f, 1f).SetDelay(2).OnComplete(delegate () {
            flashWhite.enabled = false;
            CallBack();
        });
    }

    void Magic_404()
    {
        aura.Speed = 1;
        aura.PosX = 0.5f;
        aura.PosY = 0.5f;
        aura.Color = Color.white;
        aura.Twist = 0.1f;
        aura.enabled = true;

        // Twist grows from 0.1 to 2 over 1.5 seconds, then returns to 0.1 between 1.5 and 2
        // seconds.
        DOTween.To(delegate ()
        {
            return 0.1f;
        }, delegate (float x)
        {
            aura.Twist = x;
        }, 2, 1.5f);

        DOTween.To(delegate ()
        {
            return 2f;
        }, delegate (float x)
        {
            aura.Twist = x;
        }, 0.1f, 0.5f).SetDelay(1.5f).OnComplete(delegate () {
            aura.enabled = false;
            CallBack();
        });
    }

    void Magic_303()
    {
        rainbow.Speed = 1f;
        rainbow.PosX = 0.5f;
        rainbow.PosY = 0.5f;
        rainbow.Colors = 0.5f;
        rainbow.Vision = 0.9f;
        rainbow.enabled = true;

        // Vision narrows from 0.9 to 0.5 in 1 second. The second tween starts at 2 seconds with
        // Vision at 0.4 and reaches 0.9 at 3 seconds, which is when the filter is disabled and the
        // callback runs.
        DOTween.To(delegate ()
        {
            return 0.9f;
        }, delegate (float x)
        {
            rainbow.Vision = x;
        }, 0.5f, 1f);

        DOTween.To(delegate ()
        {
            return 0.4f;
        }, delegate (float x)
        {
            rainbow.Vision = x;
        }, 0.9f, 1f).SetDelay(2).OnComplete(delegate () {
            rainbow.enabled = false;
            CallBack();
        });
    }

    void Magic_402()
    {
        auraDistortion.Twist = 0.05f;
        auraDistortion.Speed = 4;
        auraDistortion.Color = Color.white;
        auraDistortion.PosX = 0;
        auraDistortion.PosY = 0;
        auraDistortion.enabled = true;

        // Twist grows from 0.05 to 0.5 over 2 seconds, then goes back down over 0.4 seconds, so
        // the callback runs at 2.4 seconds.
        DOTween.To(delegate ()
        {
            return 0.05f;
        }, delegate (float x)
        {
            auraDistortion.Twist = x;
        }, 0.5f, 2f);

        DOTween.To(delegate ()
        {
            return 0.5f;
        }, delegate (float x)
        {
            auraDistortion.Twist = x;
        }, 0.05f, 0.4f).SetDelay(2).OnComplete(delegate () {
            auraDistortion.enabled = false;
            CallBack();
        });
    }

    void Magic_501()
    {
        // The shake starts at once, and the 0.3 glitch is set here so it is in place when the
        // glitch filter is enabled later.
        earthQuake.Speed = 15;
        earthQuake.X = 0.01f;
        earthQuake.Y = 0.01f;
        glitch1.Glitch = 0.3f;
        earthQuake.enabled = true;
        // The glitch is staged through TweenerManager.DelayDo at 0.5 and 2.5 seconds, inside the
        // shake. The final step at 3 seconds turns off both filters and runs the callback.
        TweenerManager.DelayDo(0.5f, delegate()
        {
            glitch1.enabled = true;
        }, false);
        TweenerManager.DelayDo(2.5f, delegate ()
        {
            glitch1.enabled = false;
        }, false);
        TweenerManager.DelayDo(3f, delegate ()
        {
            earthQuake.enabled = false;
            glitch1.enabled = false;
            CallBack();
        }, false);
    }
}
