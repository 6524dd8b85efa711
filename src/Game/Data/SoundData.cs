/*
 * Asset holding three separate track lists for BGM, ME and SE. Each SoundTrack pairs a name and an
 * AudioClip with a volume, and SEPlaySettingParameter stores a track number and a start time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data
{
    [CreateAssetMenu(menuName = "ScriptableObject/SoundData")]
    public class SoundData : ScriptableObject
    {
        [SerializeField]
        private List<SoundTrack> _bgmTracks;
        [SerializeField]
        private List<SoundTrack> _meTracks;
        [SerializeField]
        private List<SoundTrack> _seTracks;

        public List<SoundTrack> BgmTracks { get { return _bgmTracks; } set { _bgmTracks = value; } }
        public List<SoundTrack> METracks { get { return _meTracks; } set { _meTracks = value; } }
        public List<SoundTrack> SETracks { get { return _seTracks; } set { _seTracks = value; } }
    }

    [System.Serializable]
    public class SoundTrack
    {
        [SerializeField]
        private string _name;
        [SerializeField]
        private AudioClip _audioClip;
        /// <summary>
        /// Range only limits the inspector slider to 0 to 1; the Volume setter does not clamp, so
        /// code can assign values outside that range. A new track defaults to full volume, 1.
        /// </summary>
        [SerializeField, Range(0.0F, 1.0F)]
        private float _volume = 1.0F;

        public string Name { get { return _name; } set { _name = value; } }
        public AudioClip AudioClip { get { return _audioClip; } set { _audioClip = value;} }
        public float Volume { get { return _volume;} set { _volume = value;} }
    }

    [System.Serializable]
    public class SEPlaySettingParameter
    {
        /// <summary>
        /// Both values are plain ints, and nothing in this class checks them against any track
        /// list.
        /// </summary>
        [SerializeField]
        private int _trackNo;
        [SerializeField]
        private int _startTime;
        public int TrackNo { get { return _trackNo; } set { _trackNo = value; } }
        public int StartTime { get { return _startTime; } set { _startTime = value; } }
    }
}
