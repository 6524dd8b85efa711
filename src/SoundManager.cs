/*
 * Keeps one persistent player for BGM, ME and SE tracks from SoundData, each channel with its own
 * AudioSource or pool. At play time the volume is MasterVolume times the track volume. An ME stops
 * every SE, plays as a one-shot and pauses a playing BGM for the clip's length. Each SE takes a
 * pooled source chosen by FindPlayableSEAudioSource. Mute flags combine each channel with the
 * master flag. Delays go through WaitCoroutine in sixtieths of a second.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Data;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// BGM・ME・SEの再生を管理する（シーンをまたいで保持）
/// </summary>
public class SoundManager : SingletonDontDestroy<SoundManager>
{
    //サウンドの種類
    public enum SoundType
    {
        BGM = 0,
        ME = 1,
        SE = 2,
    }

    //サウンドデータ
    [SerializeField]
    private SoundData soundData;

    //BGM用のAudioSource
    [SerializeField]
    private AudioSource _bgmAudioSource;

    //ME用のAudioSource
    [SerializeField]
    private AudioSource _meAudioSource;

    //SE用のAudioSource
    [SerializeField]
    private List<AudioSource> _seAudioSources;

    [SerializeField]
    private bool _isSEPlayIngLimit;

    //全体の音量
    [SerializeField]
    [Range(0f, 1f)]
    private float _masterVolume = 1f;

    //全体のミュート
    [SerializeField]
    private bool _isMasterMuted;

    private bool _isBgmMuted;

    private bool _isSEMuted;

    //プロパティ--------------------------
    public SoundData SoundData
    {
        get { return soundData; }
        set { soundData = value; }
    }

    public AudioSource BgmAudioSource
    {
        get { return _bgmAudioSource; }
        set { _bgmAudioSource = value; }
    }

    public AudioSource MeAudioSource
    {
        get { return _meAudioSource; }
        set { _meAudioSource = value; }
    }

    public List<AudioSource> SEAudioSources
    {
        get { return _seAudioSources; }
        set { _seAudioSources = value; }
    }

    public bool IsSEPlayIngLimit
    {
        get { return _isSEPlayIngLimit; }
    }

    public float MasterVolume
    {
        get { return _masterVolume; }
        set { _masterVolume = value; }
    }

    public bool IsMasterMuted
    {
        get { return _isMasterMuted; }
        set
        {
            // Reassigning each channel flag to itself reruns those setters, so every source's mute
            // is recomputed as channel OR master.
            _isMasterMuted = value;
            //各ミュート状態に反映
            IsBgmMuted = _isBgmMuted;
            IsSEMuted = _isSEMuted;
        }
    }

    public bool IsBgmMuted
    {
        get { return _isBgmMuted; }
        set
        {
            _isBgmMuted = value;
            // The ME source follows the BGM mute flag, not the SE one.
            BgmAudioSource.mute = _isBgmMuted | IsMasterMuted;
            MeAudioSource.mute = _isBgmMuted | IsMasterMuted;
        }
    }

    public bool IsSEMuted
    {
        get { return _isSEMuted; }
        set
        {
            _isSEMuted = value;
            // Applied to every pooled SE source, so the pool must be assigned before this runs.
            foreach (AudioSource source in SEAudioSources)
            {
                source.mute = _isSEMuted | IsMasterMuted;
            }
        }
    }
    //-------------------------------------

    public bool IsPlayingBGM()
    {
        return _bgmAudioSource.isPlaying;
    }

    public bool IsPlayingME()
    {
        return _meAudioSource.isPlaying;
    }

    public bool IsPlayingSE()
    {
        foreach (AudioSource source in SEAudioSources)
        {
            if (source.isPlaying)
                return true;
        }
        return false;
    }

    public override void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// SEの再生時間の取得
    /// </summary>
    public float SEPlayTime(int no)
    {
        // The index is not range-checked; an index past the list throws.
        return SoundData.SETracks[no].AudioClip.length;
    }

    public float SEPlayTime(string name)
    {
        // Find returns null for an unknown name, so an unknown name throws here.
        return SoundData.SETracks.Find(x => x.Name == name).AudioClip.length;
    }

    /// <summary>
    /// MEの再生時間の取得
    /// </summary>
    public float MEPlayTime(int no)
    {
        return SoundData.METracks[no].AudioClip.length;
    }

    public float MEPlayTime(string name)
    {
        return SoundData.METracks.Find(x => x.Name == name).AudioClip.length;
    }

    /// <summary>
    /// BGMの再生
    /// </summary>
    public void PlayBGM(int no)
    {
        // Indices past the end and tracks without a clip are ignored. Otherwise the BGM source's
        // clip is replaced and playback restarts from the beginning.
        if (SoundData.BgmTracks.Count > no && SoundData.BgmTracks[no].AudioClip)
        {
            // Example: MasterVolume 0.5 and track volume 0.8 give 0.4.
            BgmAudioSource.volume = MasterVolume * SoundData.BgmTracks[no].Volume;
            BgmAudioSource.clip = SoundData.BgmTracks[no].AudioClip;
            BgmAudioSource.Play();
        }
    }

    public void PlayBGM(string name)
    {
        // An empty list or an unknown name does nothing.
        if (SoundData.BgmTracks.Count < 1)
            return;

        SoundTrack track = SoundData.BgmTracks.Find(x => x.Name == name);
        if (track != null)
        {
            BgmAudioSource.volume = MasterVolume * track.Volume;
            BgmAudioSource.clip = track.AudioClip;
            BgmAudioSource.Play();
        }
    }

    /// <summary>
    /// すべての音を停止
    /// </summary>
    public void Stop()
    {
        StopBGM();
        StopME();
        StopSE();
    }

    public void StopBGM()
    {
        BgmAudioSource.Stop();
    }

    public void StopME()
    {
        MeAudioSource.Stop();
    }

    public void StopSE()
    {
        foreach (AudioSource source in SEAudioSources)
        {
            source.Stop();
        }
    }

    public void PauseBGM()
    {
        BgmAudioSource.Pause();
    }

    public void UnPauseBGM()
    {
        BgmAudioSource.UnPause();
    }

    /// <summary>
    /// MEの再生（再生中のBGMは一時停止する）
    /// </summary>
    public void PlayME(int no)
    {
        if (SoundData.METracks.Count <= no)
            return;

        SoundTrack track = soundData.METracks[no];
        if (!track.AudioClip)
            return;

        // Every SE is cut before the ME starts.
        StopSE();
        // PlayOneShot leaves the source's clip unchanged, and IsPlayingME reports true while the
        // one-shot plays.
        MeAudioSource.PlayOneShot(track.AudioClip, MasterVolume * track.Volume);
        // Only a playing BGM is paused; one that is paused or stopped is left as it is after the
        // ME.
        if (BgmAudioSource.isPlaying)
        {
            PauseBGM();
            // The BGM is paused for the clip length; WaitCoroutine counts in sixtieths of a
            // second.
            StartCoroutine(WaitCoroutine(track.AudioClip.length * 60f, () =>
            {
                // Resumes while the source is still paused; one restarted meanwhile plays on.
                if (!BgmAudioSource.isPlaying)
                    UnPauseBGM();
            }));
        }
    }

    /// <summary>
    /// Same steps as the index version; an unknown name or a track without a clip does nothing.
    /// </summary>
    public void PlayME(string name)
    {
        if (SoundData.METracks.Count < 1)
            return;

        SoundTrack track = SoundData.METracks.Find(x => x.Name == name);
        if (track == null || !track.AudioClip)
            return;

        StopSE();
        MeAudioSource.PlayOneShot(track.AudioClip, MasterVolume * track.Volume);
        if (BgmAudioSource.isPlaying)
        {
            PauseBGM();
            StartCoroutine(WaitCoroutine(track.AudioClip.length * 60f, () =>
            {
                if (!BgmAudioSource.isPlaying)
                    UnPauseBGM();
            }));
        }
    }

    /// <summary>
    /// SEを再生できるAudioSourceを探す
    /// 空きがなければ一番長く再生しているものを返す
    /// </summary>
    public AudioSource FindPlayableSEAudioSource(SoundTrack track)
    {
        // Returns the first idle source. If all are busy, it takes the one that has played
        // longest, skipping any that started this same clip at time 0. Example: times [0 with the
        // same clip, 1.2, 0.5] leave source 0 out, then choose source 1. If every source is
        // skipped the result is null and nothing plays. The list must not be empty.
        if (!SEAudioSources[0].isPlaying)
            return SEAudioSources[0];

        AudioSource playableSource = SEAudioSources[0];
        float maxTime = SEAudioSources[0].time;
        //同じSEを同時に再生し始めている場合は対象外
        if (maxTime == 0f && track.AudioClip == SEAudioSources[0].clip)
            playableSource = null;

        for (int i = 1; i < SEAudioSources.Count; i++)
        {
            if (!SEAudioSources[i].isPlaying)
                return SEAudioSources[i];

            if (SEAudioSources[i].time == 0f && track.AudioClip == SEAudioSources[i].clip)
                continue;

            if (maxTime < SEAudioSources[i].time)
            {
                maxTime = SEAudioSources[i].time;
                playableSource = SEAudioSources[i];
            }
        }
        return playableSource;
    }

    private void PlaySE(SoundTrack track)
    {
        if (!track.AudioClip)
            return;

        AudioSource source = FindPlayableSEAudioSource(track);
        if (source)
        {
            // Reusing a busy source cuts the SE it was playing.
            source.volume = MasterVolume * track.Volume;
            source.clip = track.AudioClip;
            source.Play();
        }
    }

    /// <summary>
    /// SEの再生
    /// </summary>
    public void PlaySE(int no)
    {
        if (SoundData.SETracks.Count <= no)
            return;

        SoundTrack track = SoundData.SETracks[no];
        if (track.AudioClip)
            PlaySE(track);
    }

    /// <summary>
    /// The delay is in sixtieths of a second, so 30 waits 0.5 s. The clip is checked now and the
    /// track is captured for later.
    /// </summary>
    public void PlaySE(int no, int delayTime)
    {
        if (SoundData.SETracks.Count <= no)
            return;

        SoundTrack track = soundData.SETracks[no];
        if (track.AudioClip)
            StartCoroutine(WaitCoroutine(delayTime, () => { PlaySE(track); }));
    }

    public void PlaySE(string name)
    {
        if (SoundData.SETracks.Count < 1)
            return;

        SoundTrack track = SoundData.SETracks.Find(x => x.Name == name);
        if (track != null && track.AudioClip)
            PlaySE(track);
    }

    /// <summary>
    /// Here the clip is checked only when the delay ends, inside PlaySE(track).
    /// </summary>
    public void PlaySE(string name, float delayTime)
    {
        if (SoundData.SETracks.Count < 1)
            return;

        SoundTrack track = SoundData.SETracks.Find(x => x.Name == name);
        if (track != null)
            StartCoroutine(WaitCoroutine(delayTime, () => { PlaySE(track); }));
    }

    /// <summary>
    /// 指定時間待ってから処理を実行する
    /// </summary>
    /// <param name="waitTime">待ち時間（60分の1秒単位）</param>
    /// <param name="action">待った後に実行する処理</param>
    public IEnumerator WaitCoroutine(float waitTime, UnityAction action = null)
    {
        // A delay of zero or less skips the wait, so the action runs during the StartCoroutine
        // call.
        if (waitTime > 0f)
            yield return new WaitForSeconds(waitTime / 60f);

        if (action != null)
            action.Invoke();

        yield return null;
    }

    /// <summary>
    /// ミュート設定をJsonで保存
    /// </summary>
    public string SaveOverridesAsJson()
    {
        // Writes the keys "BGM" and "SE" that LoadOverrideData reads back.
        return JsonUtility.ToJson<bool>(new Dictionary<string, bool>
        {
            ["BGM"] = IsBgmMuted,
            ["SE"] = IsSEMuted
        });
    }

    /// <summary>
    /// Jsonからミュート設定を読み込む
    /// </summary>
    public void LoadOverrideData(string json)
    {
        // Expects both keys. Assigning through the properties updates the sources at once,
        // combined with the master flag.
        JObject data = JObject.Parse(json);
        IsBgmMuted = data["BGM"].Value<bool>();
        IsSEMuted = data["SE"].Value<bool>();
    }
}
