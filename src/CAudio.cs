/*
 * Keeps one list of sounds, each backed by an AudioSource component added to this object, and
 * reaches the rest of the game as a singleton set in Start. Add loads a clip from Resources and
 * optionally plays it straight away. Each frame, Update removes sounds whose play has finished or
 * whose timeout has run out, and Destroy removes one on demand. Timeouts count down by the game's
 * frame tick.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads and plays sounds.
/// </summary>
public class CAudio : MonoBehaviour
{
    /// <summary>
    /// Bookkeeping for one sound: Playing and Loop decide when Update may remove it, and a positive
    /// TimeOutAndDelete is the frame-tick time left before forced removal.
    /// </summary>
    public class CSound
    {
        AudioSource m_Source;

        public AudioSource Source
        {
            get { return m_Source; }
            set { m_Source = value; }
        }

        AudioClip m_Clip;

        public AudioClip Clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        bool m_Playing = false;

        public bool Playing
        {
            get { return m_Playing; }
            set { m_Playing = value; }
        }

        bool m_Loop = false;

        public bool Loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        float m_TimeOutAndDelete = 0f;

        public float TimeOutAndDelete
        {
            get { return m_TimeOutAndDelete; }
            set { m_TimeOutAndDelete = value; }
        }
    }

    static CAudio m_Instance = null;

    public static CAudio Instance
    {
        get { return m_Instance; }
        set { m_Instance = value; }
    }

    List<CSound> m_Sounds = new List<CSound>();

    /// <summary>
    /// Applied once when a sound is added, so a later change leaves existing sources at their old
    /// volume.
    /// </summary>
    float m_GlobalVolume = 1f;

    public float GlobalVolume
    {
        get { return m_GlobalVolume; }
        set { m_GlobalVolume = value; }
    }

    /// <summary>
    /// Instance is set only here, so it is null for anything that asks before this component has
    /// started.
    /// </summary>
    void Start()
    {
        m_Instance = this;
    }

    void Update()
    {
        // The backward walk keeps removals from skipping entries; a sound whose source is null is
        // never removed here.
        for (int i = m_Sounds.Count - 1; i >= 0; i--)
        {
            if (m_Sounds[i].Source != null)
            {
                // A non-looping sound that was played is removed as soon as its source stops.
                // Looping sounds, and sounds not yet played, stay until a timeout runs out or
                // Destroy is called.
                if (m_Sounds[i].Source.isPlaying == false && m_Sounds[i].Loop == false && m_Sounds[i].Playing)
                {
                    DestroyImmediate(m_Sounds[i].Source);
                    m_Sounds.Remove(m_Sounds[i]);
                }
                else
                {
                    // A timeout of zero or less means none; with 2 left and a tick of 0.5, the
                    // sound goes on the fourth frame.
                    if (m_Sounds[i].TimeOutAndDelete > 0f)
                    {
                        m_Sounds[i].TimeOutAndDelete -= Game.Instance.FrameTick;

                        if (m_Sounds[i].TimeOutAndDelete <= 0f)
                        {
                            DestroyImmediate(m_Sounds[i].Source);
                            m_Sounds.Remove(m_Sounds[i]);
                        }
                    }
                }
            }
        }
    }

    public CSound Add(string _resource, bool _loop, bool _autoplay, float _volume)
    {
        CSound newSound = new CSound();

        // A missing resource leaves Clip null; nothing is added and null is returned, so callers
        // must check the result.
        newSound.Clip = Resources.Load(_resource, typeof(AudioClip)) as AudioClip;

        if (newSound.Clip != null)
        {
            newSound.Loop = _loop;
            newSound.Playing = _autoplay;

            newSound.Source = this.gameObject.AddComponent("AudioSource") as AudioSource;
            // With GlobalVolume at 0.04, as Game sets it, a requested volume of 1 plays at 0.04.
            newSound.Source.volume = _volume * m_GlobalVolume;
            newSound.Source.loop = _loop;

            // Without autoplay the clip is not assigned to the source, so the caller must set
            // Source.clip before playing, and Playing so that the finished sound is removed.
            if (_autoplay && newSound.Clip != null)
            {
                newSound.Source.clip = newSound.Clip;
                newSound.Source.Play();
            }

            m_Sounds.Add(newSound);

            return newSound;
        }
        else
        {
            Util.Log(this, "CAudio: Add: Clip is Null");
        }

        return null;
    }

    /// <summary>
    /// Stops and removes the first matching entry; the break right after Remove is needed because
    /// changing the list ends the foreach enumeration. A sound not in the list is ignored.
    /// </summary>
    public void Destroy(CSound _sound)
    {
        foreach (CSound p in m_Sounds)
        {
            if (p == _sound)
            {
                p.Source.Stop();
                DestroyImmediate(p.Source);
                m_Sounds.Remove(_sound);
                break;
            }
        }
    }
}
