/*
 * Plays the game's sound effects and music through one shared instance that other code reaches via
 * SoundManager.instance. One-shot effects are looked up by name in sound_List and played at a
 * world position, with a per-name volume picked in PlayingSound. Dedicated AudioSources handle
 * looping or stoppable sounds such as score, countdown, nitro and falling objects. Every Play
 * method first checks GameData.LoadSound(), while the Stop and Pause methods run whether or not
 * sound is enabled.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using Parse;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {

    /// <summary>
    /// Clip table searched by name in FindSound; a soundName must match the string passed to
    /// PlayingSound exactly.
    /// </summary>
    public List<SoundGroup> sound_List = new List<SoundGroup>();

    public AudioSource musicSound,coinSound,scoreSound,nitroSound,musicNitro,
                       saveMeSound, countDownSound, obstacleFallingSound, coinsFallingSound;

    /// <summary>
    /// Coin pitch ramp: with iniPitchC 1, deltaPitchC 0.05 and maxPitchC 1.5, ten quick coins take
    /// the pitch from 1.0 to 1.5.
    /// </summary>
    public float volumeCoin = 1f, volumeHit = 1f, volumeHitThrowObj = 1f, volumeDeathHit = 1f, volumeDeathCrashHit = 1f,
                 volumeSwap = 1f, volumeFallRamp = 1f, volumeGetItem = 1f, volumeNitroStart = 1f,
                 volumeGetBill = 1f, volumeBuyClic = 1f, volumeGo = 1f, volumeInicioDerrape = 1f, volumeInicioDerrapeBang = 1f,
                 volumeJump = 1f, volumeRoll = 1f, volumeDeathMaleCry = 1f, volumeDeathFemaleCry = 1f, volumeEnemyWarning = 1f,
                 volumeObstacleCrash = 1f, volumeCoinsCrash = 1f, volumeCoinsGet = 1f,
                 enemyDistance = 20f,
                 deltaPitchC = 0.05f, iniPitchC = 1f, maxPitchC = 1.5f;


    /// <summary>
    /// Inspector volume of nitroSound, cached in Start because StopNitro fades that source to zero
    /// and PlayNitro must restore it.
    /// </summary>
    private float volumeNitro;
    public static SoundManager instance;
    /// <summary>
    /// Time.time of the last GetCoin sound, used to reset the coin pitch after three seconds
    /// without a coin.
    /// </summary>
    public float lastCoinTime;

    void Awake () {

        // A later SoundManager's Awake replaces this reference, so the last one created wins.
        instance=this;
    }

    void Start () {
        coinSound.pitch=iniPitchC;
        volumeNitro=nitroSound.volume;

        StartCoroutine (StartAudio ());
    }
    /// <summary>
    /// Polls each frame until PatternSystem exists and reports loading complete, then starts the
    /// music, so music does not begin during loading.
    /// </summary>
    IEnumerator StartAudio () {
        while (PatternSystem.instance==null || !PatternSystem.instance.GetLoadingComplete ()) {
            if (Time.timeScale==0) {
                yield return new WaitForFixedUpdate ();
            } else {
                yield return 0;
            }
        }
        musicSound.Play();
    }


    /// <summary>
    /// Picks a volume for the name, with unlisted names such as DeathTigerCry using 1. It then
    /// either plays GetCoin on the pitched coinSource or plays a one-shot clip at position.
    /// </summary>
    public void PlayingSound (string _soundName, bool coinsPitch=false, Vector3 position = new Vector3()) {

        if(GameData.LoadSound()) {

            float volume = 1f;

            switch (_soundName) {
                case "GetCoin":
                    volume = volumeCoin;
                break;
                case "Hit":
                    volume = volumeHit;
                break;
                case "Swap":
                    volume = volumeSwap;
                break;
                case "FallRamp":
                    volume = volumeFallRamp;
                break;
                case "HitThrowObj":
                    volume = volumeHitThrowObj;
                break;
                case "GetItem":
                    volume = volumeGetItem;
                break;
                case "DeathHit":
                    volume = volumeDeathHit;
                break;
                case "GetBill":
                    volume = volumeGetBill;
                break;
                case "BuyClic":
                    volume = volumeBuyClic;
                break;
                case "Go":
                    volume = volumeGo;
                break;
                case "InicioDerrape":
                    volume = volumeInicioDerrape;
                break;
                case "InicioDerrapeBang":
                    volume = volumeInicioDerrapeBang;
                break;
                case "Jump":
                    volume = volumeJump;
                break;
                case "Roll":
                    volume = volumeRoll;
                break;
                case "DeathMaleCry":
                    volume = volumeDeathMaleCry;
                break;
                case "DeathFemaleCry":
                    volume = volumeDeathFemaleCry;
                break;
                case "EnemyWarning":
                    volume = volumeEnemyWarning;
                break;
                case "DeathCrash":
                    volume = volumeDeathCrashHit;
                break;
                case "ObstacleCrash":
                    volume = volumeObstacleCrash;
                break;
                case "CoinsCrash":
                    volume = volumeCoinsCrash;
                break;
                case "GetCoinBag":
                    volume = volumeCoinsGet;
                break;
                default:
                break;
            }

            // This reset runs for every sound name, not only coins. Any call more than 3 seconds
            // after the last coin puts the pitch back to iniPitchC.
            if(Time.time - lastCoinTime > 3f) {
                coinSound.pitch=iniPitchC;
            }

            if(_soundName=="GetCoin") {
                if(coinsPitch) {
                    // Clamp: at pitch 1.45, 1.45 + 0.05 is not below 1.5, so the pitch is set to
                    // exactly 1.5 rather than stepping past it.
                    if(coinSound.pitch + deltaPitchC < maxPitchC) {
                        coinSound.pitch += deltaPitchC;
                    } else {
                        coinSound.pitch = maxPitchC;
                    }
                    // Coins in a streak reuse the single coinSound source, so a new coin restarts
                    // the clip instead of overlapping it.
                    coinSound.volume = volume;
                    coinSound.Play();

                } else {
                    // A non-streak coin resets the ramp, so the next streak starts from the base
                    // pitch.
                    coinSound.pitch = iniPitchC;
                    AudioSource.PlayClipAtPoint(sound_List[this.FindSound(_soundName)].audioClip, position, volume);

                }
                lastCoinTime = Time.time;
            } else {
                AudioSource.PlayClipAtPoint(sound_List[this.FindSound(_soundName)].audioClip, position, volume);
            }
        }
    }

    /// <summary>
    /// Linear search returning the first matching index; with no match it returns sound_List.Count.
    /// </summary>
    private int FindSound(string _soundName){
        var i=0;
        for(;i<this.sound_List.Count;i++){
            if(this.sound_List[i].soundName==_soundName){
                return i;
            }
        }
        return i;
    }

    public void PlayScore () {
        if(GameData.LoadSound()) {
            scoreSound.Play();
        }
    }

    /// <summary>
    /// Not gated by GameData.LoadSound(), so the sound can be stopped even after sound has been
    /// turned off.
    /// </summary>
    public void StopScore () {
        scoreSound.Stop();

    }

    public void PlaySaveMe () {
        if (GameData.LoadSound()) {
            saveMeSound.Play();
        }
    }

    public void StopSaveMe () {
        saveMeSound.Stop();

    }

    public void PauseSaveMe () {
        saveMeSound.Pause();
    }

    public void PlayCountDown () {

        if (GameData.LoadSound()) {
            countDownSound.Play();
        }
    }

    public void StopCountDown () {
        countDownSound.Stop();

    }

    /// <summary>
    /// Plays the start bang, starts the nitro loop at its cached volume and swaps the main music
    /// for musicNitro by muting musicSound.
    /// </summary>
    public void PlayNitro() {
        if(GameData.LoadSound()) {

            AudioSource.PlayClipAtPoint(sound_List[this.FindSound("InicioDerrapeBang")].audioClip, Camera.main.transform.position, volumeNitroStart);

            nitroSound.volume = volumeNitro;
            nitroSound.Play();
            musicSound.volume=0f;
            musicNitro.volume=volumeNitro;
            musicNitro.Play();
        }

        // This check sits outside the LoadSound block and mutes the nitro music whenever
        // noMusicyesSound is set.
        if(GUIControllerGP.instance.noMusicyesSound) {
            musicNitro.volume=0f;
        }
    }

    /// <summary>
    /// Restores the main music, then fades nitroSound and musicNitro one after the other by 0.01
    /// per step. A volume of 0.5 takes about 50 steps.
    /// </summary>
    public IEnumerator StopNitro() {
        if(!GUIControllerGP.instance.noMusicyesSound) {
            musicSound.volume=0.8f; 
        }
      

        // Waits for fixed updates instead of frames when timeScale is 0, matching the loop in
        // StartAudio.
        while(nitroSound.volume > 0f) {
            nitroSound.volume -= 0.01f;

            if (Time.timeScale == 0) {
                yield return new WaitForFixedUpdate();
            } else {
                yield return 0;
            }
        }

        // Stopping here leaves the source at volume 0 or below, which is why PlayNitro sets the
        // volume again before playing.
        nitroSound.Stop();

        while(musicNitro.volume>0f) {
            musicNitro.volume -= 0.01f;

            if (Time.timeScale == 0) {
                yield return new WaitForFixedUpdate();
            } else {
                yield return 0;
            }
        }

        musicNitro.Stop();
    }

    /// <summary>
    /// Plays the hit and the cry; unlike the other death methods, no DeathCrash is played.
    /// </summary>
    public void PlayMaleDeath(Vector3 playerPosition) {
        if(GameData.LoadSound()) {
            this.PlayingSound("DeathHit", false, playerPosition);
            this.PlayingSound("DeathMaleCry", false, playerPosition);
        }
    }

    /// <summary>
    /// Each animal or female death plays hit, cry and crash at the same position, all as separate
    /// one-shots.
    /// </summary>
    public void PlayFemaleDeath(Vector3 playerPosition) {
        if (GameData.LoadSound()) {
            this.PlayingSound("DeathHit", false, playerPosition);
            this.PlayingSound("DeathFemaleCry", false, playerPosition);
            this.PlayingSound("DeathCrash", false, playerPosition);
        }
    }

    public void PlayTigerDeath(Vector3 playerPosition) {
        if (GameData.LoadSound()) {
            this.PlayingSound("DeathHit", false, playerPosition);
            this.PlayingSound("DeathTigerCry", false, playerPosition);
            this.PlayingSound("DeathCrash", false, playerPosition);
        }
    }

    public void PlayElephantDeath(Vector3 playerPosition) {
        if (GameData.LoadSound()) {
            this.PlayingSound("DeathHit", false, playerPosition);
            this.PlayingSound("DeathElephantCry", false, playerPosition);
            this.PlayingSound("DeathCrash", false, playerPosition);
        }
    }

    public void PlayHipoDeath(Vector3 playerPosition) {
        if (GameData.LoadSound()) {
            this.PlayingSound("DeathHit", false, playerPosition);
            this.PlayingSound("DeathHipoCry", false, playerPosition);
            this.PlayingSound("DeathCrash", false, playerPosition);
        }
    }

    public void PlayLionDeath(Vector3 playerPosition) {
        if (GameData.LoadSound()) {
            this.PlayingSound("DeathHit", false, playerPosition);
            this.PlayingSound("DeathLioneCry", false, playerPosition);
            this.PlayingSound("DeathCrash", false, playerPosition);
        }
    }

    public void PlayObstacleFalling() {
        // The isPlaying check keeps repeated calls from restarting the clip on every frame.
        if (GameData.LoadSound() && !obstacleFallingSound.isPlaying) {
            obstacleFallingSound.Play();
        }
    }

    public void StopObstacleFalling() {
        obstacleFallingSound.Stop();
    }

    public void PlayCoinsFalling() {
        if (GameData.LoadSound() && !coinsFallingSound.isPlaying) {
            coinsFallingSound.Play();
        }
    }

    public void StopCoinsFalling() {
        coinsFallingSound.Stop();
    }

    /// <summary>
    /// Serializable so the name and clip pairs can be filled in the inspector as elements of
    /// sound_List.
    /// </summary>
    [Serializable]
    public class SoundGroup {
        public AudioClip audioClip;
        public string soundName;
    }

}
