/*
 * Plays one-shot sound effects from a pool of AudioSource components, plays one looping music
 * track and controls global volume. Awake builds an AudioManager/Music/Effect object tree under
 * this singleton, adds the music source and applies the saved mute setting. It also starts an
 * endless one-second tween, and each cycle of that tween returns finished effect sources to the
 * idle pool. Each effect takes a source from GetAudioSource, and RecycleAudioSource moves it back
 * once it stops playing.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Assertions;
using UnityEngine.Assertions.Must;

public class AudioManager : MonoSingleton<AudioManager>
{
    GameObject aRoot;
    GameObject mRoot;
    GameObject eRoot;
    AudioSource musicAudioSource;
    List<AudioSource> unuseAudioSource = new List<AudioSource>();
    List<AudioSource> useAudioSource = new List<AudioSource>();
    private int musicType = 0;
    Tweener musicTweener;
    Tweener musicTweener_end;
    Tweener setMusicTweener;
    private float tempAudioVolume = 0;
    void Awake()
    {
        aRoot = new GameObject("AudioManager");
        aRoot.transform.SetParent(this.transform);
        mRoot = new GameObject("Music");
        eRoot = new GameObject("Effect");
        mRoot.transform.SetParent(aRoot.transform);
        eRoot.transform.SetParent(aRoot.transform);
        // The tweened value is ignored; only OnStepComplete matters, and it runs
        // RecycleAudioSource once per second for as long as the tween lives.
        DOTween.To(()=>{ return 0;},(m)=>{ },0,1).SetLoops(-1).OnStepComplete(RecycleAudioSource);
        musicAudioSource = mRoot.AddComponent<AudioSource>();
        SetMute(DataManager.userData.MusicMute(), false);
    }

    /// <summary>
    /// Sets AudioListener.volume, which mutes music and effects alike. With fade it tweens the
    /// volume to 0 or 1 over one second, first killing any earlier fade so that two tweens do not
    /// fight over the volume.
    /// </summary>
    public void SetMute(bool ban, bool fade = true)
    {
        if (fade)
        {
            if (setMusicTweener != null)
            {
                setMusicTweener.Kill();
            }

            float value = ban ? 0f : 1f;
            setMusicTweener = DOTween.To(() => { return AudioListener.volume; }, (m) => { AudioListener.volume = m; }, value, 1);
            return;
        }
        
        AudioListener.volume = ban ? 0 : 1;
    }

    public void PlayClick()
    {
        PlayEffect(AudioName.点击);
    }

    public void PlayClick2()
    {
        PlayEffect(AudioName.点击2, 0.5f);
    }

    public void PlayClick3()
    {
        PlayEffect(AudioName.点击3);
    }

    public void PlayClickBox()
    {
        PlayEffect(AudioName.点击宝箱);
    }

    public void PlayError()
    {
        PlayEffect(AudioName.错误);
    }

    public void PlaySwitch()
    {
        PlayEffect(AudioName.翻页);
    }

    public void PlayFresh()
    {
        PlayEffect(AudioName.刷新);
    }

    public void PlayUnlock()
    {
        PlayEffect(AudioName.解锁);
    }

    public void PlayGame()
    {
        PlayEffect(AudioName.开始游戏);
    }

    public void PlayUpSolider()
    {
        PlayEffect(AudioName.升级队伍);
    }

    public void PlayGet()
    {
        PlayEffect(AudioName.获得货币, 0.5f);
    }

    public void PlayGetHeroTreasure()
    {
        PlayEffect(AudioName.获得英雄宝物);
    }

    public void PlayExcited()
    {
        PlayEffect(AudioName.兴奋);
    }

    public void PlayFear()
    {
        PlayEffect(AudioName.恐惧);
    }

    public void PlayResurgence()
    {
        PlayEffect(AudioName.复活);
    }

    public void PlayDie()
    {
        PlayEffect(AudioName.死亡);
    }

    public void PlayHeroUpLevel()
    {
        PlayEffect(AudioName.人物升级);
    }

    public void PlayUseMagic(int type)
    {

    }

    public void PlayFight()
    {
        PlayEffect(AudioName.开始战斗, 0.3f);
    }

    public void PlayGrass()
    {

        // Integer Random.Range excludes its upper bound, so index runs from 1 to 9.
        int index = Random.Range(1, 10);
        PlayEffect(string.Format("Grass1 {0}-Audio", index));
    }

    public void PlayStand()
    {
        PlayEffect(AudioName.待命, 0.4f);
    }

    public void PlayAttack()
    {
        // Excluding the upper bound, this picks 1 to 15.
        int index = Random.Range(1, 16);

        PlayEffect("HammerImpact" + index, 0.5f);
    }

    public void PlayGameOver(bool isWin)
    {
        if (isWin)
        {
            PlayEffect("胜利", 0.4f);
        }
        else
        {
            // Excluding the upper bound, this picks 1 to 3.
            int index = Random.Range(1, 4);
            PlayEffect(string.Format("game_over_{0}", index));
        }
    }

    public void PlayEffect(AudioName name,float volume = 1)
    {
        PlayEffect(name.ToString(),volume);
    }

    /// <summary>
    /// The clip is loaded by name through Pooler, and each call takes its own pooled source, so
    /// effects that overlap in time do not cut each other off.
    /// </summary>
    private void PlayEffect(string name, float volume = 1)
    {
        AudioClip clip = Pooler.GetResource<AudioClip>(name);
        AudioSource audioSource = GetAudioSource();
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.Play();
    }

    /// <summary>
    /// Maps 0 to PlayError, 1 to PlayGet, 2 to PlayUpSolider and 3 to PlayGetHeroTreasure; any
    /// other value plays nothing.
    /// </summary>
    public void PlayByType(int playType)
    {
        switch (playType)
        {
            case 0:
                this.PlayError();
                break;
            case 1:
                this.PlayGet();
                break;
            case 2:
                this.PlayUpSolider();
                break;
            case 3:
                this.PlayGetHeroTreasure();
                break;
            default:
                break;
        }
    }

    public void PlayMainMusic()
    {
        PlayMusic(1);
    }

    public void PlayMapMusic()
    {
        PlayMusic(2);
    }

    public void PlayFightMusic()
    {
        PlayMusic(3);
    }

    /// <summary>
    /// Asking for the type that is already playing does nothing, so the current track is not
    /// restarted.
    /// </summary>
    void PlayMusic(int type)
    {
        if (type == this.musicType) return;
        this.musicType = type;
        SwitchMusci();
    }

    /// <summary>
    /// Types other than 1, 2 and 3 fall back to MainMusic. Every track plays looped at volume 0.3.
    /// </summary>
    void SwitchMusci()
    {
        string clipPath = "MainMusic";
        float volume = 0.3f;

        if (musicType == 1)
        {
            clipPath = "MainMusic";
        }
        else if (musicType == 2)
        {
            clipPath = "MapMusic";
        }
        else if (musicType == 3)
        {
            clipPath = "BattleMusic";
        }

        musicAudioSource.Stop();
        musicAudioSource.clip = Pooler.GetResource<AudioClip>(clipPath);
        musicAudioSource.volume = volume;
        musicAudioSource.loop = true;
        musicAudioSource.Play();
    }


    /// <summary>
    /// Idle sources are reused from the front of the list. When none is idle, a new component is
    /// added to the Effect object, so the pool only grows and never shrinks.
    /// </summary>
    AudioSource GetAudioSource()
    {
        AudioSource aSource = null;
        if (unuseAudioSource.Count > 0)
        {
            aSource = unuseAudioSource[0];
            unuseAudioSource.RemoveAt(0);
        }
        else
        {
            aSource = eRoot.AddComponent<AudioSource>();
        }
        useAudioSource.Add(aSource);
        return aSource;
    }

    /// <summary>
    /// Walks backwards so that RemoveAt does not shift entries the loop has not visited yet.
    /// </summary>
    void RecycleAudioSource()
    {
        for (int i = useAudioSource.Count - 1; i >= 0; i--)
        {
            AudioSource aSource = useAudioSource[i];
            if (!aSource.isPlaying)
            {
                useAudioSource.RemoveAt(i);
                unuseAudioSource.Add(aSource);
            }
        }
    }
}
