/*
 * Init builds one root GameObject kept across scene loads. It holds numSources pooled AudioSources
 * and a looping music source. All three PlaySoundAt overloads end in the four-argument one, which
 * takes the pool entries round-robin. The sound volume is applied only when a sound starts, while
 * the music volume is pushed to the music source whenever it changes. The three save-game
 * listeners reset, write and read both volumes, using 1 as the default. The sources array is null
 * until Init has run.
 */
using System.Linq;
using UniRx;
using UnityEngine;

namespace LandeLor
{
    /// <summary>
    /// Plays sounds through a small ring of AudioSources that survives scene loads, and keeps the
    /// sound and music volumes, which go into the save game.
    /// </summary>
    [CreateAssetMenu(menuName = "LandeLor/Managers/AudioManager")]
    public class AudioManager : Manager<AudioManager>
    {
        public FloatReactiveProperty audioVolume = new FloatReactiveProperty(1);
        public FloatReactiveProperty musicVolume = new FloatReactiveProperty(1);

        public AudioClip music;
        /// <summary>
        /// This must be at least 1, because PlaySoundAt takes the ring index modulo sources.Length.
        /// </summary>
        [SerializeField] int numSources = 8;

        AudioSource[] sources;
        AudioSource musicSource;
        /// <summary>
        /// This is the index of the pool entry the next sound will take.
        /// </summary>
        int nextSource;

        static AudioManager GetInstance()
        {
            return Resources.FindObjectsOfTypeAll<AudioManager>().FirstOrDefault() ?? Resources.Load("AudioManager") as AudioManager;
        }

        protected override void Init()
        {
            GameObject root = new GameObject("AudioManager");
            DontDestroyOnLoad(root);
            sources = new AudioSource[numSources];
            for (int i = 0; i < numSources; i++)
            {
                GameObject go = new GameObject("AudioSource_" + i);
                go.transform.SetParent(root.transform);
                sources[i] = go.AddComponent<AudioSource>();
                sources[i].playOnAwake = false;
            }

            musicSource = root.AddComponent<AudioSource>();
            musicSource.loop = true;
            musicSource.clip = music;
            // A UniRx ReactiveProperty sends its current value on Subscribe, so the music volume
            // is set here and then follows every later change to musicVolume.
            musicVolume.Subscribe((x) => { musicSource.volume = x; });
            musicSource.Play();

            // The volumes come from the save game already loaded, and follow every later load.
            SaveGame_SpreadData_Listener();
            EventManager.StartListening("SaveGame_SetDefaults", SaveGame_SetDefaults_Listener, EventType.GlobalEvent);
            EventManager.StartListening("SaveGame_GatherData", SaveGame_GatherData_Listener, EventType.GlobalEvent);
            EventManager.StartListening("SaveGame_SpreadData", SaveGame_SpreadData_Listener, EventType.GlobalEvent);
        }

        public void PlaySoundAt(AudioClip clip)
        {
            // The sound plays flat (2D) at full volume and normal pitch.
            PlaySoundAt(clip, 0f, 1f, 1f);
        }

        public void PlaySoundAt(AudioClip clip, Vector3 position, float volume, float pitch)
        {
            // The source is already playing when its position is set, and it keeps that position
            // until it is reused.
            AudioSource source = PlaySoundAt(clip, 1f, volume, pitch);
            source.transform.position = position;
        }

        /// <summary>
        /// spatialBlend 0 plays the sound flat (2D), 1 at the source's position (3D).
        /// </summary>
        public AudioSource PlaySoundAt(AudioClip clip, float spatialBlend, float volume, float pitch)
        {
            AudioSource source = sources[nextSource];
            // With 8 sources the index wraps after source 7, since (7 + 1) % 8 = 0, so the ninth
            // sound reuses source 0.
            nextSource = (nextSource + 1) % sources.Length;

            // This cuts off whatever clip the reused source was still playing.
            source.Stop();
            source.clip = clip;
            source.spatialBlend = spatialBlend;
            // For example, a volume of 0.5 with audioVolume at 0.8 gives 0.4. Changing audioVolume
            // later does not affect sounds already playing.
            source.volume = volume * audioVolume.Value;
            source.pitch = pitch;
            source.Play();
            return source;
        }

        public void ChangeSoundVolume(float volume)
        {
            audioVolume.Value = volume;
        }

        public void ChangeMusicVolume(float volume)
        {
            musicVolume.Value = volume;
        }

        void SaveGame_SetDefaults_Listener()
        {
            audioVolume.Value = 1;
            musicVolume.Value = 1;
        }

        void SaveGame_GatherData_Listener()
        {
            SaveGameManager.SetFloat("audioVolume", audioVolume.Value);
            SaveGameManager.SetFloat("musicVolume", musicVolume.Value);
        }

        void SaveGame_SpreadData_Listener()
        {
            // A key missing from the save game falls back to full volume.
            audioVolume.Value = SaveGameManager.GetFloat("audioVolume", 1);
            musicVolume.Value = SaveGameManager.GetFloat("musicVolume", 1);
        }
    }
}
