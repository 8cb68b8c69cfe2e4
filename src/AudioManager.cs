/*
 * Plays background music and pooled game sound effects through one shared instance, with a volume
 * per category scaled by a master volume. Each category setter writes its own value times the
 * master value onto its AudioSources, and the master setter rewrites all three categories at once.
 * Clips are picked by casting an enum value to an index, so each clip array must follow its enum's
 * order.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public enum BGM_List {
        Fight_Theme,
        Boss_Theme
    }
    
    public enum GameSFX_List {
        BatSwing,
        Earthquake,
        EnergyBall,
        ForceField,
        LaserBeam,
        Shooting
    }

    [System.NonSerialized]
    public float progress;

    [SerializeField]
    private AudioSource BGM;

    [SerializeField]
    private AudioSource[] GameSFXs;

    [SerializeField]
    private AudioSource ButtonSFX;

    [SerializeField] 
    private AudioClip[] BGMClips;

    [SerializeField]
    private AudioClip[] GameSFXClips;

    [SerializeField]
    private AudioClip[] ButtonSFXClips;

    /// <summary>
    /// Category volumes are stored apart from the AudioSource volumes so the master setter can
    /// recompute each product; Awake sets the master to 0.25, giving every source 0.5 × 0.25 =
    /// 0.125.
    /// </summary>
    private float _masterVolume =  0.5f;
    private float _BGMVolume = 0.5f;
    private float _GameSFXVolume = 0.5f;
    private float _ButtonSFXVolume = 0.5f;    

    public float masterVolume {
        get {
            return _masterVolume;
        }
        set {
            _masterVolume = value;

            BGM.volume = BGMVolume * _masterVolume;

            foreach(AudioSource SFX in GameSFXs) {
                SFX.volume = GameSFXVolume * _masterVolume;
            }

            ButtonSFX.volume = ButtonSFXVolume * _masterVolume;
        }
    }

    public float BGMVolume {
        get {
            return _BGMVolume;
        }
        set {
            _BGMVolume = value;
            BGM.volume = _BGMVolume * masterVolume;
        }
    }

    public float GameSFXVolume {
        get {
            return _GameSFXVolume;
        }
        set {
            _GameSFXVolume = value;

            foreach(AudioSource SFX in GameSFXs) {
                SFX.volume = _GameSFXVolume * masterVolume;
            }
        }
    }

    public float ButtonSFXVolume {
        get {
            return _ButtonSFXVolume;
        }
        set {
            _ButtonSFXVolume = value;
            ButtonSFX.volume = _ButtonSFXVolume * masterVolume;
        }
    }

    public bool pausePlayGameSFX;

#region Monobehavior
    /// <summary>
    /// Only the first instance registers itself and sets progress and the master volume; a later
    /// one returns early but is not destroyed here.
    /// </summary>
    private void Awake() {
        if(instance == null) instance = this;
        else return;
        
        progress = 1f;
        masterVolume = 0.25f;
    }
#endregion

#region Method
    public void PlayBGM(BGM_List BGM_name) {
        BGM.Stop();
        
        BGM.clip = BGMClips[(int)BGM_name];
        BGM.Play();
    }

    public void StopBGM() {
        BGM.Stop();
    }

    public void PlayGameSFX(GameSFX_List sfxName) {
        // While pausePlayGameSFX is set, requests are dropped, not queued.
        if(pausePlayGameSFX) return;

        // Takes the first idle source in array order; if every source is busy, the sound is
        // skipped and only an error is logged.
        foreach(AudioSource sfxSource in GameSFXs) {
            if(!sfxSource.isPlaying) {
                sfxSource.clip = GameSFXClips[(int)sfxName];
                sfxSource.Play();
                return;
            }
        }

        Debug.LogError("GameSFX AudioSource 부족");
    }
#endregion
}
