/*
 * Plays soundEffects through this object's AudioSource. Start builds a map from clip name to clip
 * for named playback. A random clip plays only when nothing is playing, while a named clip
 * interrupts whatever is playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundPlayer : MonoBehaviour {

    private AudioSource source;
    public List<AudioClip> soundEffects;
    private Dictionary<string, AudioClip> soundEffectsMap;

    // Use this for initialization
    void Start () {
        source = gameObject.GetComponent<AudioSource>();
        soundEffectsMap = new Dictionary<string, AudioClip>();
        foreach (AudioClip c in soundEffects) {
            // Dictionary.Add throws on a duplicate clip name.
            soundEffectsMap.Add(c.name, c);
        }

    }

    public void PlayRandomSound()
    {
        System.Random r = new System.Random();
        if (!source.isPlaying) {
            // Next(Count) returns an index from 0 to Count minus 1.
            source.clip = soundEffects[r.Next(soundEffects.Count)];
            source.Play();
        }
    }

    void OnDestroy() {
        if (source != null) {
            source.Stop();
        }
    }

    public void PlayAnimationSpecificSoundEffect(string name)
    {
        // Calls made before Start, and unknown names, are ignored.
        if (soundEffectsMap != null && soundEffectsMap.ContainsKey(name))
        {
            source.clip = soundEffectsMap[name];
            source.Play();
        }
    }


    public void StopSound() {
        source.Stop();
    }
}
